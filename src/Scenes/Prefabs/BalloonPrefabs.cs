using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Prefabs
{
    /// <summary>
    /// The speech balloons: one kind of each Balloon class, and per kind the prefab of its
    /// tappable view (a button whose click runs BalloonView.OnClicked), named as the class. The
    /// balloons themselves belong to an island (CIGBalloonManager, see AddTo), which shows their
    /// views over its buildings.
    /// </summary>
    public static class BalloonPrefabs
    {
        public static readonly Type[] Kinds =
        {
            typeof(AdvisorBalloon), typeof(CashBalloon), typeof(CommunityBalloon), typeof(ResidentialBalloon),
            typeof(UnemployedBalloon), typeof(UpgradeBalloon), typeof(XPBalloon)
        };

        public static List<BalloonView> Build()
        {
            List<BalloonView> views = new List<BalloonView>();
            foreach (Type kind in Kinds)
            {
                views.Add(Create(kind.Name));
            }
            return views;
        }

        /// <summary>
        /// The island's balloons, one of each kind, on a "Balloons" child of the island root, with
        /// the manager that shows them.
        /// </summary>
        public static CIGBalloonManager AddTo(GameObject islandRoot, LanvoRix.IsometricIsland island)
        {
            GameObject go = new GameObject("Balloons");
            go.transform.SetParent(islandRoot.transform, false);
            Balloon[] balloons = new Balloon[Kinds.Length];
            BalloonView[] views = new BalloonView[Kinds.Length];
            for (int i = 0; i < Kinds.Length; i++)
            {
                balloons[i] = (Balloon)go.AddComponent(Kinds[i]);
                balloons[i].island = island;
                views[i] = IslandBuilder.FindPrefab(Kinds[i].Name).GetComponent<BalloonView>();
            }

            CIGBalloonManager manager = go.AddComponent<CIGBalloonManager>();
            SceneBuilder.SetField(manager, "_island", island);
            SceneBuilder.SetField(manager, "_balloons", balloons);
            SceneBuilder.SetField(manager, "_viewPrefabs", views);
            return manager;
        }

        private static BalloonView Create(string name)
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject(name, typeof(RectTransform));
                BalloonView view = go.AddComponent<BalloonView>();
                go.AddComponent<Image>().sprite = SceneBuilder.Sprite(name);
                go.AddComponent<Button>().onClick.AddPersistentListener(view.OnClicked);
                return go;
            });
            return prefab.GetComponent<BalloonView>();
        }
    }
}
