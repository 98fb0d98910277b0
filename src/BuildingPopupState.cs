/*
 * Drives a building info popup. OpenPopup casts the request to a building request, stores the
 * building and the content mode, and sets up the view's subtitle, cost button and surface display.
 * It then starts a coroutine that keeps refilling each property line the building lists. Each
 * line's main text comes from GetValue; its bonus text comes from GetLevelUp, GetBoost or an empty
 * string, chosen by BonusField. The coroutine handle is stored so Leave can stop it, and the
 * coroutine also ends itself once the state is no longer active.
 */
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using CIG.Translation;
using LanvoRix;
using IXBERO;
using System;

public class BuildingPopupState : PopupBaseState
{
    /// <summary>
    /// The same object as _building seen as CIGBuilding, or null when the building is some other
    /// Building; both fields are written together through the Building setter.
    /// </summary>
    private CIGBuilding _cigBuilding;
    private Building _building;
    /// <summary>
    /// Handle of the refresh coroutine started in SetBuildingAndContent, kept so Leave can stop
    /// that exact instance; null when none is tracked.
    /// </summary>
    private IEnumerator _updateInfoRoutine;

    public Building Building
    {
        get { return _building; }
        private set
        {
            _building = value; 
            // `as` yields null instead of throwing for buildings that are not CIGBuilding, so both
            // fields are always set from the same value.
            _cigBuilding = value as CIGBuilding;
        }
    }

    /// <summary>
    /// Mode the popup was opened in; the Value getters use it to pick base, current or live
    /// figures.
    /// </summary>
    public CIGEnums.BuildingPopupContent Content{ get; private set; }

