using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Prefabs
{
    /// <summary>
    /// One speech balloon prefab per kind: the Balloon with its tappable BalloonView (a button on
    /// the HUD whose click runs BalloonView.OnClicked). Whoever shows one sets Balloon.island.
    /// </summary>
    public static class BalloonPrefabs
    {
        public static List<BalloonView> Build()
        {
            return new List<BalloonView>
            {
                Create<AdvisorBalloon>(),
                Create<CashBalloon>(),
                Create<CommunityBalloon>(),
                Create<ResidentialBalloon>(),
                Create<UnemployedBalloon>(),
                Create<UpgradeBalloon>(),
                Create<XPBalloon>()
            };
        }

        private static BalloonView Create<T>() where T : Balloon
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
                T balloon = go.AddComponent<T>();
                BalloonView view = go.AddComponent<BalloonView>();
                SceneBuilder.SetField(view, "_balloon", balloon);
                go.AddComponent<Image>().sprite = SceneBuilder.Sprite(typeof(T).Name);
                go.AddComponent<Button>().onClick.AddPersistentListener(view.OnClicked);
                return go;
            });
            return prefab.GetComponent<BalloonView>();
        }
    }
}
