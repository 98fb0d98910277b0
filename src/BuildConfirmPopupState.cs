using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

/// <summary>
/// Shown while a building is placed or moved on the island. The island's Builder holds the preview
/// tile that the player drags; Finish pays the building's price and places it, ImmediateFinish
/// also pays gold to skip its construction, Flip mirrors it, and Cancel (or any other close)
/// drops it.
/// </summary>
public class BuildConfirmPopupState : PopupBaseState
{
    private BuildConfirmPopupRequest _request;

    private BuildConfirmPopupView ConfirmView
    {
        get { return (BuildConfirmPopupView)View; }
    }

    private Builder IslandBuilder
    {
        get { return IsometricIsland.Current.Builder; }
    }

    private CIGBuilding PrefabBuilding
    {
        get { return _request.BuildingPrefab.GetComponent<CIGBuilding>(); }
    }

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        _request = (BuildConfirmPopupRequest)request;
        IslandBuilder.BeginBuild(_request.BuildingPrefab, _request.IsMoving);

        GridTile tile = _request.BuildingPrefab.GetComponent<GridTile>();
        if (tile != null && tile.requiredGridType != (int)CIGEnums.SurfaceType.NONE)
        {
            string surfaceKey = string.Format("surfacetype_{0}", ((CIGEnums.SurfaceType)tile.requiredGridType).ToString().ToLower());
            ConfirmView.SetHintText(Localization.Format(Localization.Key("must_be_built_on"), Localization.Key(surfaceKey)));
        }

        CIGBuilding building = PrefabBuilding;
        if (_request.IsMoving || building == null)
        {
            ConfirmView.UpdateImmediateCost(Localization.EmptyLocalizedString);
        }
        else
        {
            ConfirmView.UpdateImmediateCost(Localization.Integer(ImmediateGoldCost(building)));
        }
    }

    public override void ClosePopup(System.Action callback, bool animate, bool synchronous)
    {
        // Every close that does not place the building drops the preview.
        if (IslandBuilder.IsBuilding)
        {
            IslandBuilder.CancelBuild();
        }
        base.ClosePopup(callback, animate, synchronous);
    }

    public void Finish()
    {
        Place(false);
    }

    public void ImmediateFinish()
    {
        Place(true);
    }

    public void Cancel()
    {
        ClosePopup();
    }

    public void Flip()
    {
        IslandBuilder.Mirror();
    }

    /// <summary>
    /// A move is free; a new building costs its purchase price, plus gold when it skips
    /// construction. Nothing happens while the preview stands on a spot it cannot be built on.
    /// </summary>
    private void Place(bool immediate)
    {
        if (!IslandBuilder.CanBuild)
        {
            return;
        }

        CIGBuilding building = PrefabBuilding;
        if (_request.IsMoving || building == null)
        {
            IslandBuilder.FinishBuild(false);
            ClosePopup();
            return;
        }

        Currencies cost = building.PurchasePrice;
        if (immediate)
        {
            cost = cost + new Currencies("Gold", ImmediateGoldCost(building));
        }

        SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().SpendCurrencies(cost, (success, spent) =>
        {
            if (success && IslandBuilder.IsBuilding)
            {
                IslandBuilder.FinishBuild(immediate);
                ClosePopup();
            }
        });
    }

    private static decimal ImmediateGoldCost(CIGBuilding building)
    {
        return GoldCostUtility.GetSpeedupCostGoldForSeconds(building.constructionTime);
    }
}
