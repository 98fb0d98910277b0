using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The Game scene's main objects, handed from one part of the scene builder to the next.
    /// </summary>
    public class GameSceneContext
    {
        /// <summary>The root of the manager singletons (game state, stats, builders, store ...).</summary>
        public GameObject Managers;

        /// <summary>The island world: the island prefabs' holder and its camera.</summary>
        public GameObject World;

        /// <summary>The UI root (a screen-space canvas): the HUD view, the popup views and the overlay.</summary>
        public GameObject Canvas;

        /// <summary>The state machine; every State (HUDState and the popup states) is a child of it.</summary>
        public FiniteStateMachine Machine;
    }
}
