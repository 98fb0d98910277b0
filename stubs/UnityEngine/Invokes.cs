// Stand-in for the Unity engine: MonoBehaviour.Invoke and InvokeRepeating by method name, on scaled time.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Invokes
    {
        private class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Rate;
            public bool Cancelled;
        }

        private static readonly List<Entry> _entries = new List<Entry>();

        public static void Add(MonoBehaviour owner, string method, float time, float rate)
        {
            _entries.Add(new Entry { Owner = owner, Method = method, Due = Time.time + time, Rate = rate });
        }

        public static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in _entries)
            {
                if (e.Owner == (object)owner && (method == null || e.Method == method)) e.Cancelled = true;
            }
        }

        public static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (Entry e in _entries)
            {
                if (!e.Cancelled && e.Owner == (object)owner && (method == null || e.Method == method)) return true;
            }
            return false;
        }

        public static void Clear()
        {
            _entries.Clear();
        }

        public static void Run()
        {
            foreach (Entry e in _entries.ToArray())
            {
                if (e.Cancelled) continue;
                if (e.Owner == null)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (Time.time < e.Due || !e.Owner.gameObject.activeInHierarchy) continue;
                if (e.Rate > 0f) e.Due += e.Rate;
                else e.Cancelled = true;
                Messages.Call(e.Owner, e.Method, null);
            }
            _entries.RemoveAll(e => e.Cancelled);
        }
    }
}
