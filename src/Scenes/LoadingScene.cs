/*
 * Builds the Loading scene in code: a First object with CIGFirst and the persistent managers, a
 * GameConstants object, a camera and the loading screen whose buttons call CIGLoadingScreen
 * handlers. The single persistent manager prefab comes from ServiceLocatorRegisterer.
 */
using CIG;
using CIG.Translation;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The "Loading" scene, as the Unity scene holds it: CIGFirst first (with the service registerer
    /// as its persistent manager), the loading screen with its UI and the game constants.
    /// </summary>
    public static class LoadingScene
    {
        public const string Name = "Loading";

        public static void Build()
        {
            GameObject first = new GameObject("First");
            first.AddComponent<CIGFirst>();
            CIGPersistentManagers managers = first.AddComponent<CIGPersistentManagers>();
            // The service registerer lives across scene loads: the rating manager it makes runs its
            // prompt on it during the game.
            managers._persistentManagerPrefabs = new GameObject[] { ServiceLocatorRegisterer() };
            // The manager is given this class's Name, so renaming the constant changes the scene
            // name it records too.
            SceneBuilder.SetField(managers, "_currentSceneName", Name);

            GameObject constants = new GameObject("GameConstants");
            constants.AddComponent<CIGGameConstants>();

            GameObject camera = new GameObject("Camera");
            camera.AddComponent<Camera>();
            new GameObject("welcome_QuamezaLogo").transform.SetParent(camera.transform);

            GameObject screenObject = new GameObject("LoadingScreen", typeof(RectTransform));
            CIGLoadingScreen screen = screenObject.AddComponent<CIGLoadingScreen>();
            // The screen's Serializing component stores under the LoadingScreen key with the
            // Player lifecycle and is attached through the screen's public field.
            LanvoRix.Serializing serializing = screenObject.AddComponent<LanvoRix.Serializing>();
            serializing.StorageKey = "LoadingScreen";
            serializing.StorageLifecycle = IXBERO.Storage.StorageLifecycle.Player;
            screen.serializing = serializing;

            SceneBuilder.SetField(screen, "_friendCodeLabel", SceneBuilder.Label(screenObject, "FriendCode"));
            GameObject versionBox = SceneBuilder.Child(screenObject, "VersionBox");
            SceneBuilder.SetField(screen, "_versionLabel", SceneBuilder.Label(versionBox, "Version"));
            // Of the buttons only Play is kept by the screen; the link buttons are bound to their
            // handlers and nothing else.
            SceneBuilder.SetField(screen, "_playButton", SceneBuilder.Button(screenObject, "PlayButton", screen.OnPlayClick));
            SceneBuilder.Button(screenObject, "FacebookLink", screen.OnFacebookClick);
            SceneBuilder.Button(screenObject, "SiteLink", screen.OnSSClick);
            SceneBuilder.Button(screenObject, "TermsLink", screen.OnTermsOfServiceClicked);
            SceneBuilder.Button(screenObject, "PrivacyLink", screen.OnPrivacyPolicyClicked);
            SceneBuilder.Button(screenObject, "TwitterButton", screen.OnTwitterClick);
        }

        private static GameObject ServiceLocatorRegisterer()
        {
            // BuildPrefab runs the callback, and its result is what the persistent managers list
            // holds.
            return EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject("ServiceLocatorRegisterer");
                go.AddComponent<CIGLoadingScreenServiceLocatorRegisterer>();
                DontDestroyOnLoadScript keeper = go.AddComponent<DontDestroyOnLoadScript>();
                SceneBuilder.SetField(keeper, "_mode", CIGEnums.DontDestroyObjectOnLoadMode.Self);
                return go;
            });
        }
    }
}
