using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using QUAMEZA.ExtensionMethods;
using UnityEngine;

/// <summary>
/// An island on the world map. Tapping it travels there: to the player's own island when it is
/// unlocked (else how to unlock it is shown), or, while visiting, to the other player's island.
/// </summary>
public class WorldMapIslandButton : MonoBehaviour
{
    [SerializeField]
    private Island _island;
    [SerializeField]
    private LocalizedText _nameLabel;

    private string _visitingUuid;

    public Island TargetIsland
    {
        get { return _island; }
    }

    public bool Visible
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    private void Start()
    {
        ResetName();
    }

    /// <summary>
    /// From now on the button leads to that player's island.
    /// </summary>
    public void InitButtonAsVisiting(string uuid)
    {
        _visitingUuid = uuid;
        ResetName();
    }

    public void InitButtonAsOwn()
    {
        _visitingUuid = null;
        ResetName();
    }

    /// <summary>
    /// Shows the island's name again (in the current language).
    /// </summary>
    public void ResetName()
    {
        if (_nameLabel != null)
        {
            _nameLabel.LocalizedString = _island.GetDisplayName();
        }
    }

    /// <summary>
    /// The button's click.
    /// </summary>
    public void OnClicked()
    {
        WorldMapController worldMap = WorldMapController.Instance;
        if (_visitingUuid != null)
        {
            if (CIGVisitingIslandsManager.IsAvailable && CIGVisitingIslandsManager.Instance.VisitingIslandDataAvaible(_island, _visitingUuid))
            {
                worldMap.LoadVisitingIsland(_island, _visitingUuid);
            }
            else
            {
                worldMap.ShowStillDownloading(_island);
            }
            return;
        }

        if (!_island.IsAvailable())
        {
            PopupManager.Instance.RequestPopup(GenericPopupRequest.GetOkPopup(Localization.Key("quanotro.coming"), Localization.Key("quanotro.coming")));
        }
        else if (SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().IsIslandUnlocked(_island))
        {
            worldMap.LoadIsland(_island);
        }
        else
        {
            worldMap.ShowUnlockInfo(_island);
        }
    }
}
