// Stand-in for the Unity engine: UnityEvent and UnityAction. Persistent listeners (the calls a scene
// or prefab stores) keep their target object and method name, so Instantiate points a copy's calls at
// the copy; runtime listeners (AddListener) are not copied.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;

        internal void Invoke(object dynamicArgument, bool hasDynamic)
        {
            if (target == null) return;
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            object[] args = hasArgument ? new[] { argument } : hasDynamic ? new[] { dynamicArgument } : new object[0];
            MethodInfo m = null;
            for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    // Chooses the method by name and argument count alone, searching from the most
                    // derived type upward; Unity also matches a persistent call by its parameter
                    // types.
                    if (candidate.Name == methodName && candidate.GetParameters().Length == args.Length) m = candidate;
                }
            }
            if (m == null) throw new MissingMethodException(target.GetType().Name, methodName);
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        /// <summary>Stores a call as a scene or prefab does (the editor's AddPersistentListener).</summary>
        protected void AddPersistent(Delegate call, object argument, bool hasArgument)
        {
            Object target = call.Target as Object;
            if (target == null) throw new ArgumentException("A persistent listener must target an engine object.");
            _persistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name, argument = argument, hasArgument = hasArgument });
        }

        public int GetPersistentEventCount()
        {
            return _persistentCalls.Count;
        }

        public Object GetPersistentTarget(int index)
        {
            return _persistentCalls[index].target;
        }

        public string GetPersistentMethodName(int index)
        {
            return _persistentCalls[index].methodName;
        }

        protected void InvokePersistent(object dynamicArgument, bool hasDynamic)
        {
            foreach (PersistentCall call in _persistentCalls.ToArray()) call.Invoke(dynamicArgument, hasDynamic);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }
        public void AddPersistentListener(UnityAction call) { AddPersistent(call, null, false); }
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) { AddPersistent(call, argument, true); }

        private List<UnityAction> Listeners
        {
            get { return _listeners ?? (_listeners = new List<UnityAction>()); }
        }

        public void Invoke()
        {
            InvokePersistent(null, false);
            foreach (UnityAction a in Listeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Listeners.Remove(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }
        public void AddPersistentListener(UnityAction<T0> call) { AddPersistent(call, null, false); }

        private List<UnityAction<T0>> Listeners
        {
            get { return _listeners ?? (_listeners = new List<UnityAction<T0>>()); }
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            foreach (UnityAction<T0> a in Listeners.ToArray()) a(arg0);
        }
    }
}
