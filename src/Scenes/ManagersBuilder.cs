using CIG;
using IXBERO.Scheduling;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The Game scene's managers: the game clock first, then the services the rest reads.
    /// </summary>
    public static class ManagersBuilder
    {
        public static void Build(GameSceneContext context)
        {
            context.Managers.AddComponent<Timing>();
            context.Managers.AddComponent<Scheduler>();
            context.Managers.AddComponent<CIGGameServiceLocatorRegisterer>();
        }
    }
}
