using CIG;
using IXBERO.Scheduling;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The "Game" scene: the managers, the island, the HUD and the popups.
    /// </summary>
    public static class GameScene
    {
        public const string Name = "Game";

        public static void Build()
        {
            GameObject managers = new GameObject("Managers");
            managers.AddComponent<Timing>();
            managers.AddComponent<Scheduler>();
            managers.AddComponent<CIGGameServiceLocatorRegisterer>();
        }
    }
}
