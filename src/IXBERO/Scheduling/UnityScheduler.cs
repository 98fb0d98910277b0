/*
 * Runs IYieldStatement routines as Unity coroutines on a MonoBehaviour attached to a
 * DontDestroyOnLoad GameObject. StartCoroutine records each enumerator in a set, throwing for one
 * already recorded, and wraps it in a CoroutineWapper that starts the Unity coroutine. The entry
 * leaves the set when the routine finishes or is stopped. While the routine runs, yielded
 * IYieldStatements become Unity yieldables, and values other than null, WWW or YieldInstruction
 * are logged but still passed to Unity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Scheduling;
using System;

namespace IXBERO.Scheduling
{
	public class UnityScheduler : IScheduler {

        private class UnitySchedulerMonoBehaviour : MonoBehaviour {}

        private MonoBehaviour _executor;
	    private string _executorName;
	    /// <summary>
	    /// Holds enumerators that were started and have not yet finished or been stopped, so
	    /// starting the same enumerator object twice throws SchedulerException.
	    /// </summary>
	    private HashSet<IEnumerator> _runningRoutines = new HashSet<IEnumerator>();

        [Obsolete("Use default constructor.")]
	    public UnityScheduler(MonoBehaviour runner) {
	        // Random.Range with int arguments excludes the upper bound, so the suffix runs from
	        // 1000 to 9998. Two schedulers that draw the same name share one GameObject through
	        // GameObject.Find.
	        _executorName = string.Format("__ScheduleExecutor{0}", UnityEngine.Random.Range(1000, 9999));
	        _executor = runner;
	    }

	    public UnityScheduler() {
	        _executorName = string.Format("__ScheduleExecutor{0}", UnityEngine.Random.Range(1000, 9999));
	        CreateScheduleExecutor();
	    }

		public ICoroutine StartCoroutine(IEnumerator<IYieldStatement> routine) {
	        // Unity's null check also reports a destroyed GameObject's component as null, so the
	        // executor is recreated here before starting.
	        if (_executor == null) {
	            CreateScheduleExecutor();
	        }

			if (_executor != null) {
			    if (_runningRoutines.Contains(routine)) {
                    throw new SchedulerException(string.Format("You are calling StartRoutine on a routine '{0}' that was already started.", routine));
	            }

			    _runningRoutines.Add(routine);

			    return new CoroutineWapper(routine, this);
			} else {
	            Debug.LogError(string.Format("The schedule executor backing this scheduler is null! Can't start {0}", routine));
				return null;
			}
		}

	    /// <summary>
	    /// When recreation happens here, an error is logged, because coroutines on the destroyed
	    /// GameObject ended along with it.
	    /// </summary>
	    private MonoBehaviour Executor {
	        get {
    	        if (_executor == null) {
                    Debug.LogError(string.Format("{0} is going to create a second GameObject to run coroutines! (Is the app quitting?) Any coroutines running before this may not have been completed! I hope you never see this error! :(", this));
	                CreateScheduleExecutor();
	            }

	            return _executor;
	        }
	    }

        private bool IsSupportedYieldable(object yieldable) {
	        return yieldable == null ||
	                yieldable is WWW ||
	                yieldable is YieldInstruction;
	    }

        private void CreateScheduleExecutor() {
	        if (_executor == null) {
	            // Reuses a GameObject of the same name and any MonoBehaviour already on it, adding
	            // the private empty behaviour only when none is found.
	            GameObject executorObject = GameObject.Find(_executorName);
    	        if (executorObject == null) {
    	            executorObject = new GameObject();
    	            executorObject.name = _executorName;
    	            UnityEngine.Object.DontDestroyOnLoad(executorObject);
    	        }
    	        
    	        _executor = executorObject.GetComponent<MonoBehaviour>();
    	        if (_executor == null) {
    	            _executor = executorObject.AddComponent<UnitySchedulerMonoBehaviour>();
    	        }
	        }
	    }

        private void StopCoroutine(IEnumerator routine) {
		    _runningRoutines.Remove(routine);
		}

		private class CoroutineWapper : ICoroutine, IYieldStatement {

		    private UnityEngine.Coroutine _coroutine;
		    private bool _isRunning;
		    private IEnumerator _innerRoutine;
		    private UnityScheduler _scheduler;

            private MonoBehaviour _executor;

		    public CoroutineWapper(IEnumerator routine, UnityScheduler scheduler) {
		        _scheduler = scheduler;
		        // The Executor property recreates a destroyed executor; if it is still null,
		        // nothing starts and IsRunning stays false.
		        _executor = _scheduler.Executor;
		        _innerRoutine = routine;
		    	if (_executor != null) {
					_isRunning = true;
					_coroutine = _executor.StartCoroutine(Routine(routine));
				}
		  	}
			
			public void Stop() {
			    if (_isRunning && _executor != null) {
				    // Stopping the Unity coroutine means the cleanup at the end of Routine never
				    // runs, so the set entry is removed here.
				    _executor.StopCoroutine(_coroutine);
				    _scheduler.StopCoroutine(_innerRoutine);
				    _isRunning = false;
				}
			}
			
			public bool IsRunning { get {return _isRunning && _executor != null;} }
		
			public object UnityYieldable() {
				return _coroutine;
			}
			
			/// <summary>
			/// The runner is ignored; yielding the UnityEngine.Coroutine makes the caller's
			/// coroutine wait until this one ends.
			/// </summary>
			public object UnityYieldable(MonoBehaviour runner) {
				return _coroutine;
			}
			
			public object IXBEROYieldable() {
                Debug.LogError(string.Format("Coroutines started using the Unity scheduler should not be mixed with the IXBERO Scheduler. {0}", _innerRoutine));
				return null;
			}
			
            private IEnumerator Routine(IEnumerator routine) {
                while (routine.MoveNext()) {
                    object yieldable = routine.Current;
                    if (yieldable != null) {
                        if (yieldable is IYieldStatement) {
                            // A nested CoroutineWapper yields its UnityEngine.Coroutine here, so
                            // the outer routine waits for it.
                            yieldable = ((IYieldStatement) yieldable).UnityYieldable(_executor);
                        }

                        if (!_scheduler.IsSupportedYieldable(yieldable))
                        {
                            Debug.LogWarning(string.Format("The coroutine '{0}' yielded '{1}' which is not supported by '{2}'!",
                                                            _innerRoutine,
                                                            yieldable ?? "null",
                                                            _scheduler));
                        }

                        yield return yieldable;
                    } else {
                        yield return null;
                    }
                }

                _scheduler.StopCoroutine(_innerRoutine);

                _isRunning = false;
            }
    	}
    }
}
