/*
 * Shows a HUD button with the number of cranes in use and hides it when none are used; it
 * subscribes to the builder manager's build-count event in Start and unsubscribes in OnDestroy.
 */
using IXBERO.Core;
using UnityEngine;

public class CraneQueueButtonHUD : MonoBehaviour
{
    #region Inspector Members
    [SerializeField]
    private LocalizedText _craneCountLabel;
    #endregion

    #region MonoBehaviour Methods
    private void Start()
    {
        SingletonMonobehaviour<CIGBuilderManager>.Instance.BuildCountChangedEvent += OnBuildCountChanged;

        // Applies the current counts right away instead of waiting for the event to fire.
        OnBuildCountChanged(SingletonMonobehaviour<CIGBuilderManager>.Instance.CurrentBuildCount,
            SingletonMonobehaviour<CIGBuilderManager>.Instance.MaxBuildCount);
    }

    private void OnDestroy()
    {
        // Checked first so teardown doesn't reach for a builder manager that is no longer
        // available.
        if (SingletonMonobehaviour<CIGBuilderManager>.IsAvailable)
        {
            SingletonMonobehaviour<CIGBuilderManager>.Instance.BuildCountChangedEvent -= OnBuildCountChanged;
        }
    }
    #endregion

    #region Private Methods
    private void OnBuildCountChanged(int used, int total)
    {
        // For example, used = 0 hides the whole object, and used = 2 shows it with the label set
        // to 2.
        bool enabled = used > 0;
        gameObject.SetActive(enabled);

        if (enabled)
        {
            _craneCountLabel.LocalizedString = CIG.Translation.Localization.Integer(used);
        }
    }
    #endregion
}
