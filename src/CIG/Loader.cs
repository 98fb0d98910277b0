using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CIG
{
    /// <summary>
    /// Switches scenes for a SceneRequest: loads the request's scene, then runs its
    /// LoadDuringSceneSwitch until the request has completed.
    /// </summary>
    public static class Loader
    {
        private static SceneRequest _request;
        private static AsyncOperation _sceneLoad;

        public static bool IsLoading { get; private set; }

        /// <summary>
        /// The combined progress: the scene load weighs 1 - LoadingWeight, the request LoadingWeight.
        /// </summary>
        public static float Progress
        {
            get
            {
                if (_request == null)
                {
                    return 1f;
                }
                float sceneProgress = (_sceneLoad == null) ? 0f : _sceneLoad.progress;
                return (1f - _request.LoadingWeight) * sceneProgress + _request.LoadingWeight * _request.Progress;
            }
        }

        public static void LoadScene(SceneRequest request)
        {
            if (IsLoading)
            {
                Debug.LogWarning("[Loader] Already loading " + _request.SceneName + ", ignoring " + request.SceneName);
                return;
            }

            IsLoading = true;
            _request = request;
            _sceneLoad = null;

            GameObject runner = new GameObject("Loader");
            Object.DontDestroyOnLoad(runner);
            runner.AddComponent<LoaderRunner>().StartCoroutine(Load(runner, request));
        }

        private static IEnumerator Load(GameObject runner, SceneRequest request)
        {
            // With the loader scene active or as the target, it is not loaded again in between.
            string active = SceneManager.GetActiveScene().name;
            if (request.LoaderSceneName != active && request.LoaderSceneName != request.SceneName)
            {
                yield return SceneManager.LoadSceneAsync(request.LoaderSceneName);
            }

            _sceneLoad = SceneManager.LoadSceneAsync(request.SceneName);
            yield return _sceneLoad;

            yield return request.LoadDuringSceneSwitch();
            while (!request.HasCompleted)
            {
                yield return null;
            }

            IsLoading = false;
            _request = null;
            _sceneLoad = null;
            Object.Destroy(runner);
        }
    }
}
