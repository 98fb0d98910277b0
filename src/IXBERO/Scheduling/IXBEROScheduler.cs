/*
 * Adapts the IXBERO Scheduler to IScheduler by wrapping each routine so that every IYieldStatement
 * it yields is turned into that statement's IXBERO yieldable. The Scheduler is either passed in or
 * fetched through a getter on the first start, and starting returns null when none is available. A
 * returned Coroutine can itself be yielded by another IXBERO routine, which then waits until it
 * finishes or is stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Scheduling;
using System;

namespace IXBERO.Scheduling
{

    [Obsolete("If you need the IXBERO.Scheduling.Scheduler for an _ingame_ courtine use Scheduler.Instance.")]
	public class IXBEROScheduler : IScheduler {

		private Scheduler _scheduler;

		/// <summary>
		/// Called only while _scheduler is null; a non-null result is cached in _scheduler, and the
		/// getter is not asked again.
		/// </summary>
		private Func<Scheduler> _schedulerGetter;

		public IXBEROScheduler(Scheduler scheduler) {
			_scheduler = scheduler;
		}

		public IXBEROScheduler(Func<Scheduler> schedulerGetter) {
			_schedulerGetter = schedulerGetter;
		}

		public ICoroutine StartCoroutine(IEnumerator<IYieldStatement> routine) {
			if (_scheduler == null) {
				if (_schedulerGetter == null)
					return null;
				_scheduler = _schedulerGetter();
				if (_scheduler == null) {
					Debug.LogWarning("The IXBERO scheduler backing this scheduler is null!");
					return null;
				}
			}

            return new Coroutine(routine, _scheduler);
        }

		private class Coroutine : ICoroutine, IYieldStatement {
			
			private IEnumerator _routine;
			private Scheduler _scheduler;
			private bool _isRunning;
			
			public Coroutine(IEnumerator<IYieldStatement> routine, Scheduler scheduler) {
			    _scheduler = scheduler;
				if (_scheduler != null) {
    	            _isRunning = true;
    	            _routine = Routine(routine);
					_scheduler.StartRoutine(_routine);
				}
          	}
			
			public void Stop() {
			    if ( _isRunning && _scheduler != null) {
    	            _scheduler.StopRoutine(_routine);
    	            _isRunning = false;
			    }
			}
			
			public bool IsRunning { get {return _isRunning;} }
		
			/// <summary>
			/// The routine runs on the IXBERO scheduler, so it cannot be handed to Unity; returning
			/// null there only waits a frame.
			/// </summary>
			public object UnityYieldable() {
				Debug.LogWarning("Coroutines started using the IXBERO scheduler should not be mixed with the UnityScheduler.");
				return null;
			}
			
			public object UnityYieldable(MonoBehaviour runner) {
				Debug.LogWarning("Coroutines started using the IXBERO scheduler should not be mixed with the UnityScheduler.");
				return null;
			}
			
			public object IXBEROYieldable() {
				return BusyWait();
			}

			/// <summary>
			/// Yields once per scheduler step until the wrapped routine ends or Stop clears
			/// _isRunning, letting another routine wait on this one.
			/// </summary>
			private IEnumerator BusyWait() {
			    while(_isRunning) {
			        yield return null;
			    }
			}
			
            private IEnumerator Routine(IEnumerator<IYieldStatement> routine) {
                while (routine.MoveNext()) {
					if (routine.Current != null) {
						yield return routine.Current.IXBEROYieldable();
					} else {
						yield return null;
					}
                }

                // Reached only when the inner routine runs out, because stopping through Stop
                // skips it; that is why Stop clears the flag itself.
                _isRunning = false;
            }
    	}
    }
}
