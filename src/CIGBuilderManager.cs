using System;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The cranes: every construction and upgrade takes cranes until it finishes, and no more can run
/// at once than there are cranes (MaxBuildCount, raised by buying cranes). The running builds of
/// every island are saved, keyed by their building's storage key, so a build on an island that is
/// not loaded still holds its crane until its time is up, and a speed-up reaches it when its
/// island loads.
/// </summary>
public class CIGBuilderManager : SingletonMonobehaviour<CIGBuilderManager>
{
    /// <summary>
    /// One running construction or upgrade.
    /// </summary>
    public class BuildInfo
    {
        public string key;
        public string prefabName;
        /// <summary>
        /// The game time (Timing.time) at which it is done.
        /// </summary>
        public double finishTime;
        public int cranes;
        public bool speedupped;

        private GameObject _prefab;

        /// <summary>
        /// The building's prefab, for its name and picture; found by name on first use.
        /// </summary>
        public GameObject prefab
        {
            get
            {
                if (_prefab == null && GameObjectManager.IsAvailable)
                {
                    _prefab = GameObjectManager.Instance.GetPrefabWithName(prefabName);
                }
                return _prefab;
            }
        }

        public bool IsFinished
        {
            get { return speedupped || Timing.time >= finishTime; }
        }

        public double Timeleft
        {
            get { return IsFinished ? 0d : finishTime - Timing.time; }
        }
    }

    private const string StorageKey = "CIGBuilderManager";
    private const string MaxBuildCountKey = "maxBuildCount";
    private const string BuildsKey = "builds";
    private const string PrefabKey = "prefab";
    private const string FinishTimeKey = "finishTime";
    private const string CranesKey = "cranes";
    private const string SpeeduppedKey = "speedupped";

    [SerializeField]
    private int _initialMaxBuildCount = 2;

    private readonly List<BuildInfo> _builds = new List<BuildInfo>();
    private Dictionary<string, object> _persistent;
    private int _maxBuildCount;
    private int _lastCurrentBuildCount = -1;
    private int _lastMaxBuildCount = -1;
    private float _nextCheckTime;

    /// <summary>
    /// (cranes in use, cranes owned), whenever either changes.
    /// </summary>
    public event Action<int, int> BuildCountChangedEvent;

    public int MaxBuildCount
    {
        get { return _maxBuildCount; }
    }

