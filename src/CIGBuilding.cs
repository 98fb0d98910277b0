using System;
using System.Collections.Generic;
using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

/// <summary>
/// A building of the city: bought in the shop from an unlock level on, connected by road, worth
/// construction XP, paid to upgrade, and counted in its island's state (happiness here; people
/// and jobs in the subclasses). Decorations are plain CIGBuildings.
/// </summary>
public class CIGBuilding : HappinessBuilding
{
    /// <summary>
    /// The tint of a building that needs a road and has none.
    /// </summary>
    private static readonly Color NoRoadColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    public Island island;
    /// <summary>
    /// Player levels, ascending, at each of which one more of this building may be built; from the
    /// last one on (and when empty) the levels set no limit.
    /// </summary>
    public int[] unlockLevels = new int[0];
    public Currencies baseUpgradeCost = new Currencies();
    public Currencies constructionXP = new Currencies();
    public string stringReference;
    /// <summary>
    /// The most that may stand on an island; negative means no limit.
    /// </summary>
    public int strictMax = -1;
    public bool checkForRoad = true;

    [SerializeField]
    protected int _instantGoldCost;

    private bool _hasRoad = true;
    private int _loadedHappiness;
    private Grid _subscribedGrid;
    private IslandState _islandState;

    #region Properties

    protected CIGGameState GameState
    {
        get { return SingletonMonobehaviour<LanvoRix.GameState>.InstanceAs<CIGGameState>(); }
    }

    /// <summary>
    /// The state of the island this building stands on.
    /// </summary>
    protected IslandState IslandState
    {
        get
        {
            if (_islandState == null)
            {
                _islandState = GetComponentInParent<IslandState>();
            }
            return _islandState;
        }
    }

    public virtual Currencies PurchasePrice
    {
        get { return initialPurchasePrice; }
    }

    /// <summary>
    /// Activation costs the purchase price; each later level costs baseUpgradeCost times the level
    /// it leads to (counted without the activation).
    /// </summary>
    public override Currencies UpgradeCost
    {
        get
        {
            if (activatable && !Activated)
            {
                return base.UpgradeCost;
            }
            int nextLevel = CurrentLevel + 1 - (activatable ? 1 : 0);
            return baseUpgradeCost * nextLevel;
        }
    }

    /// <summary>
    /// Changes are added to the island's happiness.
    /// </summary>
    public override int Happiness
    {
        get
        {
            return base.Happiness;
        }
        protected set
        {
            int diff = value - base.Happiness;
            base.Happiness = value;
            if (diff != 0 && IslandState != null)
            {
                IslandState.AddHappiness(diff);
            }
        }
    }

    /// <summary>
    /// Whether a road touches the building; kept up to date while it stands in Normal state.
    /// </summary>
    public virtual bool HasRoad
    {
        get { return _hasRoad; }
        protected set { _hasRoad = value; }
    }

    protected virtual bool UseGreyShader
    {
        get { return true; }
    }

