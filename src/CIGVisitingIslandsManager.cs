using System;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Other players' islands, for visiting them from the world map: their download, the read-only
/// prefab that shows each island, and the start and end of a visit. The cloud offers no service
/// that stores or hands out islands, so none arrive and this install's islands are never sent
/// (IslandIsSent is false, and the leaderboard shows no visit button).
/// </summary>
public class CIGVisitingIslandsManager : SingletonMonobehaviour<CIGVisitingIslandsManager>
{
    /// <summary>
    /// One read-only island prefab per island (its grid is read-only); CityIsland.island says
    /// which.
    /// </summary>
    [SerializeField]
    private List<CityIsland> _readOnlyIslandPrefabs = new List<CityIsland>();

    private bool _visiting;

    public event Action StartVisitingIslandEvent;
    public event Action StopVisitingIslandEvent;

    /// <summary>
    /// (island, install id) once an island of another player has arrived.
    /// </summary>
    public event Action<Island, string> DataDownloadedEvent;

    private void Start()
    {
        CIGIslandsManager.Instance.IslandChangedEvent += OnIslandChanged;
    }

    protected override void OnDestroy()
    {
        if (CIGIslandsManager.IsAvailable)
        {
            CIGIslandsManager.Instance.IslandChangedEvent -= OnIslandChanged;
        }
        base.OnDestroy();
    }

    public GameObject GetReadOnlyIslandPrefabByName(Island island)
    {
        foreach (CityIsland prefab in _readOnlyIslandPrefabs)
        {
            if (prefab != null && prefab.island == island)
            {
                return prefab.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Asks for every island of the install; each one that arrives fires DataDownloadedEvent.
    /// </summary>
    public void DownloadAllIslandsData(string uuid)
    {
        Debug.LogWarning(string.Format("The islands of {0} cannot be downloaded: the cloud has no service for them.", uuid));
    }

    /// <summary>
    /// Whether the island of that install has arrived; none does (see the class summary).
    /// </summary>
    public bool VisitingIslandDataAvaible(Island island, string uuid)
    {
        return false;
    }

    /// <summary>
    /// Whether this install's islands have been sent for others to visit.
    /// </summary>
    public bool IslandIsSent()
    {
        return false;
    }

    /// <summary>
    /// A visit starts with the first island of another player and ends with the first own island.
    /// </summary>
    private void OnIslandChanged(Island island, bool isVisiting)
    {
        if (isVisiting == _visiting)
        {
            return;
        }
        _visiting = isVisiting;

        Action handler = isVisiting ? StartVisitingIslandEvent : StopVisitingIslandEvent;
        if (handler != null)
        {
            handler();
        }
    }
}