    /// <summary>
    /// The cranes taken by builds that have not finished.
    /// </summary>
    public int CurrentBuildCount
    {
        get
        {
            int count = 0;
            foreach (BuildInfo info in _builds)
            {
                if (!info.IsFinished)
                {
                    count += info.cranes;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// A copy of the running builds whose prefab is known, in the order they started.
    /// </summary>
    public List<BuildInfo> BuildList
    {
        get { return _builds.FindAll(info => info.prefab != null); }
    }

    protected override void Awake()
    {
        base.Awake();
        if (!_isValidNewInstance)
        {
            return;
        }
        Load();
    }

    private void Update()
    {
        // Builds finish by the clock, also on islands that are not loaded, so the count is looked
        // at once a second.
        if (Time.realtimeSinceStartup >= _nextCheckTime)
        {
            _nextCheckTime = Time.realtimeSinceStartup + 1f;
            FireBuildCountChangedIfChanged();
        }
    }

    public void AddCranes(int count)
    {
        _maxBuildCount += count;
        Save();
        FireBuildCountChangedIfChanged();
    }

    /// <summary>
    /// A construction or upgrade of the building has started and takes the cranes until
    /// finishTime.
    /// </summary>
    public void StartTracking(Building building, double finishTime, int cranes)
    {
        string key = KeyOf(building);
        BuildInfo info = Find(key);
        if (info == null)
        {
            info = new BuildInfo();
            info.key = key;
            _builds.Add(info);
        }
        info.prefabName = building.CachedName;
        info.finishTime = finishTime;
        info.cranes = cranes;
        info.speedupped = false;

        Save();
        FireBuildCountChangedIfChanged();
    }

    /// <summary>
    /// The building's construction or upgrade has ended; its cranes are free.
    /// </summary>
    public void FinishTracking(Building building)
    {
        BuildInfo info = Find(KeyOf(building));
        if (info != null)
        {
            _builds.Remove(info);
            Save();
        }
        FireBuildCountChangedIfChanged();
    }

    /// <summary>
    /// Whether the building's running build was sped up while its island was not loaded.
    /// </summary>
    public bool IsSpeedupped(Building building)
    {
        BuildInfo info = Find(KeyOf(building));
        return info != null && info.speedupped;
    }

    /// <summary>
    /// Finishes every running build: the loaded buildings at once, the others as soon as their
    /// island loads.
    /// </summary>
    public void SpeedupAll()
    {
        Dictionary<string, Building> loaded = new Dictionary<string, Building>();
        foreach (Building building in FindObjectsOfType<Building>())
        {
            string key = KeyOf(building);
            if (!string.IsNullOrEmpty(key))
            {
                loaded[key] = building;
            }
        }

        foreach (BuildInfo info in new List<BuildInfo>(_builds))
        {
            info.speedupped = true;
        }
        Save();

        foreach (BuildInfo info in new List<BuildInfo>(_builds))
        {
            Building building;
            if (!loaded.TryGetValue(info.key, out building))
            {
                continue;
            }
            if (building.State == BuildingState.Constructing)
            {
                building.FinishConstruction();
            }
            else
            {
                UpgradableBuilding upgradable = building as UpgradableBuilding;
                if (upgradable != null && upgradable.IsUpgrading)
                {
                    upgradable.FinishUpgrade();
                }
            }
        }

        FireBuildCountChangedIfChanged();
    }

    private BuildInfo Find(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }
        foreach (BuildInfo info in _builds)
        {
            if (info.key == key)
            {
                return info;
            }
        }
        return null;
    }

    private static string KeyOf(Building building)
    {
        Serializing serializing = building.GetComponent<Serializing>();
        return serializing != null ? serializing.StorageKey : null;
    }

    private void FireBuildCountChangedIfChanged()
    {
        int current = CurrentBuildCount;
        if (current == _lastCurrentBuildCount && _maxBuildCount == _lastMaxBuildCount)
        {
            return;
        }
        _lastCurrentBuildCount = current;
        _lastMaxBuildCount = _maxBuildCount;

        if (BuildCountChangedEvent != null)
        {
            BuildCountChangedEvent(current, _maxBuildCount);
        }
    }

    #region Saving

    private void Load()
    {
        _persistent = Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey);

        object value;
        _maxBuildCount = _persistent.TryGetValue(MaxBuildCountKey, out value) ? Convert.ToInt32(value) : _initialMaxBuildCount;

        _builds.Clear();
        if (_persistent.TryGetValue(BuildsKey, out value) && value is Dictionary<string, object>)
        {
            foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)value)
            {
                Dictionary<string, object> record = pair.Value as Dictionary<string, object>;
                if (record == null)
                {
                    continue;
                }

                BuildInfo info = new BuildInfo();
                info.key = pair.Key;
                info.finishTime = record.TryGetValue(FinishTimeKey, out value) ? Convert.ToDouble(value) : 0d;
                info.cranes = record.TryGetValue(CranesKey, out value) ? Convert.ToInt32(value) : 1;
                info.speedupped = record.TryGetValue(SpeeduppedKey, out value) && value is bool && (bool)value;
                info.prefabName = record.TryGetValue(PrefabKey, out value) ? value as string : string.Empty;
                _builds.Add(info);
            }
            _builds.Sort((a, b) => a.finishTime.CompareTo(b.finishTime));
        }
    }

    private void Save()
    {
        if (_persistent == null)
        {
            return;
        }

        _persistent[MaxBuildCountKey] = _maxBuildCount;

        Dictionary<string, object> builds = new Dictionary<string, object>();
        foreach (BuildInfo info in _builds)
        {
            Dictionary<string, object> record = new Dictionary<string, object>();
            record[PrefabKey] = info.prefabName;
            record[FinishTimeKey] = info.finishTime;
            record[CranesKey] = info.cranes;
            record[SpeeduppedKey] = info.speedupped;
            builds[info.key] = record;
        }
        _persistent[BuildsKey] = builds;
    }

    #endregion
}
