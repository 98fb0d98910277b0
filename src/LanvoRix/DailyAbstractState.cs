/*
 * Keeps a start-of-day snapshot of a persistent state. Every non-daily key is copied under the
 * Daily_ prefix whenever the day changes, or on Awake when the saved day differs from the current
 * one, and GetStartOfDayValue reads those copies back.
 */
using UnityEngine;
using System.Collections.Generic;
using CIG;
using System;
using IXBERO.Core;

namespace LanvoRix {
  public abstract class DailyAbstractState<T>: AbstractState<T> where T:DailyAbstractState<T> {
    public const string DailyKeyPrefix = "Daily_";
    public const string SavedDayKey = DailyKeyPrefix + "SavedDay";

    protected DailyAbstractState()
      : base() {
    }

    protected override void Awake() {
      base.Awake();
      Daily.Day day = GetValue<Daily.Day>(DailyAbstractState<T>.SavedDayKey, null);
      if (!Daily.Day.Equals(day, Singleton<Daily>.Instance.CurrentDay)) {
        SaveDailyState();
      }
      Singleton<Daily>.Instance.CurrentDayChanged += OnCurrentDayChanged;
    }

    protected override void Start() {
      base.Start();
    }

    protected override void OnDestroy() {
      base.OnDestroy();
      if (Singleton<Daily>.IsAvailable) {
        Singleton<Daily>.Instance.CurrentDayChanged -= OnCurrentDayChanged;
      }
    }

    public virtual System.Object GetStartOfDayValue(string key) {
      return GetStartOfDayValue(key, null);
    }

    /// <summary>
    /// For example, if Gold is 100 at the snapshot and 150 later, GetStartOfDayValue("Gold") still
    /// returns 100.
    /// </summary>
    public virtual System.Object GetStartOfDayValue(string key, System.Object defaultValue) {
      System.Object value;
      if (!Persistent.TryGetValue(DailyAbstractState<T>.DailyKeyPrefix + key, out value)) {
        value = defaultValue;
      }
      return value;
    }

    private void OnCurrentDayChanged(Daily.Day previousDay, Daily.Day newDay) {
        SaveDailyState();
    }

    private void SaveDailyState() {
      Dictionary<string, System.Object> dictionary = this.Persistent;
      List<string> keys = new List<string>(dictionary.Keys);
      int i = 0;
      while (i < keys.Count) {
        string key = keys[i];
        // Old snapshot keys, SavedDay included, are dropped from both the dictionary and the key
        // list, so they are not copied again as Daily_Daily_ keys.
        if (key.StartsWith(DailyKeyPrefix)) {
          dictionary.Remove(key);
          keys.RemoveAt(i);
        } else {
          i++;
        }
      }
      foreach (string key in keys) {
        System.Object previousValue = dictionary[key];
        System.Object currentValue = IXBERO.Storage.Storage.CloneObject(previousValue);
        dictionary[DailyKeyPrefix + key] = currentValue;
        // Listeners receive the previous value as both the old and the new value, so the live
        // value is reported unchanged.
        FireValueChangedHandler(key, previousValue, previousValue);
      }
      dictionary[SavedDayKey] = Singleton<Daily>.Instance.CurrentDay;
    }
  }
}
