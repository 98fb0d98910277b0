// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        internal string MethodName;
        internal object Waiting;
        internal float WaitUntilTime;
        internal int NotBeforeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            Owner = owner;
            Root = root;
            MethodName = methodName;
            Stack.Push(root);
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Handled like a plain null yield in this stub, so the coroutine simply resumes on the next
    /// frame, unlike Unity, which resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_waitUntil < 0f) _waitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < _waitUntil) return true;
                _waitUntil = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return _predicate(); }
        }
    }

    /// <summary>Runs coroutines: the first step at once, the rest from the frame loop.</summary>
    internal static class Coroutines
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine, methodName);
            Step(c);
            if (!c.Done) _running.Add(c);
            return c;
        }

        public static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in _running)
            {
                if (c.Owner == (object)owner && match(c)) c.Done = true;
            }
        }

        public static void StopAll(MonoBehaviour owner)
        {
            Stop(owner, c => true);
        }

        public static void Clear()
        {
            _running.Clear();
        }

        /// <summary>Resumes every coroutine whose wait is over; endOfFrame picks the WaitForEndOfFrame ones.</summary>
        public static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in _running.ToArray())
            {
                if (c.Done) continue;
                if (c.Owner == null || !c.Owner.gameObject.activeInHierarchy)
                {
                    c.Done = true;
                    continue;
                }
                if ((c.Waiting is WaitForEndOfFrame) != endOfFrame) continue;
                if (Time.frameCount < c.NotBeforeFrame || IsWaiting(c)) continue;
                Step(c);
            }
            _running.RemoveAll(c => c.Done);
        }

        private static bool IsWaiting(Coroutine c)
        {
            object w = c.Waiting;
            if (w is WaitForSeconds) return Time.time < c.WaitUntilTime;
            if (w is CustomYieldInstruction) return ((CustomYieldInstruction)w).keepWaiting;
            if (w is Coroutine) return !((Coroutine)w).Done;
            if (w is AsyncOperation) return !((AsyncOperation)w).isDone;
            return false;
        }

        private static void Step(Coroutine c)
        {
            c.Waiting = null;
            while (!c.Done)
            {
                IEnumerator top = c.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Done = true;
                    return;
                }
                if (!more)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) c.Done = true;
                    continue;
                }
                object current = top.Current;
                if (current is CustomYieldInstruction)
                {
                    if (!((CustomYieldInstruction)current).keepWaiting) continue;
                    c.NotBeforeFrame = Time.frameCount + 1;
                    c.Waiting = current;
                    return;
                }
                if (current is IEnumerator)
                {
                    c.Stack.Push((IEnumerator)current);
                    continue;
                }
                if (current is Coroutine && ((Coroutine)current).Done) continue;
                c.NotBeforeFrame = current is WaitForEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                if (current is WaitForSeconds) c.WaitUntilTime = Time.time + ((WaitForSeconds)current).Seconds;
                c.Waiting = current;
                return;
            }
        }
    }
}
