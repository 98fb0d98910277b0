/*
 * Base for scheduled callbacks: holds the action to run and a cancelled flag. Cancel sets the flag
 * and drops the action, and subclasses extend Cancel with their own cleanup.
 */
using System;


namespace LanvoRix
{
	public abstract class Timer
	{
		#region Construction
		public Timer(Action action)
		{
			_action = action;
			_cancelled = false;
		}
		#endregion


		#region Accessors
		public Action Action
		{
			get
			{
				return _action;
			}
		}

		public bool IsCancelled
		{
			get
			{
				return _cancelled;
			}
		}
		#endregion


		#region Public methods
		public virtual void Cancel()
		{
			_cancelled = true;
			_action = null;
		}
		#endregion


		#region Data
		protected Action _action;
		protected bool _cancelled;
		#endregion
	}
}
