/*
 * Runs scheduled callbacks from a single MonoBehaviour that persists across scenes. Timers live in
 * three lists: game timers timed by Time.time, and clock timers split into UTC and local DateTime
 * lists. Creating a timer, or changing its FireTime, marks its list dirty. Each Update sorts the
 * dirty lists by fire time and walks each one from the front, firing due timers, rescheduling
 * repeating ones and cancelling one-shots. A timer's Cancel removes it from the manager's list
 * through the singleton instance. OnDestroy cancels everything.
 */
using System;
using System.Collections.Generic;
using IXBERO.Core;


namespace LanvoRix
{
	public sealed class TimerManager : SingletonMonobehaviour<TimerManager>
	{
		#region Inner objects
		/// <summary>
		/// Fire times are in Time.time seconds. The one-shot constructor leaves the interval at 0.
		/// </summary>
		private class GameTimer : Timer,
			IComparable<GameTimer>
		{
			#region Construction
			public GameTimer(float fireTime, float interval, Action action)
				: base(action)
			{
				_fireTime = fireTime;
				_interval = interval;
				_repeating = true;
			}

			public GameTimer(float fireTime, Action action)
				: base(action)
			{
				_fireTime = fireTime;
				_repeating = false;
			}
			#endregion


			#region Accessors
			public float FireTime
			{
				get
				{
					return _fireTime;
				}
				// Marks the game list dirty so the next Update sorts it again. It reaches
				// Instance, so it needs a live manager.
				set
				{
					_fireTime = value;

					SingletonMonobehaviour<TimerManager>.Instance._gameTimersDirty = true;
				}
			}

			public float Interval
			{
				get
				{
					return _interval;
				}
				set
				{
					_interval = value;
				}
			}

			public bool Repeating
			{
				get
				{
					return _repeating;
				}
			}
			#endregion


			#region IComparable methods
			/// <summary>
			/// Orders by ascending fire time. List.Sort is unstable, so timers with equal fire
			/// times have no fixed order.
			/// </summary>
			public int CompareTo(GameTimer other)
			{
				if (_fireTime < other._fireTime)
				{
					return -1;
				}

				if (_fireTime > other._fireTime)
				{
					return 1;
				}

				return 0;
			}
			#endregion


			#region Timer methods
			/// <summary>
			/// Removes the timer from the list only on the first call and only while the manager
			/// exists. The base call then drops the action.
			/// </summary>
			public override void Cancel()
			{
				if (!_cancelled && 
					(SingletonMonobehaviour<TimerManager>.IsAvailable) &&
					(SingletonMonobehaviour<TimerManager>.Instance._gameTimers != null)
					)
				{
					SingletonMonobehaviour<TimerManager>.Instance._gameTimers.Remove(this);
				}

				base.Cancel();
			}
			#endregion


			#region Data
			private float _fireTime;
			private float _interval;
			private bool _repeating;
			#endregion
		}

		private class ClockTimer : Timer,
			IComparable<ClockTimer>
		{
			#region Construction
			public ClockTimer(DateTime fireTime, TimeSpan interval, Action action)
				: base(action)
			{
				_fireTime = fireTime;
				_interval = interval;
				_repeating = true;
			}

			public ClockTimer(DateTime fireTime, Action action)
				: base(action)
			{
				_fireTime = fireTime;
				_repeating = false;
			}
			#endregion


			#region Accessors
			public DateTime FireTime
			{
				get
				{
					return _fireTime;
				}
				// Marks the list that matches Kind. An Unspecified kind marks neither list.
				set
				{
					_fireTime = value;

					switch (_fireTime.Kind)
					{
						case DateTimeKind.Local:
							SingletonMonobehaviour<TimerManager>.Instance._localClockTimersDirty = true;
							break;
						case DateTimeKind.Utc:
							SingletonMonobehaviour<TimerManager>.Instance._utcClockTimersDirty = true;
							break;
					}
				}
			}

			public TimeSpan Interval
			{
				get
				{
					return _interval;
				}
				set
				{
					_interval = value;
				}
			}

			public bool Repeating
			{
				get
				{
					return _repeating;
				}
			}
			#endregion


			#region IComparable methods
			public int CompareTo(ClockTimer other)
			{
				return _fireTime.CompareTo(other._fireTime);
			}
			#endregion


			#region Timer methods
			/// <summary>
			/// Picks the list by Kind. AddClockTimerToSchedule never stores an Unspecified timer.
			/// </summary>
			public override void Cancel()
			{
				if (!_cancelled &&
					(SingletonMonobehaviour<TimerManager>.IsAvailable) &&
					(SingletonMonobehaviour<TimerManager>.Instance._localClockTimers != null) &&
					(SingletonMonobehaviour<TimerManager>.Instance._utcClockTimers != null)
					)
				{
					switch (_fireTime.Kind)
					{
						case DateTimeKind.Local:
							SingletonMonobehaviour<TimerManager>.Instance._localClockTimers.Remove(this);
							break;
						case DateTimeKind.Utc:
							SingletonMonobehaviour<TimerManager>.Instance._utcClockTimers.Remove(this);
							break;
					}
				}

				base.Cancel();
			}
			#endregion


			#region Data
			private DateTime _fireTime;
			private TimeSpan _interval;
			private bool _repeating;
			#endregion
		}
		#endregion


