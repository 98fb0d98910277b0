/*
 * Loading-screen panel that shows a single promoted game through a MoreGamesIcon. The panel is
 * hidden on Start, and WaitForIconDownload calls Show once a game and its icon texture are both
 * present.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using IXBERO.Scheduling;

namespace IXBERO.Promo {
    public class SingleItemLoadingScreenController : MonoBehaviour {

        [SerializeField]
        protected GameObject root;

        [SerializeField]
        private RectTransform rootTransform;

        [SerializeField]
        private Text MoreGamesText;

        [SerializeField]
        private MoreGamesIcon anotherGame;

        [SerializeField]
        private VerticalLayoutGroup thisGroup;

        [SerializeField]
        protected QuanoTroGames moreGames;

        private QuanoTroGame _item = null;

        protected void Start() {
            Hide();
        }


        public void Initialise(string quanotroGameId, string localizedMoreGamesText) {
           
        }
        public void Show() {
        }

        IEnumerator WaitForIconDownload() {
            // WaitUntil re-checks this each frame, so the coroutine never ends if _item stays null
            // or its AppIcon never loads.
            yield return new WaitUntil(() => _item != null && _item.AppIcon != null);
            Show();
        }

        private void LoadedGames(QuanoTroGame[] items) {
            
        }

        private void Hide() {
            root.SetActive(false);
        }
       
        /// <summary>
        /// Passes the game to the icon, which sets its texture, tint and badge.
        /// </summary>
        void InitAnotherGameIcon(QuanoTroGame item) {
            anotherGame.Init(item);
        }
    }
}
