/*
 * Runs a coroutine of IYieldStatement values on an IScheduler and records a typed outcome.
 * InternalRoutine wraps the caller's coroutine, steps it by hand and forwards ordinary yields to
 * the scheduler. It stops when the coroutine ends, when it yields a matching CoError or CoResult,
 * or when _running is cleared. _running is shared between that wrapper and the public members:
 * Start sets it, the wrapper or Stop clears it, and Result and Error throw while it is true. Pause
 * and Unpause only toggle _paused, which the wrapper checks before each step.
 */
using IXBERO.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IXBERO.Scheduling {

    public class CoTask<TResult, TError> : ICoroutineTask<TResult, TError> {
        /// <summary>
        /// _running is true from Start until the wrapped coroutine ends, yields a matching CoError
        /// or CoResult, or Stop is called. Before Start it is false, so Result and Error return
        /// their defaults without throwing.
        /// </summary>
        private bool _running = false;
        private bool _paused = false;

        private TError _error = default(TError);
        private TResult _result = default(TResult);

        /// <summary>
        /// The constructor only builds the wrapper. Because iterator bodies run lazily, the
        /// caller's coroutine does not advance until a scheduler steps _routine after Start.
        /// </summary>
        private IEnumerator<IYieldStatement> _routine;
        private ICoroutine _scheduledCoroutine;

        public CoTask(IEnumerator<IYieldStatement> coroutine) {
            _routine = InternalRoutine(coroutine);
            _running = false;
            _paused = false;
        }

        /// <summary>
        /// The returned task is already running, so its Result and Error throw until it finishes.
        /// </summary>
        public static CoTask<TResult, TError> CreateAndStart(IEnumerator<IYieldStatement> coroutine, IScheduler scheduler) {
            CoTask<TResult, TError> task =  new CoTask<TResult, TError>(coroutine);
            task.Start(scheduler);
            return task;
        }

        [Obsolete("Use CoReturn.Error(value)")]
        public static IYieldStatement Return(TError value) {
            return new CoError<TError>(value);
        }

        [Obsolete("Use CoReturn.Result(value)")]
        public static IYieldStatement Return(TResult value) {
            return new CoResult<TResult>(value);
        }

        /// <summary>
        /// This holds default(TResult), for example 0 for int, after a finish with no CoResult,
        /// after an error, or after Stop. A finished task therefore does not by itself mean a
        /// result was set.
        /// </summary>
        public TResult Result {
            get {
                if (_running) {
                    throw new Exception(string.Format("{0}.Result was read before return value was set!", this));
                }
                return _result;
            }
        }

        public TError Error {
            get {
                if (_running) {
                    throw new Exception(string.Format("{0}.Error was read before return error was set!", this));
                }
                return _error;
            }
        }

        public bool Running {
            get { return _running; }
        }

        public bool IsDone {
            get { return !_running; }
        }

        /// <summary>
        /// Clearing _running makes Result and Error readable at once with whatever values they
        /// hold. If the wrapper is stepped again, its loop exits without advancing the caller's
        /// coroutine.
        /// </summary>
        public void Stop() {
            _running = false;
            if (_scheduledCoroutine != null) {
                _scheduledCoroutine.Stop();
            }
        }

        /// <summary>
        /// _running must be set before the scheduler first steps _routine, since the wrapper loop
        /// exits at once when it is false.
        /// </summary>
        public void Start(IScheduler scheduler) {
            _running = true;
            _scheduledCoroutine = scheduler.StartCoroutine(_routine);
        }

        /// <summary>
        /// Pausing leaves the scheduled coroutine running; each step of the wrapper then yields
        /// null without advancing the caller's coroutine until Unpause.
        /// </summary>
        public void Pause() {
            _paused = true;
        }
        
        public void Unpause() {
            _paused = false;
        }

        public object UnityYieldable() {
            // Valid only after Start, because _scheduledCoroutine is null until then.
            return _scheduledCoroutine.UnityYieldable();
        }

        public object UnityYieldable(MonoBehaviour runner) {
            return _scheduledCoroutine.UnityYieldable(runner);
        }

        public object IXBEROYieldable() {
            return _scheduledCoroutine.IXBEROYieldable();
        }

        [System.Diagnostics.DebuggerHidden]
        IEnumerator<IYieldStatement> InternalRoutine(IEnumerator<IYieldStatement> coroutine) {
            while (_running) {
                if (_paused) {
                    yield return null;
                    continue;
                }
                if (coroutine.MoveNext() == false) {
                    _running = false;
                    break;
                }
                // The specific CoError and CoResult casts are tested before the base CoReturn, so
                // only a return marker of another type argument reaches the throw. For example, a
                // CoTask<int, string> whose coroutine yields CoReturn.Result(2.5) gets a
                // CoResult<double> and throws.
                var error = coroutine.Current as CoError<TError>;
                var result = coroutine.Current as CoResult<TResult>;
                var weirdReturnValue = coroutine.Current as CoReturn;

                if (error != null) {
                    _error = error.Value;
                    // Breaking here keeps the return marker from ever being yielded to the
                    // scheduler, whose conversion methods on CoReturn would throw.
                    _running = false;
                    break;
                }
                else if (result != null) {
                    _result = result.Value;
                    _running = false;
                    break;
                }
                else if (weirdReturnValue != null) {
                    throw new Exception(string.Format("Type missmatch! {0} returned a wrong value {1} to {2}!", coroutine, weirdReturnValue, this));
                }
                // Every other value, null included, is forwarded unchanged for the scheduler to
                // wait on.
                yield return coroutine.Current;
            }
        }
    }

    /// <summary>
    /// Same task for coroutines that only report errors. CoError&lt;TError&gt; ends it with a
    /// value, while any CoResult is still a CoReturn and throws the type-mismatch exception below.
    /// </summary>
    public class CoTask<TError> : ICoroutineTask<TError> {
        private bool _running = false;
        private bool _paused = false;

        private TError _error = default(TError);

        private IEnumerator<IYieldStatement> _routine;
        private ICoroutine _scheduledCoroutine;

        public CoTask(IEnumerator<IYieldStatement> coroutine) {
            _routine = InternalRoutine(coroutine);
            _error = default(TError);
            _running = false;
            _paused = false;
        }

        public static CoTask<TError> CreateAndStart(IEnumerator<IYieldStatement> coroutine, IScheduler scheduler) {
            CoTask<TError> task =  new CoTask<TError>(coroutine);
            task.Start(scheduler);
            return task;
        }

        [Obsolete("Use new CoError(value)")]
        public static IYieldStatement Return(TError value) {
            return new CoError<TError>(value);
        }
        
        
        public TError Error {
            get {
                if (_running) {
                    throw new Exception(string.Format("{0}.Error was read before return error was set!", this));
                }
                return _error;
            }
        }

        public bool Running {
            get { return _running; }
        }

        public bool IsDone {
            get { return !_running; }
        }

        public void Stop() {
            _running = false;
            if (_scheduledCoroutine != null) {
                _scheduledCoroutine.Stop();
            }
        }

        public void Start(IScheduler scheduler) {
            _running = true;
            _scheduledCoroutine = scheduler.StartCoroutine(_routine);
        }

        public void Pause() {
            _paused = true;
        }
        
        public void Unpause() {
            _paused = false;
        }
        
        public object UnityYieldable() {
            return _scheduledCoroutine.UnityYieldable();
        }

        public object UnityYieldable(MonoBehaviour runner) {
            return _scheduledCoroutine.UnityYieldable(runner);
        }

        public object IXBEROYieldable() {
            return _scheduledCoroutine.IXBEROYieldable();
        }

        [System.Diagnostics.DebuggerHidden]
        IEnumerator<IYieldStatement> InternalRoutine(IEnumerator<IYieldStatement> coroutine) {
            while (_running) {
                if (_paused) {
                    yield return null;
                    continue;
                }
                if (coroutine.MoveNext() == false) {
                    _running = false;
                    break;
                }
                var error = coroutine.Current as CoError<TError>;
                var weirdReturnValue = coroutine.Current as CoReturn;

                if (error != null) {
                    _error = error.Value;
                    _running = false;
                    break;
                }
                else if (weirdReturnValue != null) {
                    throw new Exception(string.Format("Type missmatch! {0} returned a wrong value {1} to {2}!", coroutine, weirdReturnValue, this));
                }
                yield return coroutine.Current;
            }
        }
    }
}
