// Stand-in for the Unity engine: scenes are registered by name with a builder; loading one destroys
// every object not kept with DontDestroyOnLoad, then runs the builder.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get; internal set; }

        public bool IsValid()
        {
            return name != null;
        }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> _pending = new List<KeyValuePair<string, AsyncOperation>>();
        private static Scene _active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Registers a scene's builder under its name (the build settings' scene list).</summary>
        public static void RegisterScene(string name, Action build)
        {
            _scenes.RemoveAll(s => s.Key == name);
            _scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static int sceneCountInBuildSettings
        {
            get { return _scenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return _active;
        }

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            // An index outside the registered list throws here, while Unity logs an error.
            LoadScene(_scenes[sceneBuildIndex].Key);
        }

        /// <summary>Queues the load; it happens at the start of the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (_scenes.FindIndex(s => s.Key == sceneName) < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            _pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        internal static void ResetPending()
        {
            _pending.Clear();
            _active = default(Scene);
        }

        internal static void ProcessPending()
        {
            while (_pending.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> next = _pending[0];
                if (!next.Value.allowSceneActivation)
                {
                    next.Value.progress = 0.9f;
                    return;
                }
                _pending.RemoveAt(0);
                Load(next.Key);
                next.Value.progress = 1f;
                next.Value.isDone = true;
            }
        }

        private static void Load(string sceneName)
        {
            int index = _scenes.FindIndex(s => s.Key == sceneName);
            EngineLoop.UnloadScene();
            _active = new Scene { name = sceneName, buildIndex = index, isLoaded = true };
            Time.LevelLoaded();
            EngineLoop.Batch(_scenes[index].Value);
            // Only single loads exist here, so sceneLoaded always reports LoadSceneMode.Single.
            if (sceneLoaded != null) sceneLoaded(_active, LoadSceneMode.Single);
        }
    }
}
