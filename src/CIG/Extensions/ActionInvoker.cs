using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace CIG.Extensions
{
    /// <summary>
    /// Invoke, InvokeRepeating and CancelInvoke for an Action instead of a method name. Each call
    /// runs as a coroutine on the MonoBehaviour, so it stops with it and does not start while its
    /// GameObject is inactive. With realtime the delays ignore Time.timeScale.
    /// </summary>
    public static class ActionInvoker
    {
        private class Invocation
        {
            public Action Action;
            public Coroutine Coroutine;
        }

        private static readonly ConditionalWeakTable<MonoBehaviour, List<Invocation>> _invocations = new ConditionalWeakTable<MonoBehaviour, List<Invocation>>();

        public static void Invoke(this MonoBehaviour behaviour, Action action, float delay, bool realtime = false)
        {
            Start(behaviour, action, delay, -1f, realtime);
        }

        public static void InvokeRepeating(this MonoBehaviour behaviour, Action action, float delay, float rate, bool realtime = false)
        {
            Start(behaviour, action, delay, rate, realtime);
        }

        /// <summary>
        /// Stops every pending call of action on behaviour.
        /// </summary>
        public static void CancelInvoke(this MonoBehaviour behaviour, Action action)
        {
            List<Invocation> invocations;
            if (!_invocations.TryGetValue(behaviour, out invocations))
            {
                return;
            }
            foreach (Invocation invocation in invocations.FindAll(i => i.Action == action))
            {
                behaviour.StopCoroutine(invocation.Coroutine);
                invocations.Remove(invocation);
            }
        }

        private static void Start(MonoBehaviour behaviour, Action action, float delay, float rate, bool realtime)
        {
            Invocation invocation = new Invocation { Action = action };
            List<Invocation> invocations = _invocations.GetOrCreateValue(behaviour);
            invocations.Add(invocation);
            invocation.Coroutine = behaviour.StartCoroutine(Run(behaviour, invocation, delay, rate, realtime));
            if (!behaviour.gameObject.activeInHierarchy)
            {
                // The coroutine did not start, so nothing is pending.
                invocations.Remove(invocation);
            }
        }

        private static IEnumerator Run(MonoBehaviour behaviour, Invocation invocation, float delay, float rate, bool realtime)
        {
            // Like Unity's Invoke, even a zero delay calls back on a later frame, never inside
            // the Invoke call.
            yield return Wait(delay, realtime);
            while (true)
            {
                try
                {
                    invocation.Action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                if (rate < 0f)
                {
                    break;
                }
                yield return Wait(rate, realtime);
            }

            List<Invocation> invocations;
            if (_invocations.TryGetValue(behaviour, out invocations))
            {
                invocations.Remove(invocation);
            }
        }

        private static object Wait(float seconds, bool realtime)
        {
            if (seconds <= 0f)
            {
                return null;
            }
            if (realtime)
            {
                return new WaitForSecondsRealtime(seconds);
            }
            return new WaitForSeconds(seconds);
        }
    }
}
