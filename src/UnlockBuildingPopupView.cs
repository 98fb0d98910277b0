/*
 * Shows the data that UnlockBuildingPopupState sends it and forwards its three button clicks back
 * to that state. It does this by casting State, so this view must be paired with that state type.
 */
using CIG.Translation;
using LanvoRix;
using UnityEngine;

/// <summary>
/// View of UnlockBuildingPopupState.
/// </summary>
public class UnlockBuildingPopupView : PopupBaseView
{
    [SerializeField]
    private LocalizedText _titleLabel;
    [SerializeField]
    private LocalizedText _infoLabel;
    [SerializeField]
    private LocalizedText _upgradeCostLabel;
    [SerializeField]
    private LocalizedText _immediateCostLabel;
    [SerializeField]
    private GameObject _upgradeButtons;
    [SerializeField]
    private GameObject _goToIslandButton;

    /// <summary>
    /// The upgrade buttons show while the building can still be activated or upgraded; the travel
    /// button shows once it is active.
    /// </summary>
    public void UpdateInfo(ILocalizedString title, ILocalizedString info, Currencies upgradeCost, Currencies immediateCost, bool activated, bool canUpgrade)
    {
        _titleLabel.LocalizedString = title;
        _infoLabel.LocalizedString = info;
        // The costs are turned into text by CIGUtilities.LocalizedString before they are shown.
        _upgradeCostLabel.LocalizedString = CIGUtilities.LocalizedString(upgradeCost);
        _immediateCostLabel.LocalizedString = CIGUtilities.LocalizedString(immediateCost);
        // If the building is not activated, only the upgrade buttons show. If it is activated and
        // can be upgraded, both the upgrade and travel buttons show. If it is activated and cannot
        // be upgraded, only the travel button shows.
        _upgradeButtons.SetActive(!activated || canUpgrade);
        _goToIslandButton.SetActive(activated);
    }

    /// <summary>
    /// The cast throws if State is not an UnlockBuildingPopupState.
    /// </summary>
    public void OnUpgradeClicked()
    {
        ((UnlockBuildingPopupState)State).Upgrade();
    }

    public void OnUpgradeImmediatelyClicked()
    {
        ((UnlockBuildingPopupState)State).UpgradeImmediately();
    }

    public void OnGoToIslandClicked()
    {
        ((UnlockBuildingPopupState)State).GoToIsland();
    }
}
