/*
 * Builds the Game scene in code: it makes the root objects and the state machine, gathers them in
 * one GameSceneContext and passes that context through four builders in turn.
 */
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
            GameSceneContext context = new GameSceneContext();
            context.Managers = new GameObject("Managers");
            context.World = new GameObject("World");
            context.Canvas = new GameObject("Canvas", typeof(RectTransform));
            context.Canvas.AddComponent<Canvas>();
            GameObject machine = new GameObject("StateMachine");
            context.Machine = machine.AddComponent<FiniteStateMachine>();

            // Managers and island come before the HUD, whose builder looks in Managers and World
            // for a WorldMapController to connect.
            ManagersBuilder.Build(context);
            IslandBuilder.Build(context);
            HudBuilder.Build(context);
            PopupBuilder.Build(context);
        }
    }
}
