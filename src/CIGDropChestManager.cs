/*
 * Runs a timed drop-chest cycle on a grid and saves its state. The chest goes from Disabled to
 * Timer when video rewards unlock, from Timer to Ready once the drop time passes, and to Dropped
 * when DropChest builds the chest prefab at a chosen cell. Each transition clears pending
 * scheduled calls, saves through the serializing component, then raises StateChangedEvent. After
 * loading, OnDeserialized resumes the cycle by rescheduling the pending start or timer.
 */
using LanvoRix;
using LanvoRix.Ads;
using CIG.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using IXBERO.Core;

public class CIGDropChestManager : MonoBehaviour
{
    public event Action StateChangedEvent;

    [SerializeField]
    Grid _grid;

    [SerializeField]
    CIGExpansions _expansions;

    [SerializeField]
    Builder _builder;

    [SerializeField]
    GameObject _dropChestPrefab;

    [SerializeField]
    Serializing _serializing;

    /// <summary>
    /// Used only when no buy-sign cell or unlocked free cell exists; Awake logs an error when it is
    /// empty because that last branch indexes it.
    /// </summary>
    [SerializeField]
    GridIndex[] _defaultFallbackDropChestLocations;

    ChestState _state;

    [SerializeField]
    float _droppingTimerHours = 24f;

    /// <summary>
    /// Absolute UTC moment the chest becomes ready, saved so that after a reload the remaining time
    /// is computed from it rather than restarting the countdown.
    /// </summary>
    DateTime _dropTime = DateTime.UtcNow;

    void FireStateChangedEvent()
    {
        if (StateChangedEvent != null)
        {
            StateChangedEvent();
        }
    }

    void Awake()
    {
        if (_defaultFallbackDropChestLocations.Length == 0)
        {
            Debug.LogErrorFormat(gameObject, "({0})CIGDropChestManager.DefaultFallbackDropChestLocations must have atleast 1 grid index!", gameObject.name);
        }
    }

    void OnDestroy()
    {
        // Cancels any scheduled SetChestReady or StartChestDrop so neither fires for a destroyed
        // component.
        ClearInvokes();
        StateChangedEvent = null;
    }

    #region Sets/gets

    public float RemainingTimeUntilDrop
    {
        get
        {
            // Seconds left, clamped at zero: a drop time 30 seconds in the past yields 0, not -30.
            return Mathf.Max((float)(_dropTime.Subtract(DateTime.UtcNow).TotalSeconds), 0);
        }
    }

    public ChestState State
    {
        get
        {
            return _state;
        }
    }

    #endregion

    #region public funcs

    /// <summary>
    /// Places the chest and marks it Dropped whatever the current state is; callers decide when
    /// this is allowed.
    /// </summary>
    public void DropChest()
    {
        ClearInvokes();

        var index = FindChestDropLocation(_expansions, _grid);
        _builder.BuildAt(_dropChestPrefab, index, false, true);
        _state = ChestState.Dropped;        
        _serializing.Serialize();
        FireStateChangedEvent();
    }

    #endregion

    #region Private funcs
    void SetChestReady()
    {
        ClearInvokes();

        _state = ChestState.Ready;        
        _serializing.Serialize();
        FireStateChangedEvent();
    }

    public void StartChestDrop()
    {
        ClearInvokes();
        // With the default 24 hours, the drop time is now plus 24 h, so the scheduled call below
        // fires after about 86,400 seconds.
        _dropTime = DateTime.UtcNow + TimeSpan.FromHours(_droppingTimerHours);

        _state = ChestState.Timer;       
        _serializing.Serialize();
        FireStateChangedEvent();

        this.Invoke(SetChestReady, RemainingTimeUntilDrop, true);
    }

    void ClearInvokes()
    {
        this.CancelInvoke(SetChestReady);
        this.CancelInvoke(StartChestDrop);
    }

