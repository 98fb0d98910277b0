/*
 * Adapts a happiness building with prices, upgrade rules and an info panel. The purchase price is
 * scaled by a cash or gold multiplier from the web service. Upgrades are blocked while the
 * building's expansion block is locked, and upgrade costs in cash come from a fixed percentage
 * table. The Happiness and HasRoad setters both report to IslandState, and whether the building
 * has a road decides how a change in happiness is passed on. OnDeserialized sets the road state
 * again after loading, and InfoText builds the localized status text from these same values.
 */
using IXBERO.Core;
using UnityEngine;
using CIG;

public class CIGCommunityBuilding : CIGBuilding
{
	/// <summary>
	/// Percentages of the base cash upgrade cost, indexed by target level; with 21 entries, an
	/// index past 20 throws and UpgradeCost rethrows it.
	/// </summary>
	private readonly int[] _upgradeCostFactor = new int[] { 100, 35, 44, 55, 69, 86, 108, 135, 169, 211, 264, 317, 380, 456, 547, 656, 787, 944, 1133, 1360, 1632 };
	private MagicalReference<CIGExpansions> _expansions = new MagicalReference<CIGExpansions>();

	public override LanvoRix.Currencies PurchasePrice
    {
        get
        {
			var original = base.PurchasePrice;

			// A price that contains Cash gets the cash multiplier; any other price gets the gold
			// multiplier.
			if (original.Contains("Cash"))
            {
				return original * SingletonMonobehaviour<CIGWebService>.Instance.Multipliers.CommunityBuildingCostCashMultiplier;
            }

            return original * SingletonMonobehaviour<CIGWebService>.Instance.Multipliers.CommunityBuildingCostGoldMultiplier;
        }
    }

    public override int Happiness
    {
        get
        {
            return base.Happiness;
        }
        protected set
        {
			// Taken before the base setter runs, so diff is the change from the old value.
			var diff = value - Happiness;

            base.Happiness = value;

			if (!HasRoad && diff != 0)
			{
				// Without a road, the change is passed to IslandState negated, in the opposite
				// direction to the building's own change.
				IslandState.AddHappiness(-diff);
			}
        }
    }

	public override bool HasRoad
	{
		get
		{
			// A building with checkForRoad off counts as always having a road.
			return base.HasRoad || !checkForRoad;
		}
		protected set
		{
			var previousValue = base.HasRoad;

			base.HasRoad = value;

			// IslandState is only touched when the value actually flips, so setting the same value
			// again does nothing. Losing the road removes the whole current Happiness and
			// regaining it adds it back.
			if (previousValue != value)
			{
				if (!HasRoad)
				{
					IslandState.AddHappiness(-Happiness);
			    }
			    else
			    {
					IslandState.AddHappiness(Happiness);
				}
			}
		}
	}

    public override bool CanUpgrade
	{
		get
		{
			// A building on a locked expansion block can't upgrade, whatever the base rules say.
			var block = _expansions.reference.GetBlockForIndex(tile.index);

			if (block != null && !block.Unlocked)
			{
				return false;
			}

			return base.CanUpgrade;
		}
	}

    public override bool InfoRequiresFrequentRefresh
    {
        get
        {
			// Same test as CanSpeedup: true only while upgrading, before activation, or when not
			// in the Normal state, and only if the base agrees. Note that && binds tighter than
			// ||.
			return (IsUpgrading || (activatable && !Activated || State != LanvoRix.BuildingState.Normal)) && base.InfoRequiresFrequentRefresh;
        }
    }

    public override bool CanSpeedup
    {
        get
        {
            return (IsUpgrading || (activatable && !Activated || State != LanvoRix.BuildingState.Normal)) && base.CanSpeedup;
        }
    }

    public override System.Collections.Generic.List<CIGEnums.BuildingProperty> ShownProperties
    {
        get
        {
            var val = base.ShownProperties;
			val.Add(CIGEnums.BuildingProperty.Happiness);
			return val;
        }
    }

    public override LanvoRix.Currencies UpgradeCost {
		get
		{
			// Before activation, the base cost (the activation price) applies instead of the
			// table.
			if (activatable && !Activated)
			{
				return base.UpgradeCost;
			}
			else
			{
				try
                {
					decimal value = baseUpgradeCost.GetValue("Cash");
					// For activatable buildings, activation uses up one level, so the table index
					// moves down by one.
					int offset = activatable ? -1 : 0;

					// Example: base cash 1000 on a plain building at level 2 uses index 3, which
					// is 55, giving 550. An activatable building at level 2 uses index 2, which is
					// 44, giving 440.
					value *= _upgradeCostFactor[CurrentLevel + 1 + offset] * 0.01m;

					// Rounds up, so 101 × 0.35 = 35.35 becomes 36.
					return new LanvoRix.Currencies("Cash", System.Math.Ceiling(value));
                }
				catch(System.Exception err)
                {
					// Adds the building's name and stringReference to the message so that the
					// failing building can be identified.
					throw new System.Exception(string.Format("[{0}|{2}]: {1}", name, err.Message, stringReference), err);
                }
			}
		}
	}

