using IXBERO.Core;
using LanvoRix;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>The steps most Game-scene tests start with, taken as a player takes them.</summary>
    public static class GameSteps
    {
        /// <summary>Play on the loading screen, then choose the home island on the world map that opens and let the map fade out.</summary>
        public static void EnterGame(GameHost game)
        {
            game.Run("click PlayButton");
            game.Run("click GoneGreenlandsButton");
            game.Run("wait 1");
        }

        public static CIGGameState GameState
        {
            get { return SingletonMonobehaviour<LanvoRix.GameState>.InstanceAs<CIGGameState>(); }
        }

        public static Currencies Cash(decimal amount)
        {
            return new Currencies("Cash", amount);
        }

        public static Currencies Gold(decimal amount)
        {
            return new Currencies("Gold", amount);
        }
    }
}
