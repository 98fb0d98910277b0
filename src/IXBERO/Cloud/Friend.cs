/*
 * Holds a friend's account id, name and per-game info, and converts it to and from the nested
 * dictionaries that storage keeps. ToStorage writes the account, the name and a games map whose
 * entries each hold a game name and a copy of its data. FromStorage reads the same keys back and
 * replaces all current state. The private parameterless constructor starts with an empty games
 * map.
 */
using System.Collections.Generic;
using IXBERO.Cloud.Extensions;
using IXBERO.Storage;

namespace IXBERO.Cloud
{
    /// <summary>
    /// A friend or a friend request, with the game info the other player shares. Kept in the
    /// friends controller's storage, so it is storable.
    /// </summary>
    public class Friend : IFriend, IStorable
    {
        private const string AccountUuidKey = "accountUuid";
        /// <summary>
        /// The stored key is "playerName", matching the constructor parameter rather than the
        /// property name.
        /// </summary>
        private const string FriendNameKey = "playerName";
        private const string GamesKey = "games";
        private const string GameNameKey = "gameName";
        private const string GameDataKey = "gameData";

        public Friend(string accountUuid, string playerName, IDictionary<string, GameInfo> games)
        {
            AccountUuid = accountUuid;
            FriendName = playerName;
            Games = games;
        }

        private Friend()
        {
            Games = new Dictionary<string, GameInfo>();
        }

        public string AccountUuid { get; private set; }
        public string FriendName { get; private set; }
        public IDictionary<string, GameInfo> Games { get; private set; }

        public void FromStorage(IDictionary<string, object> dict)
        {
            // Empty strings are passed as the defaults for missing fields.
            AccountUuid = dict.GetString(AccountUuidKey, string.Empty);
            FriendName = dict.GetString(FriendNameKey, string.Empty);
            // Games is replaced, not merged, so games from before the load are dropped.
            Games = new Dictionary<string, GameInfo>();
            // A games value that is not a dictionary leaves the map empty; a single game whose
            // value is not a dictionary is skipped.
            var games = dict.Get(GamesKey, null) as IDictionary<string, object>;
            if (games != null)
            {
                foreach (KeyValuePair<string, object> pair in games)
                {
                    var game = pair.Value as IDictionary<string, object>;
                    if (game != null)
                    {
                        // Game data that is not a dictionary reaches GameInfo as null.
                        Games[pair.Key] = new GameInfo(game.GetString(GameNameKey, string.Empty), game.Get(GameDataKey, null) as IDictionary<string, object>);
                    }
                }
            }
        }

        public IDictionary<string, object> ToStorage()
        {
            var games = new Dictionary<string, object>();
            foreach (KeyValuePair<string, GameInfo> pair in Games)
            {
                // Each game's data is copied one level deep into a new dictionary, and null data
                // is stored as an empty one. After a round trip, GameInfo therefore receives an
                // empty dictionary where it had null.
                games[pair.Key] = new Dictionary<string, object>
                {
                    { GameNameKey, pair.Value.GameName },
                    { GameDataKey, pair.Value.GameData != null ? new Dictionary<string, object>(pair.Value.GameData) : new Dictionary<string, object>() }
                };
            }
            return new Dictionary<string, object>
            {
                { AccountUuidKey, AccountUuid },
                { FriendNameKey, FriendName },
                { GamesKey, games }
            };
        }
    }
}
