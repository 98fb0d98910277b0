using IXBERO.Promo;
using LanvoRix;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The Game scene's persistent manager prefabs, which CIGPersistentManagers instantiates once
    /// per run of the game and which then live across scene loads: the timers, the store, the web
    /// service, the QuanoTro services and the promo popup scheduler.
    /// </summary>
    public static class ManagersPersistent
    {
        public static GameObject[] Prefabs()
        {
            return new GameObject[]
            {
                // TimerManager and the scheduler keep themselves with DontDestroyOnLoad.
                Prefab<TimerManager>(false),
                Prefab<CIGStoreManager>(true),
                Prefab<CIGWebService>(true),
                QuanoTroServices(),
                Prefab<QuanoTroGamesPopupScheduler>(false)
            };
        }

        private static GameObject QuanoTroServices()
        {
            return EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject("CIGQuanoTroServices");
                CIGQuanoTroServices services = go.AddComponent<CIGQuanoTroServices>();
                services.quanoTroGameId = ManagersBuilder.QuanoTroGameId;
                KeepOnLoad(go);
                return go;
            });
        }

        private static GameObject Prefab<T>(bool keepOnLoad) where T : Component
        {
            return EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject(typeof(T).Name);
                go.AddComponent<T>();
                if (keepOnLoad)
                {
                    KeepOnLoad(go);
                }
                return go;
            });
        }

        private static void KeepOnLoad(GameObject go)
        {
            DontDestroyOnLoadScript keeper = go.AddComponent<DontDestroyOnLoadScript>();
            SceneBuilder.SetField(keeper, "_mode", CIGEnums.DontDestroyObjectOnLoadMode.Self);
        }
    }
}