    /// <summary>
    /// Whether the player may build one more: each unlock level reached allows one more, and once
    /// the last one is reached there is no limit but strictMax (checked by the shop). For example,
    /// levels 1,1,3 allow two at level 2 and any number from level 3.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            if (unlockLevels.Length == 0)
            {
                return true;
            }
            int level = GameState.Level;
            int allowed = 0;
            for (int i = 0; i < unlockLevels.Length; i++)
            {
                if (unlockLevels[i] <= level)
                {
                    allowed++;
                }
            }
            if (allowed == unlockLevels.Length)
            {
                return true;
            }
            return allowed > SingletonMonobehaviour<LanvoRix.GameStats>.InstanceAs<CIGGameStats>().NumberOf(CachedName);
        }
    }

    /// <summary>
    /// The next unlock level above the player's level, or int.MaxValue when there is none.
    /// </summary>
    public int NextUnlockLevel
    {
        get
        {
            int level = GameState.Level;
            for (int i = 0; i < unlockLevels.Length; i++)
            {
                if (unlockLevels[i] > level)
                {
                    return unlockLevels[i];
                }
            }
            return int.MaxValue;
        }
    }

    public override bool CanSpeedup
    {
        get { return base.CanSpeedup || IsUpgrading; }
    }

    public override bool InfoRequiresFrequentRefresh
    {
        get { return base.InfoRequiresFrequentRefresh || IsUpgrading; }
    }

    public override List<CIGEnums.BuildingProperty> ShownProperties
    {
        get
        {
            List<CIGEnums.BuildingProperty> properties = base.ShownProperties;
            if (IsUpgrading && !properties.Contains(CIGEnums.BuildingProperty.Text))
            {
                properties.Add(CIGEnums.BuildingProperty.Text);
            }
            if (State == BuildingState.Inactive && !constructionXP.IsEmpty())
            {
                properties.Add(CIGEnums.BuildingProperty.ConstructionXp);
            }
            // A decoration shows the happiness it gives; the subclasses show their own figures.
            if (GetType() == typeof(CIGBuilding) && baseHappinessValue != 0)
            {
                properties.Add(CIGEnums.BuildingProperty.Happiness);
            }
            return properties;
        }
    }

    #endregion

    #region Speed-up cost

    /// <summary>
    /// 50 cash per started minute, at least 50; for example 300 seconds cost 250.
    /// </summary>
    public static decimal GetSpeedupCostCashForSeconds(int seconds)
    {
        int minutes = Math.Max(1, (seconds + 59) / 60);
        return 50m * minutes;
    }

    #endregion

    #region Life cycle

    protected override void Awake()
    {
        base.Awake();
        SubscribeToGrid();
    }

    protected virtual void Start()
    {
        SubscribeToGrid();
    }

    /// <summary>
    /// Roads coming and going change HasRoad.
    /// </summary>
    private void SubscribeToGrid()
    {
        if (_subscribedGrid != null)
        {
            return;
        }
        _subscribedGrid = tile.grid;
        if (_subscribedGrid != null)
        {
            _subscribedGrid.GridTileAddedEvent += OnGridTileAdded;
            _subscribedGrid.GridTileRemovedEvent += OnGridTileRemoved;
            _subscribedGrid.GridTileMovedEvent += OnGridTileMoved;
        }
    }

    protected override void OnDestroy()
    {
        if (_subscribedGrid != null)
        {
            _subscribedGrid.GridTileAddedEvent -= OnGridTileAdded;
            _subscribedGrid.GridTileRemovedEvent -= OnGridTileRemoved;
            _subscribedGrid.GridTileMovedEvent -= OnGridTileMoved;
            _subscribedGrid = null;
        }

        base.OnDestroy();
    }

    #endregion

    #region Upgrading

    /// <summary>
    /// Pays UpgradeCost first; the upgrade starts only when the payment succeeds. Without a free
    /// crane the crane queue is shown instead.
    /// </summary>
    public override bool StartUpgrade()
    {
        if (!CanUpgrade)
        {
            return base.StartUpgrade();
        }

        CIGBuilderManager builderManager = SingletonMonobehaviour<CIGBuilderManager>.Instance;
        if (builderManager.CurrentBuildCount + upgradeCranes > builderManager.MaxBuildCount)
        {
            PopupManager.Instance.RequestPopup(new CraneQueuePopupRequest());
            return false;
        }

        return GameState.SpendCurrencies(UpgradeCost, delegate (bool success, Currencies spent)
        {
            if (success)
            {
                base.StartUpgrade();
            }
        });
    }

    /// <summary>
    /// A building being upgraded offers the speed-up popup when tapped.
    /// </summary>
    protected override void ClickHandler(GameObject target)
    {
        if (IsUpgrading && tile.status == GridTile.Status.Created)
        {
            PopupManager.Instance.RequestPopup(new BuildingSpeedupPopupRequest(this));
            return;
        }

        base.ClickHandler(target);
    }

    public override ILocalizedString InfoText()
    {
        if (IsUpgrading)
        {
            return TimedInfo("building_upgrading", UpgradeTimeLeft);
        }
        return base.InfoText();
    }

    #endregion

    #region Construction and island state

    /// <summary>
    /// The player earns the construction XP, then the road is looked for.
    /// </summary>
    protected override void OnConstructionCompleted()
    {
        base.OnConstructionCompleted();

        if (!constructionXP.IsEmpty())
        {
            GameState.EarnCurrencies(constructionXP, this);
        }

        UpdateRoad();
    }

    /// <summary>
    /// The island state is not saved, so the loaded happiness is taken out here and given back
    /// through Happiness in OnDeserialized, which adds it to the island.
    /// </summary>
    protected override void OnDeserialize(Dictionary<string, object> values)
    {
        base.OnDeserialize(values);

        _loadedHappiness = base.Happiness;
        base.Happiness = 0;
    }

    protected override void OnDeserialized()
    {
        base.OnDeserialized();

        Happiness = _loadedHappiness;
        _loadedHappiness = 0;
        UpdateRoad();
    }

    #endregion

    #region Roads

    /// <summary>
    /// True when a road (or a bridge that carries one) lies next to the building.
    /// </summary>
    public bool CheckForRoad()
    {
        Grid grid = tile.grid;
        if (grid == null || tile.index.isInvalid)
        {
            return false;
        }

        foreach (GridTile neighbour in grid.GetNeighbourTiles(tile))
        {
            Road road = neighbour.GetComponent<Road>();
            if (road != null && Road.RoadsMatch(road.type, Road.TypeRoad, true))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks for the road again (only in Normal state) and greys the building while it has none.
    /// </summary>
    protected void UpdateRoad()
    {
        if (State != BuildingState.Normal)
        {
            return;
        }

        HasRoad = !checkForRoad || CheckForRoad();
        if (tile.spriteRenderer != null)
        {
            tile.SetColor(HasRoad || !UseGreyShader ? Color.white : NoRoadColor);
        }
    }

    /// <summary>
    /// The grid sends this once every saved tile is back, roads included.
    /// </summary>
    private void OnGridDeserialized()
    {
        UpdateRoad();
    }

    private void OnGridTileAdded(GridTile addedTile)
    {
        UpdateRoad();
    }

    private void OnGridTileRemoved(GridTile removedTile)
    {
        if (removedTile != tile)
        {
            UpdateRoad();
        }
    }

    private void OnGridTileMoved(GridTile movedTile, GridIndex from)
    {
        UpdateRoad();
    }

    #endregion
}
