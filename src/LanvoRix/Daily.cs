/*
 * Tracks today's UTC date and raises CurrentDayChanged with the old and new Day when the date
 * moves on. The first read of CurrentDay creates a GameObject kept across scene loads. Its
 * DayWatcher then calls CheckDay every frame, so a change is noticed even when nobody reads the
 * property, but no watcher runs before that first read. Day wraps a date-only UTC DateTime and
 * stores it as its ticks.
 */
using System;
using System.Collections.Generic;
using IXBERO.Storage;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// The current calendar day (UTC) and a notice when it changes. A hidden object kept across
    /// scene loads checks the clock every frame.
    /// </summary>
    public sealed class Daily : Singleton<Daily>
    {
        public delegate void CurrentDayChangedHandler(Day previousDay, Day newDay);

        public event CurrentDayChangedHandler CurrentDayChanged;

        private Day _currentDay;
        private DayWatcher _watcher;

        public Daily()
        {
            // Set at construction, so the first CheckDay raises the event only if the date has
            // already moved on.
            _currentDay = Day.Today;
        }

        public Day CurrentDay
        {
            get
            {
                CheckDay();
                return _currentDay;
            }
        }

        private void CheckDay()
        {
            // Created once, on first use; DontDestroyOnLoad keeps the watcher running after scene
            // changes.
            if (_watcher == null)
            {
                GameObject go = new GameObject("__Daily");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _watcher = go.AddComponent<DayWatcher>();
                _watcher.Daily = this;
            }

            Day today = Day.Today;
            // Uses Equals rather than ==, because Day compares dates only in Equals, while == on
            // this class compares references.
            if (!today.Equals(_currentDay))
            {
                Day previousDay = _currentDay;
                // Updated before handlers run, so a handler that reads CurrentDay sees the new day
                // and does not raise the event again.
                _currentDay = today;
                if (CurrentDayChanged != null)
                {
                    CurrentDayChanged(previousDay, today);
                }
            }
        }

        private class DayWatcher : MonoBehaviour
        {
            public Daily Daily;

            private void Update()
            {
                if (Daily != null)
                {
                    Daily.CheckDay();
                }
            }
        }

        /// <summary>
        /// One calendar day, compared by date only. Stored as the day's ticks.
        /// </summary>
        public sealed class Day : IStorable
        {
            private const string TicksKey = "Ticks";

            private DateTime _utcDate;

            private Day()
            {
            }

            public Day(DateTime utcDate)
            {
                // Keeps only the date part of the value as given, without converting it, and marks
                // it UTC; callers must pass a UTC time.
                _utcDate = new DateTime(utcDate.Date.Ticks, DateTimeKind.Utc);
            }

            public static Day Today
            {
                get { return new Day(DateTime.UtcNow); }
            }

            /// <summary>
            /// Midnight UTC at the start of the day.
            /// </summary>
            public DateTime UtcDate
            {
                get { return _utcDate; }
            }

            public override bool Equals(object obj)
            {
                Day other = obj as Day;
                return other != null && other._utcDate == _utcDate;
            }

            public override int GetHashCode()
            {
                return _utcDate.GetHashCode();
            }

            public override string ToString()
            {
                return _utcDate.ToString("yyyy-MM-dd");
            }

            public IDictionary<string, object> ToStorage()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict[TicksKey] = _utcDate.Ticks;
                return dict;
            }

            public void FromStorage(IDictionary<string, object> dict)
            {
                object value;
                // Anything other than a long under Ticks leaves the date unchanged.
                if (dict.TryGetValue(TicksKey, out value) && value is long)
                {
                    _utcDate = new DateTime((long)value, DateTimeKind.Utc);
                }
            }
        }
    }
}
