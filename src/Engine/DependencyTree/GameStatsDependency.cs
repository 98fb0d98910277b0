/*
 * Binds AbstractStateDependency to the GameStats singleton by supplying it through GetState; the
 * base class works on whatever that override returns.
 */
using System.Collections.Generic;
using IXBERO.Core;
using LanvoRix;

namespace Engine.DependencyTree
{
    public class GameStatsDependency : AbstractStateDependency<GameStats>
    {
        public GameStatsDependency(string identifier, Dictionary<string, object> persistentState, Dictionary<string, string> properties, DependencyTree.Communicator communicator)
            : base(identifier, persistentState, properties, communicator)
        {
        }

        /// <summary>
        /// Returns the live GameStats instance, or null when the singleton is not available, so the
        /// base class must handle a missing state.
        /// </summary>
        protected override GameStats GetState()
        {
            if (SingletonMonobehaviour<GameStats>.IsAvailable)
            {
                return SingletonMonobehaviour<GameStats>.Instance;
            }
            return null;
        }
    }
}
