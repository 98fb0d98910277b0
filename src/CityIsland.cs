using IXBERO.Core;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The game's side of a loaded island: which island it is, its expansions, and the buildings its
/// shop sells per tab (prefabs).
/// </summary>
[RequireComponent(typeof(IsometricIsland))]
public class CityIsland : MonoBehaviour
{
    public Island island;
    public IsometricIsland isometricIsland;
    public CIGExpansions expansions;

    [SerializeField]
    private CIGBuilding[] _residential = new CIGBuilding[0];
    [SerializeField]
    private CIGBuilding[] _commercial = new CIGBuilding[0];
    [SerializeField]
    private CIGBuilding[] _community = new CIGBuilding[0];
    [SerializeField]
    private CIGBuilding[] _decoration = new CIGBuilding[0];

    public static CityIsland Current { get; private set; }

    public CIGBuilding[] Residential
    {
        get { return _residential; }
    }

    public CIGBuilding[] Commercial
    {
        get { return _commercial; }
    }

    public CIGBuilding[] Community
    {
        get { return _community; }
    }

    public CIGBuilding[] Decoration
    {
        get { return _decoration; }
    }

    /// <summary>
    /// The gold that finishing every running construction and upgrade (on every island) costs:
    /// the sum of each one's cost for its time left; empty when nothing runs.
    /// </summary>
    public static Currencies GetTotalSpeedupCost()
    {
        CIGBuilderManager builderManager = SingletonMonobehaviour<CIGBuilderManager>.InstanceIfAvailable;
        if (builderManager == null)
        {
            return Currencies.Zero;
        }

        decimal gold = 0m;
        foreach (CIGBuilderManager.BuildInfo info in builderManager.BuildList)
        {
            if (!info.IsFinished)
            {
                gold += GoldCostUtility.GetSpeedupCostGoldForSeconds((int)System.Math.Ceiling(info.Timeleft));
            }
        }
        return gold > 0m ? new Currencies("Gold", gold) : Currencies.Zero;
    }

    /// <summary>
    /// Finishes every running construction and upgrade.
    /// </summary>
    public static void SpeedupAllBuildings()
    {
        CIGBuilderManager builderManager = SingletonMonobehaviour<CIGBuilderManager>.InstanceIfAvailable;
        if (builderManager != null)
        {
            builderManager.SpeedupAll();
        }
    }

    private void Awake()
    {
        if (isometricIsland == null)
        {
            isometricIsland = GetComponent<IsometricIsland>();
        }
        if (expansions == null)
        {
            expansions = GetComponent<CIGExpansions>();
        }
        Current = this;
    }

    private void OnDestroy()
    {
        if (Current == this)
        {
            Current = null;
        }
    }
}
