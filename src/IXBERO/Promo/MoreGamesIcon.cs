/*
 * Displays one promoted game's icon and badge. Init must run first, since OnIconClicked uses the
 * stored item to open the game's store page.
 */
using UnityEngine;
using UnityEngine.UI;
using IXBERO.Core;

namespace IXBERO.Promo {
    public class MoreGamesIcon : MonoBehaviour {
        
        [SerializeField]
        private RawImage icon;

        [SerializeField]
        private Image badge;

        [SerializeField]
        private Sprite NotInstalledBadge;

        [SerializeField]
        private Sprite InstalledBadge;

        private QuanoTroGame item = null;

        public void Init(QuanoTroGame item) {
            this.item = item;


            icon.texture = item.AppIcon;

            // Installed games are tinted grey and get InstalledBadge; others stay full colour with
            // NotInstalledBadge.
            icon.color = item.IsInstalled ? Color.gray : Color.white;

            badge.sprite = item.IsInstalled ? InstalledBadge : NotInstalledBadge;
        }

        public void OnIconClicked() {

            item.OpenInAppStore();

        }
        
    }
}
