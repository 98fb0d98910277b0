using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

namespace IXBERO.Scheduling
{
    /// <summary>
    /// Runs routines on the game clock, one step per tick (Update). A routine may yield:
    /// - null: it goes on at the next tick;
    /// - a double: it goes on once Timing.time has reached that absolute game time;
    /// - an IEnumerator: that runs as a nested routine, and the routine goes on when it ends;
    /// - a Func&lt;bool&gt;: it goes on once that returns true, polled each tick.
    /// A routine takes its first step inside StartRoutine, and a nested routine inside the step
    /// that yields it, so a wait is known as soon as the call returns (see TimeLeft).
    /// </summary>
    public class Scheduler : SingletonMonobehaviour<Scheduler>
    {
        private class Routine
        {
            /// <summary>
            /// The started routine first, then each nested routine it waits on.
            /// </summary>
            public readonly List<IEnumerator> Stack = new List<IEnumerator>();

            public readonly GameObject Owner;
            public readonly bool HasOwner;

            /// <summary>
            /// What the innermost routine waits on: null (the next tick), a double or a Func&lt;bool&gt;.
            /// </summary>
            public object Wait;
            public int LastStepFrame;
            public bool Removed;

            public Routine(IEnumerator routine, GameObject owner)
            {
                Stack.Add(routine);
                Owner = owner;
                HasOwner = !ReferenceEquals(owner, null);
            }
        }

        private readonly List<Routine> _routines = new List<Routine>();

        /// <summary>
        /// The game time left until the wait that the routine (or the routine it is nested in)
        /// last yielded; 0 when it is not waiting on a time.
        /// </summary>
        public static double TimeLeft(IEnumerator routine)
        {
            object current = routine.Current;
            IEnumerator nested = current as IEnumerator;
            if (nested != null)
            {
                return TimeLeft(nested);
            }
            if (current is double)
            {
                return Math.Max(0d, (double)current - Timing.time);
            }
            return 0d;
        }

        public void StartRoutine(IEnumerator routine)
        {
            StartRoutine(routine, null);
        }

        /// <summary>
        /// The routine is dropped once the owner is destroyed.
        /// </summary>
        public void StartRoutine(IEnumerator routine, GameObject owner)
        {
            if (FindRoutine(routine) != null)
            {
                throw new SchedulerException(string.Format("You are calling StartRoutine on a routine '{0}' that was already started.", routine));
            }

            Routine started = new Routine(routine, owner);
            _routines.Add(started);
            Step(started);
        }

        /// <summary>
        /// Stopping a started routine drops it with its nested routines. Stopping a nested routine
        /// ends only that one (and what it waits on): the routine that yielded it goes on at the
        /// next tick.
        /// </summary>
        public void StopRoutine(IEnumerator routine)
        {
            Routine running = FindRoutine(routine);
            if (running == null)
            {
                return;
            }

            int index = running.Stack.IndexOf(routine);
            if (index == 0)
            {
                Remove(running);
            }
            else
            {
                running.Stack.RemoveRange(index, running.Stack.Count - index);
                running.Wait = null;
            }
        }

        public void ExecuteNextFrame(Action action)
        {
            StartRoutine(NextFrame(action));
        }

        /// <summary>
        /// Skipped when the target is destroyed before the next frame.
        /// </summary>
        public void ExecuteNextFrame(GameObject target, Action action)
        {
            StartRoutine(NextFrame(action), target);
        }

        private IEnumerator NextFrame(Action action)
        {
            yield return null;
            action();
        }

        private void Update()
        {
            foreach (Routine routine in _routines.ToArray())
            {
                if (routine.Removed || routine.LastStepFrame == Time.frameCount)
                {
                    continue;
                }
                if (routine.HasOwner && routine.Owner == null)
                {
                    Remove(routine);
                    continue;
                }

                try
                {
                    if (IsDone(routine.Wait))
                    {
                        Step(routine);
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    Remove(routine);
                }
            }
        }

        private static bool IsDone(object wait)
        {
            if (wait is double)
            {
                return Timing.time >= (double)wait;
            }
            Func<bool> predicate = wait as Func<bool>;
            if (predicate != null)
            {
                return predicate();
            }
            return true;
        }

        /// <summary>
        /// Advances the innermost routine until it yields something to wait on. An exception ends
        /// the whole routine.
        /// </summary>
        private void Step(Routine routine)
        {
            routine.LastStepFrame = Time.frameCount;
            routine.Wait = null;

            while (routine.Stack.Count > 0)
            {
                IEnumerator current = routine.Stack[routine.Stack.Count - 1];
                bool moved;
                try
                {
                    moved = current.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    Remove(routine);
                    return;
                }

                // The step may have stopped this routine, or the nested one it ran.
                if (routine.Removed || !routine.Stack.Contains(current))
                {
                    return;
                }

                if (!moved)
                {
                    routine.Stack.RemoveAt(routine.Stack.Count - 1);
                    continue;
                }

                object yielded = current.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    routine.Stack.Add(nested);
                    continue;
                }

                if (yielded is double || yielded is Func<bool>)
                {
                    routine.Wait = yielded;
                }
                else if (yielded != null)
                {
                    Debug.LogWarning(string.Format("The routine '{0}' yielded '{1}', which {2} does not support; it goes on at the next tick.", current, yielded, this));
                }
                return;
            }

            Remove(routine);
        }

        private Routine FindRoutine(IEnumerator routine)
        {
            foreach (Routine running in _routines)
            {
                if (running.Stack.Contains(routine))
                {
                    return running;
                }
            }
            return null;
        }

        private void Remove(Routine routine)
        {
            routine.Removed = true;
            routine.Stack.Clear();
            _routines.Remove(routine);
        }
    }
}