    /// <summary>
    /// Building properties values
    /// </summary>
    private ILocalizedString ConstructionXpValue
    {
        get
        {
            // The null check lets buildings that are not CIGBuilding show an empty value, while
            // others show the XP entry of their construction XP currencies.
            return _cigBuilding == null ? Localization.EmptyLocalizedString : Localization.Integer(_cigBuilding.constructionXP.GetValue("XP"));
        }
    }
    /// <summary>
    /// Construction XP has no boost or level-up figure in this popup, so these getters log a
    /// warning and give an empty bonus.
    /// </summary>
    private ILocalizedString ConstructionXpBoost
    {
        get
        {
            UnityEngine.Debug.LogWarning("Construction XP is only shown in the shop menu");
            return Localization.EmptyLocalizedString;
        }
    }
    private ILocalizedString ConstructionXpLevelUp
    {
        get
        {
            UnityEngine.Debug.LogWarning("Construction XP is only shown in the shop menu");
            return Localization.EmptyLocalizedString;
        }
    }
    private ILocalizedString EmployeesValue
    {
        get
        {
            var building = (CIGCommercialBuilding)Building;
            // Activate, Preview and not-yet-activated buildings show the base job count, Upgrade
            // shows the current maximum, and anything else shows live employees with their fill
            // ratio.
            if (Content == CIGEnums.BuildingPopupContent.Activate || !_cigBuilding.Activated || Content == CIGEnums.BuildingPopupContent.Preview)
            {
                return Localization.Integer(building.maxEmployeesBaseValue);
            }
            if (Content == CIGEnums.BuildingPopupContent.Upgrade)
            {
                return Localization.Integer(building.MaxEmployees);
            }

            // Example: 3 employees of a maximum of 12 gives 0.25, shown as the count followed by
            // that ratio formatted by Localization.Percentage.
            var employees = building.Employees;
            var maxEmployees = building.MaxEmployees;
            var percentage = .0f;
            // The guard leaves the ratio at 0 when the maximum is 0 instead of dividing by zero.
            if (maxEmployees > 0)
            {
                percentage = (float)employees / maxEmployees;
            }
            return Localization.Format("{0} ({1})", Localization.Integer(employees), Localization.Percentage(percentage, 0));
        }
    }
    private ILocalizedString EmployeesLevelUp
    {
        get
        {
            var building = (CIGCommercialBuilding)Building;
            // Jobs gained at the level after the current one; a zero or negative amount gives an
            // empty bonus instead of a plus-formatted figure.
            var upgradedEmployeesAmount = building.UpgradeJobs(building.CurrentLevel + 1);
            if (upgradedEmployeesAmount > 0)
            {
                return Localization.Format(Localization.Key("plus"), Localization.Integer(upgradedEmployeesAmount));
            }
            return Localization.EmptyLocalizedString;
        }
    }
    private ILocalizedString EmployeesBoost
    {
        get { return Localization.EmptyLocalizedString; }
    }
    private ILocalizedString HappinessValue
    {
        get
        {
            // Same mode rule as EmployeesValue: base happiness before activation or in Activate
            // and Preview, otherwise the current Happiness value.
            if (Content == CIGEnums.BuildingPopupContent.Activate || !_cigBuilding.Activated || Content == CIGEnums.BuildingPopupContent.Preview)
            {
                return Localization.Integer(_cigBuilding.baseHappinessValue);
            }
            if (Content == CIGEnums.BuildingPopupContent.Upgrade)
            {
                return Localization.Integer(_cigBuilding.Happiness);
            }
            if (_cigBuilding != null)
            {
                return Localization.Integer(_cigBuilding.Happiness);
            }
            return Localization.EmptyLocalizedString;
           
        }
    }
    private ILocalizedString HappinessLevelUp
    {
        get
        {
            // Only community buildings have an upgrade happiness figure; every other type gets an
            // empty bonus.
            if (!(Building is CIGCommunityBuilding))
            {
                return Localization.EmptyLocalizedString;
            }
            var upgradeHappiness = ((CIGCommunityBuilding)Building).UpgradeHappiness(_cigBuilding.CurrentLevel + 1);
            if (upgradeHappiness > 0)
            {
                return Localization.Format(Localization.Key("plus"), Localization.Integer(upgradeHappiness));
            }
            return  Localization.EmptyLocalizedString;
        }
    }
    private ILocalizedString HappinessBoost
    {
        get { return Localization.EmptyLocalizedString; }
    }
    private ILocalizedString PeopleValue
    {
        get
        {
            // Same three-way choice as EmployeesValue, applied to residential capacity and
            // occupancy.
            var building = (CIGResidentialBuilding)Building;
            if (Content == CIGEnums.BuildingPopupContent.Activate || !_cigBuilding.Activated || Content == CIGEnums.BuildingPopupContent.Preview)
            {
                return Localization.Integer(building.maxPeopleBaseValue);
            }
            if (Content == CIGEnums.BuildingPopupContent.Upgrade)
            {
                return Localization.Integer(building.MaxPeople);
            }

            var people = building.People;
            var maxPeople = building.MaxPeople;
            var percentage = .0f;
            if (maxPeople > 0)
            {
                percentage = (float)people / maxPeople;
            }
            return Localization.Format("{0} ({1})", Localization.Integer(people), Localization.Percentage(percentage, 0));
        }
    }
    private ILocalizedString PeopleLevelUp
    {
        get
        {
            // Residents gained at the next level; only a positive amount is shown, with the plus
            // format.
            var upgradedPeopleAmount = ((CIGResidentialBuilding)Building).UpgradePeople(_cigBuilding.CurrentLevel + 1);
            if (upgradedPeopleAmount > 0)
            {
                return Localization.Format(Localization.Key("plus"), Localization.Integer(upgradedPeopleAmount));
            }
            return Localization.EmptyLocalizedString;
        }
    }
    private ILocalizedString PeopleBoost
    {
        get { return Localization.EmptyLocalizedString; }
    }
    private ILocalizedString ProfitValue
    {
        get
        {
            // Picks base, current or live profit by the same mode rule, removes the XP currency,
            // and shows the Cash amount truncated to int by the cast.
            var profit = Currencies.Zero;
            if (Content == CIGEnums.BuildingPopupContent.Activate || !_cigBuilding.Activated || Content == CIGEnums.BuildingPopupContent.Preview)
            {
                profit = ((CIGCommercialBuilding) Building).baseProfitCurrencies.WithoutXPCurrency();
            }
            else if (Content == CIGEnums.BuildingPopupContent.Upgrade)
            {
                profit = ((CIGCommercialBuilding) Building).CurrentProfit.WithoutXPCurrency();
            }
            else
            {
                profit = ((CIGCommercialBuilding) Building).Profit.WithoutXPCurrency();
            }
            return Localization.Integer((int)profit.GetValue("Cash"));
        }
    }
    private ILocalizedString ProfitLevelUp
    {
        get
        {
            // Cash part of the next level's profit, truncated by the int cast; a zero or negative
            // amount gives an empty bonus.
            var upgradedProfitAmount =  (int) ((CIGCommercialBuilding) Building).UpgradeProfit(_cigBuilding.CurrentLevel + 1).WithoutXPCurrency().GetValue("Cash");
            if (upgradedProfitAmount > 0)
            {
                return Localization.Format(Localization.Key("plus"), Localization.Integer(upgradedProfitAmount));
            }
            return Localization.EmptyLocalizedString;
        }
    }
    private ILocalizedString ProfitBoost
    {
        get
        {
            return Localization.EmptyLocalizedString;
        }
    }
    private ILocalizedString ProfitXpValue
    {
        get 
        {
            decimal profitXP;
            // XP part of the same three profit sources, formatted straight from the decimal.
            if (Content == CIGEnums.BuildingPopupContent.Activate || !_cigBuilding.Activated || Content == CIGEnums.BuildingPopupContent.Preview)
            {
                profitXP = ((CIGCommercialBuilding)Building).baseProfitCurrencies.GetValue("XP");
            }
            else if (Content == CIGEnums.BuildingPopupContent.Upgrade)
            {
                profitXP = ((CIGCommercialBuilding)Building).CurrentProfit.GetValue("XP");
            }
            else
            {
                profitXP = ((CIGCommercialBuilding)Building).Profit.GetValue("XP");
            }
            return Localization.Integer(profitXP);
        }
    }
    private ILocalizedString ProfitXpLevelUp
    {
        get
        {
            // The next level's XP profit is rounded to the nearest int through float, unlike the
            // Cash delta, which is truncated; for example, 2.6 is shown as 3.
            var upgradedProfitAmount = UnityEngine.Mathf.RoundToInt((float)((CIGCommercialBuilding)Building).UpgradeProfit(_cigBuilding.CurrentLevel + 1).GetValue("XP"));
            if (upgradedProfitAmount > 0)
            {
                return Localization.Format(Localization.Key("plus"), Localization.Integer(upgradedProfitAmount));
            }
            return Localization.EmptyLocalizedString;
        }
    }
    private ILocalizedString ProfitXpBoost
    {
        get
        {
            return Localization.EmptyLocalizedString;
        }
    }
    private ILocalizedString TimeUntilProfitValue
    {
        get
        {
            // Unlike the other values, Upgrade also shows the full profit period here, for example
            // a profitTime of 90 becomes a 90-second span. Only an activated building in the
            // remaining modes shows its remaining time.
            if (Content == CIGEnums.BuildingPopupContent.Activate || !_cigBuilding.Activated || Content == CIGEnums.BuildingPopupContent.Upgrade || Content == CIGEnums.BuildingPopupContent.Preview)
            {
                return Localization.TimeSpan(TimeSpan.FromSeconds(((CIGCommercialBuilding)Building).profitTime), false);    
            }
            return ((CIGCommercialBuilding)Building).TimeLeftString();
        }
    }
    private ILocalizedString TimeUntilProfitLevelUp
    {
        get
        {
            return Localization.EmptyLocalizedString;
        }
    }
    private ILocalizedString TimeUntilProfitBoost
    {
        get
        {
            return Localization.EmptyLocalizedString;
        }
    }
    private ILocalizedString TextValue
    {
        get 
        {
            return Building.InfoText();
        }
    }