		/// <summary>
		/// Set when a list gains a timer or a fire time changes. The Fire methods clear them after
		/// sorting.
		/// </summary>
		private bool _gameTimersDirty = false;
		private bool _utcClockTimersDirty = false;
		private bool _localClockTimersDirty = false;

		private List<GameTimer> _gameTimers = new List<GameTimer>();
		private List<ClockTimer> _utcClockTimers = new List<ClockTimer>();
		private List<ClockTimer> _localClockTimers = new List<ClockTimer>();
		

		#region MonoBehaviour
		/// <summary>
		/// Only a proper new singleton instance continues. Unparenting is needed because
		/// DontDestroyOnLoad applies to root objects only.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			if (!_isValidNewInstance)
			{
				return;
			}

			transform.parent = null;
			DontDestroyOnLoad(this);
		}

		/// <summary>
		/// Each clock list is compared against its own kind of current time.
		/// </summary>
		private void Update()
		{
			FireGameTimers(ref _gameTimersDirty, _gameTimers);

			FireClockTimers(ref _utcClockTimersDirty, _utcClockTimers, DateTime.UtcNow);
			FireClockTimers(ref _localClockTimersDirty, _localClockTimers, DateTime.Now);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			CancelTimers<GameTimer>(_gameTimers);
			CancelTimers<ClockTimer>(_utcClockTimers);
			CancelTimers<ClockTimer>(_localClockTimers);
		}
		#endregion


		#region Public methods
		/// <summary>
		/// The first firing is one interval from now. At Time.time 10 with interval 2, it fires at
		/// 12, 14, and so on.
		/// </summary>
		public Timer CreateGameTimer(float interval, Action action)
		{
			return CreateGameTimer(interval, interval, action);
		}

		/// <summary>
		/// fireNow has no effect. The first firing is at the next Update.
		/// </summary>
		[Obsolete("Use CreateGameTimer(float delay, float interval, Action action) with delay 0.0f")]
		public Timer CreateGameTimer(float interval, bool fireNow, Action action)
		{
			return CreateGameTimer(0.0f, interval, action);
		}

		public Timer CreateGameTimer(float delay, float interval, Action action)
		{
			GameTimer timer = new GameTimer(UnityEngine.Time.time + delay, interval, action);
			_gameTimers.Add(timer);
			_gameTimersDirty = true;
			return timer;
		}

		public Timer CreateOnceGameTimer(float delay, Action action)
		{
			GameTimer timer = new GameTimer(UnityEngine.Time.time + delay, action);
			_gameTimers.Add(timer);
			_gameTimersDirty = true;
			return timer;
		}


		/// <summary>
		/// Aligned to midnight with no offset.
		/// </summary>
		public Timer CreateClockTimer(DateTimeKind kind, TimeSpan interval, Action action)
		{
			return CreateClockTimer(kind, TimeSpan.Zero, interval, action);
		}

		/// <summary>
		/// An Unspecified kind is scheduled as Local.
		/// </summary>
		public Timer CreateClockTimer(DateTimeKind kind, TimeSpan offset, TimeSpan interval, Action action)
		{
			if (kind == DateTimeKind.Unspecified)
			{
				kind = DateTimeKind.Local;
			}

			DateTime fireTime;
			switch (kind)
			{
				case DateTimeKind.Utc:
					fireTime = DateTime.UtcNow;
					break;
				case DateTimeKind.Local:
					fireTime = DateTime.Now;
					break;
				default:
					return null;
			}

			// Steps forward from midnight plus offset in whole intervals until the time is not in
			// the past. For example, with an offset of 6h, an interval of 8h and a current time of
			// 15:00, this gives 06:00, then 14:00, then 22:00. A zero or negative interval keeps
			// the past start, so the timer is due at once.
			DateTime firstFireTime = fireTime.Date.Add(offset);
			while (interval > TimeSpan.Zero && firstFireTime.CompareTo(fireTime) < 0)
			{
				firstFireTime = firstFireTime.Add(interval);
			}

			return CreateClockTimer(firstFireTime, interval, action);
		}

