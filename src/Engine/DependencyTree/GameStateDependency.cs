/*
 * Binds AbstractStateDependency to the GameState singleton by supplying it through GetState; the
 * base class works on whatever that override returns.
 */
using System.Collections.Generic;
using IXBERO.Core;
using LanvoRix;

namespace Engine.DependencyTree
{
    public class GameStateDependency : AbstractStateDependency<GameState>
    {
        public GameStateDependency(string identifier, Dictionary<string, object> persistentState, Dictionary<string, string> properties, DependencyTree.Communicator communicator)
            : base(identifier, persistentState, properties, communicator)
        {
        }

        /// <summary>
        /// Returns the live GameState instance, or null when the singleton is not available, so the
        /// base class must handle a missing state.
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
