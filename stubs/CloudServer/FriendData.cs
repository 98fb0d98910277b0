// Stand-in for the game's servers: one player's friends, friend requests received, blocked
// players and the info the player shares with friends.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class FriendData
    {
        public readonly List<string> Friends = new List<string>();

        /// <summary>
        /// The players who asked to be friends, oldest first.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        public readonly List<string> Blocked = new List<string>();

        /// <summary>
        /// {gameKey: {gameName, gameData}}, as the player last sent it.
        /// </summary>
        public JsonObject Info = new JsonObject();
    }
}
