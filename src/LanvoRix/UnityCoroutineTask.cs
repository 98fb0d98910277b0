/*
 * Wraps an IEnumerator so that a MonoBehaviour drives it while the wrapper records whether it is
 * running, done or failed. The constructor starts InternalRoutine on the runner straight away.
 * InternalRoutine advances the wrapped enumerator, hands each yielded value back to Unity, and
 * ends on completion, on a caught exception or after Stop. The generic form also ends when the
 * routine yields a value whose runtime type is exactly T, and keeps that value as its result.
 */
using UnityEngine;
using System.Collections;

namespace LanvoRix
{
	/// <summary>
	/// Wraps coroutines in a convenient task that can be queried for things like when it's completed,
	/// quit early, etc.  Can also be yielded in a coroutine to act like yielding a Coroutine, with
	/// the advantages of this class.
	/// </summary>
    [System.Obsolete] // Replaced by the 2.0 Scheduler.
    public class UnityCoroutineTask<T> : ICoroutineTask<T>
	{
		private T _return;
		private bool _running;
		private System.Exception _exception;
		private IEnumerator _coroutine;
		private Coroutine _unityCoroutine;
		private bool _isDone;
		
		public UnityCoroutineTask(IEnumerator coroutine, MonoBehaviour runner)
		{
			_coroutine = coroutine;

			_return = default(T);
			_isDone = false;
			_running = true;
			// Unity ties the coroutine to the runner, so deactivating or destroying the runner
			// halts the task and leaves IsDone false.
			_unityCoroutine = runner.StartCoroutine(InternalRoutine());
		}


        public T Value
        {
            get
            {
                // A stored failure is rethrown here, so reading the result of a failed routine
                // throws instead of returning default(T).
                CheckForException();
                return _return;
            }
        }
		
		public void Stop()
		{
			// Only clears the flag; the loop sees it on its next step, and IsDone stays false.
			_running = false;
		}
		
		public bool Running
		{
			get
			{
				return _running;
			}
		}
		
		public bool IsDone
		{
			get
			{
				return _isDone;
			}
		}
		
		public void CheckForException()
		{
			if (_exception != null)
                throw _exception;
		}
		
		public object YieldUntilDone()
		{
			// Yielding this Coroutine from another coroutine waits until InternalRoutine exits.
			return _unityCoroutine;
		}
		
		private IEnumerator InternalRoutine()
		{
		    while (_running == true)
			{
                try
                {
                    if (!_coroutine.MoveNext())
                    {
                        _running = false;
                        _isDone = true;
                        break;
                    }
                }
                catch (System.Exception e)
                {
                    // The exception is kept rather than thrown, so it surfaces only through
                    // CheckForException or Value.
                    _exception = e;
                    _running = false;
                    _isDone = true;
                    break;
                }

                object statement = _coroutine.Current;
			    // The type must match exactly: with T as int, a yielded 5 ends the task, but 5L is
			    // passed on as an ordinary yield.
			    if (statement != null && statement.GetType() == typeof (T))
			    {
                    _return = (T)statement;
					_running = false;
					_isDone = true;
					break;
				}
				// Passing Current back lets Unity apply yield instructions such as WaitForSeconds
				// to the wrapped routine.
				yield return _coroutine.Current;
			}
		}
	}

    [System.Obsolete] // Replaced by the 2.0 Scheduler.
    public class UnityCoroutineTask : ICoroutineTask
    {
        private bool _running;
        private bool _isDone;
        private System.Exception _exception;
        private IEnumerator _coroutine;
        private Coroutine _unityCoroutine;

        public UnityCoroutineTask(IEnumerator coroutine, MonoBehaviour runner)
        {
            _coroutine = coroutine;

            _running = true;
            _isDone = false;
            _unityCoroutine = runner.StartCoroutine(InternalRoutine());
        }

        public void CheckForException()
        {
            if (_exception != null)
                throw _exception;
        }

        public void Stop()
        {
            _running = false;
        }

        public bool Running
        {
            get
            {
                return _running;
            }
        }

        public bool IsDone
        {
            get
            {
                return _isDone;
            }
        }

        public object YieldUntilDone()
        {
            return _unityCoroutine;
        }

        /// <summary>
        /// Behaves like the generic loop without capturing a result: it ends only on completion, an
        /// exception or Stop.
        /// </summary>
        private IEnumerator InternalRoutine()
        {
            while (_running == true)
            {
                try
                {
                    if (!_coroutine.MoveNext())
                    {
                        _running = false;
                        _isDone = true;
                        break;
                    }
                }
                catch (System.Exception e)
                {
                    _exception = e;
                    _running = false;
                    _isDone = true;
                    break;
                }

                yield return _coroutine.Current;
            }
        }

    }
}