		/// <summary>
		/// Uses the given time with no alignment. A time in the past fires at the next Update.
		/// </summary>
		public Timer CreateClockTimer(DateTime fireTime, TimeSpan interval, Action action)
		{
			ClockTimer timer = new ClockTimer(fireTime, interval, action);
			AddClockTimerToSchedule(timer);
			return timer;
		}

		public Timer CreateClockTimer(DateTime fireTime, Action action)
		{
			ClockTimer timer = new ClockTimer(fireTime, action);
			AddClockTimerToSchedule(timer);
			return timer;
		}
		#endregion


		#region Private methods
		/// <summary>
		/// An Unspecified time is relabelled Local with the same ticks, not converted. Assigning
		/// FireTime marks the list dirty.
		/// </summary>
		private void AddClockTimerToSchedule(ClockTimer timer)
		{
			DateTime fireTime = timer.FireTime;
			if (fireTime.Kind == DateTimeKind.Unspecified)
			{
				fireTime = new DateTime(fireTime.Ticks, DateTimeKind.Local);
				timer.FireTime = fireTime;
			}

			switch (fireTime.Kind)
			{
				case DateTimeKind.Local:
					_localClockTimers.Add(timer);
					_localClockTimersDirty = true;
					break;
				case DateTimeKind.Utc:
					_utcClockTimers.Add(timer);
					_utcClockTimersDirty = true;
					break;
			}
		}

		/// <summary>
		/// A repeating timer that has fallen behind moves to the current time rather than catching
		/// up. For example, with fire 10, interval 1 and Time.time 13.5, the next time is 11, which
		/// is clamped to 13.5. An interval of 0 fires on every Update. Rescheduled timers are
		/// sorted again on the next Update.
		/// </summary>
		private void FireGameTimers(ref bool dirty, List<GameTimer> timers)
		{
			if (timers == null)
			{
				return;
			}

			if (dirty)
			{
				timers.Sort(); 
				dirty = false;
			}
			
			// The list is sorted, so the loop stops at the first timer that is not due. A one-shot
			// timer is removed from the list once fired, which shifts later entries back by one, so
			// the index steps back with it.
			for (int i = 0; (i < timers.Count) && (timers[i].FireTime <= UnityEngine.Time.time); ++i)
			{
				GameTimer timer = timers[i];

				if (timer.Action != null)
				{
					timer.Action();
				}

				if (timer.Repeating)
				{
					timer.FireTime += timer.Interval;
					if (timer.FireTime < UnityEngine.Time.time)
					{
						timer.FireTime = UnityEngine.Time.time;
					}
				}
				else
				{
					timer.Cancel();
					--i;
				}
			}
		}

		/// <summary>
		/// Sorting first lets the loop stop at the first timer that is not yet due.
		/// </summary>
		private void FireClockTimers(ref bool dirty, List<ClockTimer> timers, DateTime now)
		{
			if (timers == null)
			{
				return;
			}

			if (dirty)
			{
				timers.Sort(); 
				dirty = false;
			}

			for (int i = 0; (i < timers.Count) && (timers[i].FireTime.CompareTo(now) <= 0); ++i)
			{
				ClockTimer timer = timers[i];

				if (timer.Action != null)
				{
					timer.Action();
				}

				if (timer.Repeating)
				{
					// Unlike game timers, clock timers jump past every missed interval and fire
					// only once. A zero or negative interval leaves the timer due, so it fires
					// again at the next Update.
					do
					{
						timer.FireTime += timer.Interval;
					}
					while (timer.Interval > TimeSpan.Zero && timer.FireTime.CompareTo(now) <= 0);
				}
				else
				{
					timer.Cancel();
					--i;
				}
			}
		}

		/// <summary>
		/// Copies the list first because each Cancel removes the timer from the very list being
		/// iterated, which would break the loop.
		/// </summary>
		private void CancelTimers<T>(List<T> timers) where T : Timer
		{
			if (timers == null)
			{
				return;
			}

			List<Timer> localList = new List<Timer>(timers.Count);
			foreach (T timer in timers)
			{
				localList.Add(timer);
			}
			foreach (Timer timer in localList)
			{
				timer.Cancel();
			}

			timers.Clear();
		}
		#endregion
	}
}
