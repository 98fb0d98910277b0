/*
 * Keeps a scalable game clock whose state lives in a game-lifecycle storage dictionary. Game time
 * is a base tick count plus the real UTC ticks elapsed since a start mark, multiplied by the
 * scale. Changing the scale rebases both values so the clock stays continuous. A separate
 * animation scale drives Unity's timeScale. Static members forward to the instance set in Awake,
 * so that must run first.
 */
using System;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using UnityEngine;

namespace IXBERO.Scheduling
{
	public class Timing : MonoBehaviour
	{
		private const StorageLifecycle Lifecycle = StorageLifecycle.Game;
		private const string StorageKey = "Timing";

		/// <summary>
		/// Upper bound for the animation scale; the lower bound is 1.
		/// </summary>
		private const double MaximumTimeScale = 5;

		private const string BaseTimeKey = "BaseTime";
		private const string StartTicksKey = "StartTicks";
		private const string OffsetKey = "Offset";
		private const string ScaleKey = "Scale";
		private const string AnimationScaleKey = "AnimationScale";

		private Dictionary<string, object> _state;

		public static Timing Instance;

		private long BaseTime {
			get => _state.GetLong (BaseTimeKey, 0L);
			set => _state[BaseTimeKey] = value;
		}

		/// <summary>
		/// On the first read with no stored value, the current UTC ticks become the start mark.
		/// </summary>
		private long StartTicks {
			get {
				if (_state.TryGetValue (StartTicksKey, out var value))
					return (long)value;

				var ticks = DateTime.UtcNow.Ticks;

				StartTicks = ticks;

				return ticks;
			}
			set => _state[StartTicksKey] = value;
		}

		private double Scale {
			get => (double)_state.Get (ScaleKey, 1.0);
			set => _state[ScaleKey] = value;
		}

		private double AnimationScale {
			get => (double)_state.Get (AnimationScaleKey, 1.0);
			set {
				// Example: 0.5 is stored as 1, and 8 is stored as 5.
				var clampedValue = Math.Max (1, Math.Min (MaximumTimeScale, value));

				UnityEngine.Time.timeScale = (float)clampedValue;

				_state[AnimationScaleKey] = clampedValue;
			}
		}

		public double GameScale {
			get => Scale;
			set {
				SetBuildingScale (value);
				SetAnimationScale (value);
			}
		}

		/// <summary>
		/// Example: BaseTime 0, scale 2 and 1e8 ticks since StartTicks give (0 + 2e8) * 1e-7 = 20
		/// seconds.
		/// </summary>
		public double GameTime => ((BaseTime + (DateTime.UtcNow.Ticks - StartTicks) * GameScale) * 0.0000001);

		public static double scale {
			get => Instance.GameScale;
			set => Instance.GameScale = value;
		}

		public static double time => Instance.GameTime;

		public static DateTime ToUtc (double seconds) => Instance.ToUtc_internal (seconds);

		public static double UtcNow => DateTime.UtcNow.Ticks * 0.0000001;

		public static long ConvertYMDhmsToUtc (string ymdhms)
		{
			try {
				var year = int.Parse (ymdhms.Substring (0, 4));
				var month = int.Parse (ymdhms.Substring (4, 2));
				var day = int.Parse (ymdhms.Substring (6, 2));
				var hour = int.Parse (ymdhms.Substring (8, 2));
				var minute = int.Parse (ymdhms.Substring (10, 2));
				var second = int.Parse (ymdhms.Substring (12, 2));

				// Parsed as local time, then returned as whole UTC seconds from DateTime tick
				// zero; any failure logs and returns 0.
				return new DateTime (year, month, day, hour, minute, second, DateTimeKind.Local).ToUniversalTime ().Ticks / TimeSpan.TicksPerSecond;
			}
			catch (Exception exception) {
				Debug.LogWarning (string.Format ("Unable to parse ymdhms format {0}: {1}.", ymdhms, exception));

				return 0;
			}
		}

		public void SetGameScale (double scale, double animationScaleMultiplier)
		{
			SetBuildingScale (scale);
			SetAnimationScale (scale * animationScaleMultiplier);
		}

		void SetBuildingScale (double scale)
		{
			// GameTime must be captured before StartTicks and Scale change, so the clock resumes
			// from the same value at the new rate.
			BaseTime = (long)(GameTime * TimeSpan.TicksPerSecond);
			StartTicks = DateTime.UtcNow.Ticks;
			Scale = scale;
		}

		void SetAnimationScale (double scale)
		{
			AnimationScale = scale;
		}

		DateTime ToUtc_internal (double seconds)
		{
			// This inverts GameTime by removing the base, dividing by the scale and adding the
			// start mark.
			var ticks = (long)((seconds * TimeSpan.TicksPerSecond - BaseTime) / GameScale + StartTicks);

			return new DateTime (ticks);
		}

		void Awake ()
		{
			Instance = this;

			_state = Storage.Storage.Get (Lifecycle).GetDictionary (StorageKey);

			// Time.timeScale is not part of the stored state, so it is reapplied from it here.
			UnityEngine.Time.timeScale = (float)Math.Max (1, Math.Min (MaximumTimeScale, AnimationScale));
		}

		void OnDestroy ()
		{
			UnityEngine.Time.timeScale = 1;
		}
	}
}