	protected override void OnDeserialized()
	{
		base.OnDeserialized();

		if (State == LanvoRix.BuildingState.Normal)
		{
			// Only buildings in the Normal state have their road state set here, which also runs
			// the IslandState bookkeeping in the HasRoad setter.
			HasRoad = !checkForRoad || CheckForRoad();
		}
	}

	public override CIG.Translation.ILocalizedString ReasonWhyCantUpgrade()
	{
		if (_expansions.reference == null)
		{
			return null;
		}

		var expansion = _expansions.reference.GetBlockForIndex(tile.index);
		if (expansion != null && !expansion.Unlocked)
		{
			// The heading depends on whether the block stops activation or a later upgrade.
			var head = Activated ? "steps_to_complete_to_be_able_to_upgrade_this_building" : "steps_to_complete_to_activate_this_building";
			var reason = CIG.Translation.Localization.Key(head);
			var solution = CIG.Translation.Localization.Key("buy_expansion_first");
			return CIG.Translation.Localization.Format("{0}:\n{1}", reason, solution);
		}
		return base.ReasonWhyCantUpgrade();
	}

	public override CIG.Translation.ILocalizedString InfoText()
	{
		if (IsUpgrading)
		{
			return base.InfoText();
		}
		else if (activatable && !Activated || State == LanvoRix.BuildingState.Inactive)
		{
			return CIG.Translation.Localization.Concat(
				base.InfoText(),
				CIG.Translation.Localization.LiteralNewLineString,
				CIG.Translation.Localization.Format(
					CIG.Translation.Localization.Key("happiness_points"),
					CIG.Translation.Localization.Integer(baseHappinessValue)
				)
			);
		}
		else if (State != LanvoRix.BuildingState.Normal)
		{
			return base.InfoText();
		}
		else if (checkForRoad && !CheckForRoad())
		{
			return CIG.Translation.Localization.Key("building_needs_road");
		}
		else
		{
			// The displayed levels subtract the activation level, so an activatable building at
			// level 3 of a maximum of 5 shows 2 of 4.
			int offset = activatable ? -1 : 0;

			var retVal = CIG.Translation.Localization.Concat(
				CIG.Translation.Localization.Format(CIG.Translation.Localization.Key("happiness_points"), CIG.Translation.Localization.Integer(Happiness)),
				CIG.Translation.Localization.LiteralNewLineString,
				CIG.Translation.Localization.Format(
					CIG.Translation.Localization.Key("building_current_upgrade_level"),
					CIG.Translation.Localization.Integer(CurrentLevel + offset), CIG.Translation.Localization.Integer(maximumLevel + offset)
				)
			);

			if (CanUpgrade)
			{
				retVal = CIG.Translation.Localization.Concat(
					retVal, CIG.Translation.Localization.LiteralNewLineString,
					CIG.Translation.Localization.Format(
						CIG.Translation.Localization.Key("building_upgrade_option"),
						CIG.Translation.Localization.Integer(CurrentLevel + 1 + offset),
						CIGUtilities.LocalizedString(UpgradeCost)
					),
					CIG.Translation.Localization.LiteralNewLineString,
					CIG.Translation.Localization.Format(
						CIG.Translation.Localization.Key("building_upgrade_option_happiness"),
						CIG.Translation.Localization.Integer(UpgradeHappiness(CurrentLevel + 1))
					)
				);
			}
			return retVal;
		}
	}

	public override int UpgradeHappiness(int toLevel)
	{
		if (!activatable)
		{
			return base.UpgradeHappiness(toLevel);
		}

		if (CurrentLevel == 0 && toLevel == 1)
		{
			// The activation step itself grants the full baseHappinessValue.
			return baseHappinessValue;
		}

		// Later levels are shifted down by one, leaving out the activation level.
		return base.UpgradeHappiness(toLevel-1);
	}

    public override CIG.Translation.ILocalizedString LocalName { get {
        return CIG.Translation.Localization.Key(name);
    }}

    public override string LocalizationKey { get {
        return name;
    }}
}
