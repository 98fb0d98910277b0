/*
 * Binds the daily dependency to the GameState singleton, so the base class measures how far a
 * GameState value has changed since the start of the day.
 */
using System.Collections.Generic;
using IXBERO.Core;
using LanvoRix;

namespace Engine.DependencyTree
{
    public class DailyGameStateDependency : DailyAbstractStateDependency<GameState>
    {
        public DailyGameStateDependency(string identifier, Dictionary<string, object> persistentState, Dictionary<string, string> properties, DependencyTree.Communicator communicator)
            : base(identifier, persistentState, properties, communicator)
        {
        }

        /// <summary>
        /// Returns null when no GameState instance exists; the base then marks the node unachieved
        /// and does not subscribe.
        /// </summary>
        protected override GameState GetState()
        {
            if (SingletonMonobehaviour<GameState>.IsAvailable)
            {
                return SingletonMonobehaviour<GameState>.Instance;
            }
            return null;
        }
    }
}
