/*
 * Binds the daily dependency to the GameStats singleton, so the base class measures how far a
 * GameStats value has changed since the start of the day.
 */
using System.Collections.Generic;
using IXBERO.Core;
using LanvoRix;

namespace Engine.DependencyTree
{
    public class DailyGameStatsDependency : DailyAbstractStateDependency<GameStats>
    {
        public DailyGameStatsDependency(string identifier, Dictionary<string, object> persistentState, Dictionary<string, string> properties, DependencyTree.Communicator communicator)
            : base(identifier, persistentState, properties, communicator)
        {
        }

        /// <summary>
        /// Returns null when no GameStats instance exists; the base then marks the node unachieved
        /// and does not subscribe.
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
