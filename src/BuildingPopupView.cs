using System;
using CIG.Translation;
using LanvoRix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of BuildingPopupState: the building's name, picture, subtitle, one info line per shown
/// property, an info text and the green upgrade/activate/buy button with its price.
/// </summary>
public class BuildingPopupView : PopupBaseView
{
    /// <summary>
    /// The row of one building property: its value and the bonus next to it.
    /// </summary>
    [Serializable]
    public class InfoLine
    {
        public CIGEnums.BuildingProperty Property;
        public GameObject Root;
        public LocalizedText ValueLabel;
        public LocalizedText BonusLabel;
    }

    [SerializeField]
    private LocalizedText _titleLabel;
    [SerializeField]
    private LocalizedText _subtitleLabel;
    [SerializeField]
    private Image _buildingImage;
    [SerializeField]
    private GameObject _surfaceTypeContainer;
    [SerializeField]
    private Image _surfaceTypeImage;
    [SerializeField]
    private GameObject _greenButton;
    [SerializeField]
    private LocalizedText _greenButtonCostLabel;
    [SerializeField]
    private LocalizedText _infoLabel;
    [SerializeField]
    private InfoLine[] _infoLines;

    public void OnGreenButtonClicked()
    {
        ((BuildingPopupState)State).UpgradeBuilding();
    }

    public void HideUpgradeButton()
    {
        _greenButton.SetActive(false);
    }

    public void SetGreenButtonCosts(Currencies costs)
    {
        _greenButton.SetActive(true);
        _greenButtonCostLabel.LocalizedString = CIGUtilities.LocalizedString(costs);
    }

    public void SetSubtitle(ILocalizedString subtitle)
    {
        _subtitleLabel.gameObject.SetActive(true);
        _subtitleLabel.LocalizedString = subtitle;
    }

    public void HideSubtitle()
    {
        _subtitleLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the surface the building must stand on, for buildings that need one.
    /// </summary>
    public void SetSurfaceTypeShown(CIGBuilding building, bool shown)
    {
        int surface = building != null && building.tile != null ? building.tile.requiredGridType : (int)CIGEnums.SurfaceType.NONE;
        bool visible = shown && surface != (int)CIGEnums.SurfaceType.NONE;
        _surfaceTypeContainer.SetActive(visible);
        if (visible)
        {
            _surfaceTypeImage.sprite = SurfaceSpriteAssetCollection.Instance.GetAsset((CIGEnums.SurfaceType)surface);
        }
    }

    /// <summary>
    /// Sets the title and shows only the info lines of the properties the building shows.
    /// </summary>
    public void UpdateInfo(Building building)
    {
        _titleLabel.LocalizedString = building.LocalName;

        var shown = building.ShownProperties;
        for (int i = 0; i < _infoLines.Length; i++)
        {
            _infoLines[i].Root.SetActive(shown.Contains(_infoLines[i].Property));
        }
        _infoLabel.gameObject.SetActive(shown.Contains(CIGEnums.BuildingProperty.Text));
    }

    public void SetBuildingSprites(Building building)
    {
        if (building.tile != null && building.tile.spriteRenderer != null)
        {
            _buildingImage.sprite = building.tile.spriteRenderer.sprite;
        }
    }

    public void SetInfoLine(CIGEnums.BuildingProperty property, ILocalizedString value, ILocalizedString bonus)
    {
        for (int i = 0; i < _infoLines.Length; i++)
        {
            if (_infoLines[i].Property == property)
            {
                _infoLines[i].ValueLabel.LocalizedString = value;
                _infoLines[i].BonusLabel.LocalizedString = bonus;
            }
        }
    }

    public void SetInfo(ILocalizedString info)
    {
        _infoLabel.LocalizedString = info;
    }
}
