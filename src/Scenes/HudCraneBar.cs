/*
 * Shows the free cranes over the total as a localized count. Start subscribes to the builder
 * manager's event and calls the handler once with the current counts, so the label is right before
 * any event fires. OnDestroy unsubscribes only while the manager is still available.
 */
using CIG.Translation;
using IXBERO.Core;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The HUD's crane bar: the cranes free for building over the cranes owned, kept up to date
    /// from the builder manager.
    /// </summary>
    public class HudCraneBar : MonoBehaviour
    {
        [SerializeField]
        private LocalizedText _craneCountLabel;

        private void Start()
        {
            CIGBuilderManager builderManager = SingletonMonobehaviour<CIGBuilderManager>.Instance;
            builderManager.BuildCountChangedEvent += OnBuildCountChanged;
            OnBuildCountChanged(builderManager.CurrentBuildCount, builderManager.MaxBuildCount);
        }

        private void OnDestroy()
        {
            if (SingletonMonobehaviour<CIGBuilderManager>.IsAvailable)
            {
                SingletonMonobehaviour<CIGBuilderManager>.Instance.BuildCountChangedEvent -= OnBuildCountChanged;
            }
        }

        private void OnBuildCountChanged(int used, int total)
        {
            // Free is total minus used, floored at zero: 2 used of 3 shows 1/3, and 4 used of 3
            // shows 0/3 rather than -1/3.
            _craneCountLabel.LocalizedString = Localization.Concat(Localization.Integer(Mathf.Max(0, total - used)),
                                                                   Localization.Literal("/"),
                                                                   Localization.Integer(total));
        }
    }
}
