using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Scheduling;
using LanvoRix;
using UnityEngine;

/// <summary>
/// Shows the island's speech balloons over its buildings. Every spawn interval of game time, one
/// balloon that is not showing and whose condition holds (Balloon.IsAvailable) appears over a
/// random finished building, up to a few at once; tapping it runs its OnIconClicked, which takes
/// the view away. A balloon whose building is gone or no longer standing finished goes away too.
/// </summary>
public class CIGBalloonManager : MonoBehaviour
{
    [SerializeField]
    private IsometricIsland _island;
    [SerializeField]
    private Balloon[] _balloons = new Balloon[0];
    /// <summary>
    /// The view of each balloon, at the same index.
    /// </summary>
    [SerializeField]
    private BalloonView[] _viewPrefabs = new BalloonView[0];
    [SerializeField]
    private double _spawnInterval = 30d;
    [SerializeField]
    private int _maxShown = 3;

    private BalloonView[] _shownViews;
    private Building[] _shownOver;
    private double _nextSpawnTime;

    private void Start()
    {
        _shownViews = new BalloonView[_balloons.Length];
        _shownOver = new Building[_balloons.Length];
        _nextSpawnTime = Timing.time + _spawnInterval;
    }

    private void Update()
    {
        for (int i = 0; i < _shownViews.Length; i++)
        {
            if (_shownViews[i] != null && (_shownOver[i] == null || _shownOver[i].State != BuildingState.Normal))
            {
                Destroy(_shownViews[i].gameObject);
                _shownViews[i] = null;
            }
        }

        if (Timing.time >= _nextSpawnTime)
        {
            _nextSpawnTime = Timing.time + _spawnInterval;
            Spawn();
        }
    }

    private void OnDestroy()
    {
        if (_shownViews == null)
        {
            return;
        }
        for (int i = 0; i < _shownViews.Length; i++)
        {
            if (_shownViews[i] != null)
            {
                Destroy(_shownViews[i].gameObject);
            }
        }
    }

    private void Spawn()
    {
        int shown = 0;
        List<int> available = new List<int>();
        for (int i = 0; i < _balloons.Length; i++)
        {
            if (_shownViews[i] != null)
            {
                shown++;
            }
            else if (_balloons[i].IsAvailable)
            {
                available.Add(i);
            }
        }
        if (shown >= _maxShown || available.Count == 0)
        {
            return;
        }

        List<Building> buildings = new List<Building>();
        foreach (CIGBuilding building in _island.grid.GetComponentsInChildren<CIGBuilding>())
        {
            if (building.State == BuildingState.Normal && building.Activated && building.tile.status == GridTile.Status.Created)
            {
                buildings.Add(building);
            }
        }
        if (buildings.Count == 0)
        {
            return;
        }

        int kind = available[Random.Range(0, available.Count)];
        Building over = buildings[Random.Range(0, buildings.Count)];
        BalloonView view = SingletonMonobehaviour<OverlayManager>.Instance.CreateOverlay(over.gameObject, _viewPrefabs[kind]);
        view.Init(_balloons[kind]);
        _shownViews[kind] = view;
        _shownOver[kind] = over;
    }
}
