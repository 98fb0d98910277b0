// Stand-in for the Unity engine: the player loop. It keeps the live objects, runs their lifecycle
// messages, and runs one frame at a time for the Player and the tests.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static List<GameObject> _deferred;
        private static int _assetDepth;

        /// <summary>Runs once after every frame; the Player uses it to notice what changed.</summary>
        public static event Action FrameEnded;

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return _objects.ToArray();
        }

        internal static void Register(GameObject go)
        {
            if (_assetDepth > 0)
            {
                go._isAsset = true;
                return;
            }
            _objects.Add(go);
            if (_deferred != null) _deferred.Add(go);
        }

        /// <summary>
        /// Builds a prefab: the objects made inside are assets, never alive and never awakened,
        /// kept for Object.Instantiate as Unity keeps a prefab asset.
        /// </summary>
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            _assetDepth++;
            try
            {
                return build();
            }
            finally
            {
                _assetDepth--;
            }
        }

        /// <summary>
        /// Creates objects as a scene load does: Awake and OnEnable run only after the whole
        /// batch exists and its fields are set.
        /// </summary>
        public static void Batch(Action build)
        {
            List<GameObject> outer = _deferred;
            List<GameObject> batch = new List<GameObject>();
            _deferred = batch;
            try
            {
                build();
            }
            finally
            {
                _deferred = outer;
            }
            foreach (GameObject go in batch)
            {
                if (outer != null) outer.Add(go);
                else if (!go._destroyed && go.activeInHierarchy) AwakenObject(go);
            }
        }

        internal static bool IsDeferred(GameObject go)
        {
            return _deferred != null && _deferred.Contains(go);
        }

        private static void AwakenObject(GameObject go)
        {
            foreach (Component c in go.ComponentList.ToArray())
            {
                if (!c._destroyed) Awaken(c);
            }
        }

        internal static void Awaken(Component c)
        {
            if (c.gameObject._isAsset || IsDeferred(c.gameObject)) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                Messages.Send(mb, "Awake", null);
            }
            if (mb.enabled && !mb._destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnEnable", null);
        }

        internal static void Activated(GameObject go)
        {
            foreach (GameObject g in GameObject.Walk(go, false)) AwakenObject(g);
        }

        internal static void Deactivating(GameObject go)
        {
            foreach (GameObject g in GameObject.Walk(go, false))
            {
                foreach (Component c in g.ComponentList.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    if (mb._awoken && mb.enabled) Messages.Send(mb, "OnDisable", null);
                    Coroutines.StopAll(mb);
                }
            }
        }

        internal static void Enabled(Behaviour b)
        {
            Awaken(b);
        }

        internal static void Disabling(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && mb._awoken) Messages.Send(mb, "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivating(go);
                foreach (Transform child in go.transform.Children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.ComponentList.ToArray()) DestroyComponent(c, false);
                go.transform.DetachFromParent();
                go._destroyed = true;
                _objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp is Transform) throw new InvalidOperationException("Destroying the transform component is not permitted.");
            if (comp != null)
            {
                Behaviour b = comp as Behaviour;
                if (b != null && b.enabled && comp.gameObject.activeInHierarchy) Disabling(b);
                DestroyComponent(comp, true);
                return;
            }
            obj._destroyed = true;
        }

        private static void DestroyComponent(Component c, bool remove)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Coroutines.StopAll(mb);
                if (mb._awoken) Messages.Send(mb, "OnDestroy", null);
            }
            c._destroyed = true;
            if (remove) c.gameObject.ComponentList.Remove(c);
        }

        /// <summary>Destroys every live object that is not kept with DontDestroyOnLoad (a scene change).</summary>
        internal static void UnloadScene()
        {
            // Every scheduled Destroy runs here at once, even one whose delay has not passed and
            // even one on an object kept with DontDestroyOnLoad. Unity still waits out each delay
            // across a scene change.
            FlushDestroy(true);
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go._destroyed && go.transform.parent == null && !go._dontDestroyOnLoad) DestroyNow(go);
            }
        }

        private static void FlushDestroy(bool all)
        {
            foreach (KeyValuePair<Object, float> p in _pendingDestroy.ToArray())
            {
                if (!all && p.Value > Time.time) continue;
                _pendingDestroy.Remove(p);
                DestroyNow(p.Key);
            }
        }

        /// <summary>Runs one frame: scene loads, Start, Update, coroutines, Invoke, LateUpdate, end of frame, destroys.</summary>
        public static void Frame()
        {
            Time.BeginFrame();
            SceneManagement.SceneManager.ProcessPending();
            Input.BeginFrame();
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb._started && mb.isActiveAndEnabled && !mb._destroyed)
                {
                    mb._started = true;
                    Messages.Send(mb, "Start", null);
                }
            }
            Run("Update");
            Coroutines.Resume(false);
            Invokes.Run();
            Run("LateUpdate");
            Coroutines.Resume(true);
            // Destroys whose time has come run only after the end-of-frame coroutines have
            // resumed, so those coroutines still see objects destroyed earlier in the frame. Unity
            // finishes a Destroy after the current Update loop and before rendering, which comes
            // before end-of-frame coroutines.
            FlushDestroy(false);
            Input.EndFrame();
            if (FrameEnded != null) FrameEnded();
        }

        private static void Run(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb._started && mb.isActiveAndEnabled && !mb._destroyed) Messages.Send(mb, message, null);
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.ComponentList)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb._awoken) result.Add(mb);
                }
            }
            return result;
        }

        /// <summary>Runs frames until the given real (or skipped) time has passed, about 60 a second.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            do
            {
                Frame();
                if (Time.realtimeSinceStartup < end) Thread.Sleep(15);
            }
            while (Time.realtimeSinceStartup < end);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>Moves the engine's clock on without waiting (tests); the next frame sees the jump.</summary>
        public static void Skip(float seconds)
        {
            Time.Skip(seconds);
        }

        /// <summary>The application loses or regains focus: OnApplicationPause on every live script.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in LiveBehaviours()) Messages.Send(mb, "OnApplicationPause", paused);
        }

        /// <summary>The application quits: OnApplicationQuit on every live script, then everything is destroyed.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in LiveBehaviours()) Messages.Send(mb, "OnApplicationQuit", null);
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go._destroyed && go.transform.parent == null) DestroyNow(go);
            }
        }

        /// <summary>Forgets every object, coroutine and pending load (tests start each run from nothing).</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go._destroyed && go.transform.parent == null) DestroyNow(go);
            }
            _objects.Clear();
            _pendingDestroy.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Input.Clear();
            SceneManagement.SceneManager.ResetPending();
        }
    }
}
