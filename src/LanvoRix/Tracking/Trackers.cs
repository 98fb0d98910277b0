using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix.Tracking
{
	/// <summary>
	/// Manages all active tracking solutions
	/// </summary>
	public sealed class Trackers : Singleton<Trackers>, ITracker
	{
		#region Fields
		private List<ITracker> _trackers;
		#endregion

		#region Constructors
		/// <summary>
		/// The tracker list is taken once here, so providers registered after the first Instance
		/// read are never called.
		/// </summary>
		public Trackers()
		{
			_trackers = new List<ITracker>(IXBERO.Core.ServiceLocator.Find<IGameInterface>().GetProviders<ITracker>());
		}
		#endregion

		#region Events
		/// <summary>
		/// Tracker's tracking implementation. Passes all requests to the
		/// individual trackers.
		/// </summary>
		/// <param name="gameEvent"><see cref="IGameEvent"/>.</param>
		public void Track(IGameEvent gameEvent)
		{
			// A tracker must not be removed during this loop, because changing a List while
			// enumerating it throws.
			foreach (var tracker in _trackers)
				tracker.Track(gameEvent);
		}

		public void RemoveTracker(ITracker tracker)
		{
			_trackers.Remove(tracker);
		}
		#endregion
	}
}
