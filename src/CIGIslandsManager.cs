using System;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using QUAMEZA.ExtensionMethods;
using UnityEngine;

/// <summary>
/// Loads one island at a time from its prefab: the player's own (the last one is loaded again at
/// start) or, read-only, another player's (CIGVisitingIslandsManager gives its prefab, which shows
/// the downloaded data). IslandChangedEvent follows once the new island has started.
/// </summary>
public class CIGIslandsManager : SingletonMonobehaviour<CIGIslandsManager>
{
    private const string StorageKey = "CIGIslandsManager";
    private const string CurrentIslandKey = "currentIsland";

    /// <summary>
    /// One prefab per island of this build; CityIsland.island says which.
    /// </summary>
    [SerializeField]
    private List<CityIsland> _islandPrefabs = new List<CityIsland>();
    [SerializeField]
    private Transform _islandParent;
    [SerializeField]
    private Island _startIsland = Island.GoneGreenlands;

    private GameObject _currentIslandObject;
    private IsometricIsland _currentIsometricIsland;
    private bool _loading;
    private bool _loadingVisiting;
    private Island _loadingIsland = Island.None;
    private string _loadingUuid;
    private Dictionary<string, object> _persistent;

    /// <summary>
    /// (island, is another player's), once a requested island has started.
    /// </summary>
    public event Action<Island, bool> IslandChangedEvent;

    public Island CurrentIsland { get; private set; }

    public bool VisitingIslandLoaded { get; private set; }

    /// <summary>
    /// The other player's install id while visiting, else null.
    /// </summary>
    public string CurrentVisitingUuid { get; private set; }

    public Camera CurrentIslandCamera
    {
        get { return _currentIsometricIsland != null ? _currentIsometricIsland.islandCamera : null; }
    }

    public bool HasIsland(Island island)
    {
        return FindPrefab(island) != null;
    }

    protected override void Awake()
    {
        CurrentIsland = Island.None;
        base.Awake();
        if (!_isValidNewInstance)
        {
            return;
        }
        _persistent = Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey);
        IsometricIsland.IslandLoadedEvent += OnIslandLoaded;
    }

    /// <summary>
    /// Loads the island the player was on last.
    /// </summary>
    private void Start()
    {
        Island island = _startIsland;
        object saved;
        if (_persistent.TryGetValue(CurrentIslandKey, out saved) && saved is string)
        {
            try
            {
                island = (Island)Enum.Parse(typeof(Island), (string)saved);
            }
            catch (ArgumentException)
            {
            }
        }
        if (!HasIsland(island))
        {
            island = _startIsland;
        }
        LoadIsland(island);
    }

    protected override void OnDestroy()
    {
        IsometricIsland.IslandLoadedEvent -= OnIslandLoaded;
        base.OnDestroy();
    }

    /// <summary>
    /// Replaces the loaded island with the player's own island. False when a load is already
    /// running or the build has no such island.
    /// </summary>
    public bool LoadIsland(Island island)
    {
        CityIsland prefab = FindPrefab(island);
        if (_loading || prefab == null)
        {
            return false;
        }

        StartLoading(island, prefab.gameObject, false, null);
        _persistent[CurrentIslandKey] = island.ToString();
        return true;
    }

    /// <summary>
    /// Replaces the loaded island with another player's island, read-only. False when a load is
    /// already running or that island's data has not arrived.
    /// </summary>
    public bool LoadVisitingIsland(Island island, string uuid)
    {
        if (_loading || !CIGVisitingIslandsManager.IsAvailable)
        {
            return false;
        }

        CIGVisitingIslandsManager visitingIslands = CIGVisitingIslandsManager.Instance;
        if (!visitingIslands.VisitingIslandDataAvaible(island, uuid))
        {
            return false;
        }
        GameObject prefab = visitingIslands.GetReadOnlyIslandPrefabByName(island);
        if (prefab == null)
        {
            return false;
        }

        StartLoading(island, prefab, true, uuid);
        return true;
    }

    private CityIsland FindPrefab(Island island)
    {
        foreach (CityIsland prefab in _islandPrefabs)
        {
            if (prefab != null && prefab.island == island)
            {
                return prefab;
            }
        }
        return null;
    }

    /// <summary>
    /// The old island is switched off at once and destroyed; the new one is made from the
    /// prefab. The change is reported from OnIslandLoaded, when the new island starts.
    /// </summary>
    private void StartLoading(Island island, GameObject prefab, bool visiting, string uuid)
    {
        _loading = true;
        _loadingIsland = island;
        _loadingVisiting = visiting;
        _loadingUuid = uuid;

        if (_currentIslandObject != null)
        {
            _currentIslandObject.SetActive(false);
            Destroy(_currentIslandObject);
        }
        _currentIsometricIsland = null;

        _currentIslandObject = Instantiate(prefab, _islandParent);
        _currentIslandObject.name = prefab.name;
        _currentIslandObject.SetActive(true);
    }

    private void OnIslandLoaded(GameObject islandObject)
    {
        if (!_loading || islandObject != _currentIslandObject)
        {
            return;
        }

        _loading = false;
        _currentIsometricIsland = islandObject.GetComponent<IsometricIsland>();
        CurrentIsland = _loadingIsland;
        VisitingIslandLoaded = _loadingVisiting;
        CurrentVisitingUuid = _loadingVisiting ? _loadingUuid : null;

        if (IslandChangedEvent != null)
        {
            IslandChangedEvent(CurrentIsland, VisitingIslandLoaded);
        }
    }
}