    /// <summary>
    /// Decides what FillProperties puts next to each value; it is set in SetBuildingAndContent
    /// before the first fill.
    /// </summary>
    private CIGEnums.BonusFieldContent BonusField { get; set; }

    #region Public

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);
        // The request must be a BuildingPopupRequest; the cast throws for any other request type.
        var buildingPopupRequest = (BuildingPopupRequest)request;
        SetBuildingAndContent(buildingPopupRequest.Building, buildingPopupRequest.Content);
        ShowBanner();
    }

    public override void Leave(State newState)
     {
         // Stopping the coroutine here ends refreshes at once, instead of waiting for its next
         // wake-up, when it would notice _isInState is false.
         base.Leave(newState);
         if (_updateInfoRoutine != null)
         {
             StopCoroutine(_updateInfoRoutine);
             _updateInfoRoutine = null;
         }
     }
    public void UpgradeBuilding()
    {
        // In Preview the building is not placed yet, so the green button buys it instead of
        // upgrading.
        if (Content == CIGEnums.BuildingPopupContent.Preview)
        {
            BuyBuilding();
        }
        else if (_cigBuilding != null)
        {
            if (_cigBuilding.CanUpgrade)
            {
                // The upgrade starts only after the popup has finished closing, through the close
                // callback.
                ClosePopup(() =>
                {
                    _cigBuilding.StartUpgrade();
                });
            }
            else
            {
                var reason = _cigBuilding.ReasonWhyCantUpgrade();
                // An info popup is requested only when there is a reason whose translation is
                // non-empty; otherwise the tap does nothing.
                if (reason != null && !string.IsNullOrEmpty(reason.Translate()))
                {
                    PopupManager.Instance.RequestPopup(GenericPopupRequest.GetInfoPopup(Building.LocalName, reason, null, true, false));
                }
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning(string.Format("{0} is not a UpgradableBuilding", _building.gameObject.name));
        }
    }

    public void BuyBuilding()
    {
        // Closes the open popups before requesting the build confirmation for this building's game
        // object.
        PopupManager.Instance.CloseRecursive(false);
        PopupManager.Instance.RequestPopup(new BuildConfirmPopupRequest(_building.gameObject, false));
    }

    #endregion
    private void SetBuildingAndContent(Building building, CIGEnums.BuildingPopupContent content)
    {
        // Must run before the switch, because every case reads _cigBuilding through the setter's
        // result.
        Building = building;
        Content = content;
        switch (content)
        {
            case CIGEnums.BuildingPopupContent.Info:
                ((BuildingPopupView)View).HideUpgradeButton();
                if (_cigBuilding != null && !_cigBuilding.Activated)
                {
                    ((BuildingPopupView)View).SetSubtitle(Localization.Key("building_activate"));
                }
                else
                {
                    ((BuildingPopupView)View).HideSubtitle();
                }
                ((BuildingPopupView)View).SetSurfaceTypeShown(_cigBuilding, false);
                break;
            case CIGEnums.BuildingPopupContent.Upgrade:
                ((BuildingPopupView)View).SetGreenButtonCosts(_cigBuilding.UpgradeCost);
                // For an activatable building, one is subtracted before one is added for the
                // subtitle. For example, CurrentLevel 3 shows level 3 if activatable and level 4
                // otherwise.
                var upgradeLevel = _cigBuilding.CurrentLevel - (!_cigBuilding.activatable ? 0 : 1);
                ((BuildingPopupView)View).SetSubtitle(Localization.Format(Localization.Key("upgrade_to_level_x"), Localization.Integer(upgradeLevel + 1)));
                // Only Upgrade selects the next-level delta; the check after the switch resets
                // every other mode to Empty.
                BonusField = CIGEnums.BonusFieldContent.DeltaWithNextLevel;
                ((BuildingPopupView)View).SetSurfaceTypeShown(_cigBuilding, false);
                break;
            case CIGEnums.BuildingPopupContent.Activate:
                ((BuildingPopupView)View).SetGreenButtonCosts(_cigBuilding.UpgradeCost);
                ((BuildingPopupView)View).SetSubtitle(Localization.Key("building_activate"));
                ((BuildingPopupView)View).SetSurfaceTypeShown(_cigBuilding, false);
                break;
            case CIGEnums.BuildingPopupContent.Preview:
                ((BuildingPopupView)View).SetGreenButtonCosts(_cigBuilding.PurchasePrice);
                // The required grid type is stored as an int. NONE hides the subtitle; any other
                // value uses its lowercased enum name in the key, so a member named X gives
                // surfacetype_x.
                var requiredType = building.tile.requiredGridType;
                if (requiredType != (int) CIGEnums.SurfaceType.NONE)
                {
                    var surfaceKey = string.Format("surfacetype_{0}", ((CIGEnums.SurfaceType) requiredType).ToString().ToLower());

                    ((BuildingPopupView)View).SetSubtitle(Localization.Format(Localization.Key("must_be_built_on"), Localization.Key(surfaceKey)));
                }
                else
                {
                    ((BuildingPopupView)View).HideSubtitle();
                }
                ((BuildingPopupView)View).SetSurfaceTypeShown(_cigBuilding, true);
                break;
            default:
                break;
        }
        // Placed after the switch so that a BonusField left over from an earlier Upgrade opening
        // is cleared for the other modes.
        if (content != CIGEnums.BuildingPopupContent.Upgrade)
        {
            BonusField = CIGEnums.BonusFieldContent.Empty;
        }
        ((BuildingPopupView)View).UpdateInfo(_building);
        // The enumerator is assigned in the same expression that starts it, so Leave stops this
        // instance.
        StartCoroutine(_updateInfoRoutine = UpdateBuildingInfoRoutine());
    }

    /// <summary>
    /// Sets the sprites once, then refills the property lines until the building reference becomes
    /// null or the state is left; _isInState is checked on each wake-up.
    /// </summary>
    private IEnumerator UpdateBuildingInfoRoutine()
    {
        if (_building != null)
        {
            ((BuildingPopupView)View).SetBuildingSprites(_building);
        }

        while (_building != null)
        {
            if (!_isInState)
            {
                yield break;
            }
            FillProperties();

            // The default refresh is every 60 seconds; buildings flagged with
            // InfoRequiresFrequentRefresh refresh every second.
            var waitTime = 60f;
            if (_building.InfoRequiresFrequentRefresh)
            {
                waitTime = 1f;
            }

            yield return new UnityEngine.WaitForSeconds(waitTime);
        }
    }

    private void FillProperties()
    {
        // Text goes to the view's free-text area with no bonus; every other property becomes an
        // info line whose bonus depends on BonusField.
        foreach (var property in _building.ShownProperties)
        {
            var value = GetValue(property);
            if (property != CIGEnums.BuildingProperty.Text)
            {
                ILocalizedString bonus;
                switch (BonusField)
                {
                    case CIGEnums.BonusFieldContent.DeltaWithNextLevel:
                        bonus = GetLevelUp(property);
                        break;
                    case CIGEnums.BonusFieldContent.Boost:
                        bonus = GetBoost(property);
                        break;
                    case CIGEnums.BonusFieldContent.Empty:
                    default:
                        bonus = Localization.EmptyLocalizedString;
                        break;
                }
                ((BuildingPopupView)View).SetInfoLine(property, value, bonus);
            }
            else
            {
                ((BuildingPopupView)View).SetInfo(value);
            }
        }
    }

    /// <summary>
    /// Maps a property to its Value getter; a property outside these cases yields the literal ERROR
    /// text instead of throwing.
    /// </summary>
    private ILocalizedString GetValue(CIGEnums.BuildingProperty property)
    {
        switch (property)
        {
            case CIGEnums.BuildingProperty.People:
                return PeopleValue;
            case CIGEnums.BuildingProperty.Employees:
                return EmployeesValue;
            case CIGEnums.BuildingProperty.Profit:
                return ProfitValue;
            case CIGEnums.BuildingProperty.ProfitXp:
                return ProfitXpValue;
            case CIGEnums.BuildingProperty.TimeUntilProfit:
                return TimeUntilProfitValue;
            case CIGEnums.BuildingProperty.Happiness:
                return HappinessValue;
            case CIGEnums.BuildingProperty.ConstructionXp:
                return ConstructionXpValue;
            case CIGEnums.BuildingProperty.Text:
                return TextValue;
        }
        return Localization.Literal("ERROR");
    }

    /// <summary>
    /// Boost counterpart of GetValue; Text has no boost, and unknown properties give ERROR.
    /// </summary>
    private ILocalizedString GetBoost(CIGEnums.BuildingProperty property)
    {
        switch (property)
        {
            case CIGEnums.BuildingProperty.People:
                return PeopleBoost;
            case CIGEnums.BuildingProperty.Employees:
                return EmployeesBoost;
            case CIGEnums.BuildingProperty.Profit:
                return ProfitBoost;
            case CIGEnums.BuildingProperty.ProfitXp:
                return ProfitXpBoost;
            case CIGEnums.BuildingProperty.TimeUntilProfit:
                return TimeUntilProfitBoost;
            case CIGEnums.BuildingProperty.Happiness:
                return HappinessBoost;
            case CIGEnums.BuildingProperty.ConstructionXp:
                return ConstructionXpBoost;
            case CIGEnums.BuildingProperty.Text:
                return Localization.EmptyLocalizedString;
        }
        return Localization.Literal("ERROR");
    }

    /// <summary>
    /// Next-level delta counterpart of GetValue, used only while BonusField is DeltaWithNextLevel.
    /// </summary>
    private ILocalizedString GetLevelUp(CIGEnums.BuildingProperty property)
    {
        switch (property)
        {
            case CIGEnums.BuildingProperty.People:
                return PeopleLevelUp;
            case CIGEnums.BuildingProperty.Employees:
                return EmployeesLevelUp;
            case CIGEnums.BuildingProperty.Profit:
                return ProfitLevelUp;
            case CIGEnums.BuildingProperty.ProfitXp:
                return ProfitXpLevelUp;
            case CIGEnums.BuildingProperty.TimeUntilProfit:
                return TimeUntilProfitLevelUp;
            case CIGEnums.BuildingProperty.Happiness:
                return HappinessLevelUp;
            case CIGEnums.BuildingProperty.ConstructionXp:
                return ConstructionXpLevelUp;
            case CIGEnums.BuildingProperty.Text:
                return Localization.EmptyLocalizedString;
        }
        return Localization.Literal("ERROR");
    }

    // 加载buildingpop时调用的Banner

    public void ShowBanner()
    {
        // Runs on every OpenPopup after the content is set up; it logs, then asks the SDK manager
        // singleton to show a banner.
        UnityEngine.Debug.Log("显示广告,打开购买建筑窗口,banner");
        YcoolSDKManager.instance.ShowBanner();
    }
    
}