    /// <summary>
    /// Skips cells whose type is empty or lower, grass cells, and occupied cells. Locked cells with
    /// a buy sign win over unlocked free cells. Within the chosen group the cell is random, since
    /// Random.Range with ints excludes the upper bound.
    /// </summary>
    GridIndex FindChestDropLocation(CIGExpansions expansions, Grid grid)
    {
        List<GridIndex> buySignIndexes = new List<GridIndex>();
        List<GridIndex> emptyIndexes = new List<GridIndex>();

        for (int u = 0; u < grid.sizeU; u++)
        {
            for (int v = 0; v < grid.sizeV; v++)
            {
                var gridElement = grid[u, v];

                // Skips cells with no land or with grass, and cells that already hold something.
                if (gridElement.Type <= GridTypes.empty || gridElement.Type == (int)CIGEnums.SurfaceType.Grass || gridElement.Tile != null)
                {
                    continue;
                }

                var index = new GridIndex(u, v);

                if (gridElement.Unlocked)
                {
                    emptyIndexes.Add(index); // Unlocked field
                }
                else if (expansions.HasBuySign(index))
                {
                    buySignIndexes.Add(index); // Locked with buy sign on it.
                }
            }
        }

        int buySignIndexesCount = buySignIndexes.Count;
        int emptyIndexesCount = emptyIndexes.Count;

        // If any locked field (buy sign) found, drop the chest there
        if (buySignIndexesCount > 0)
        {
            return buySignIndexes[UnityEngine.Random.Range(0, buySignIndexesCount)];
        }
        // If no locked field found, place it on a random empty field.
        else if (emptyIndexesCount > 0)
        {
            return emptyIndexes[UnityEngine.Random.Range(0, emptyIndexesCount)];
        }
        // If no workable index found, use one of the fallback drop locations.
        else
        {
            return _defaultFallbackDropChestLocations[UnityEngine.Random.Range(0, _defaultFallbackDropChestLocations.Length)];
        }
    }

    #endregion

    #region Serialization

    const string StateKey = "state";
    const string DropTimeKey = "dropTime";

    /// <summary>
    /// Stores the state as its int value and the drop time as a DateTime binary long, which keeps
    /// its Kind.
    /// </summary>
    void OnSerialize(Dictionary<string, object> values)
    {
        values[StateKey] = (int)_state;
        values[DropTimeKey] = _dropTime.ToBinary();
    }

    void OnDeserialize(Dictionary<string, object> values)
    {
        object stateObj;
        // A missing or non-int entry falls back to Disabled.
        if (values.TryGetValue(StateKey, out stateObj) && stateObj is int)
        {
            _state = (ChestState)((int)stateObj);
        }
        else
        {
            _state = ChestState.Disabled;
        }

        object dropTimeObj;
        if (values.TryGetValue(DropTimeKey, out dropTimeObj) && dropTimeObj is long)
        {
            _dropTime = DateTime.FromBinary((long)dropTimeObj);
        }
        else
        {
            // With no stored time the drop time is now, so a saved Timer state has zero remaining
            // and OnDeserialized makes it Ready at once.
            _dropTime = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Disabled starts the timer if rewards are available and video watching is unlocked, otherwise
    /// schedules StartChestDrop after the remaining unlock seconds; if the rewards manager is
    /// unavailable nothing is scheduled. Timer reschedules or finishes. Ready and Dropped are left
    /// alone, and the event fires in every case.
    /// </summary>
    void OnDeserialized()
    {
        if (_state == ChestState.Disabled)
        {
            if (VideoRewards2Manager.IsAvailable)
            {
                var rewards = VideoRewards2Manager.Instance;
                if (rewards.VideoWatchingUnlocked)
                {
                    StartChestDrop();
                }
                else
                {
                    this.CancelInvoke(StartChestDrop);
                    this.Invoke(StartChestDrop, rewards.RemainingVideoUnlockSeconds, true);
                }
            }
        }
        else if (_state == ChestState.Timer)
        {
            this.CancelInvoke(SetChestReady);

            if (RemainingTimeUntilDrop > 0)
            {
                this.Invoke(SetChestReady, RemainingTimeUntilDrop, true);
            }
            else
            {
                SetChestReady();
            }
        }

        FireStateChangedEvent();
    }

    #endregion

    public enum ChestState
    {
        Disabled,
        Timer,
        Ready,
        Dropped
    }
}
