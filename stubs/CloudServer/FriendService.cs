// Stand-in for the game's servers: the friends server. Every call is
// /friends/{playerUuid}[/...]?access_token={that player's friends token}; friends are named by
// player name in bodies and answered as {accountUuid, playerName, data}.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class FriendService
    {
        private readonly AccountService _accounts;
        private readonly Dictionary<string, FriendData> _data = new Dictionary<string, FriendData>();

        public FriendService(AccountService accounts)
        {
            _accounts = accounts;
        }

        public JsonNode Handle(Exchange exchange, string playerUuid, string action, string subAction)
        {
            AccessGrant grant = _accounts.RequireToken(exchange, "friends");
            if (grant.AccountUuid != playerUuid)
            {
                throw new ApiException(401, ErrorCodes.NotAuthorized, "The token is not this player's.");
            }
            FriendData mine = Data(playerUuid);

            switch (exchange.Method + " " + action + (subAction != null ? "/" + subAction : string.Empty))
            {
                case "GET ":
                    return new JsonObject { ["friends"] = Players(mine.Friends) };
                case "POST ":
                    // UpdateInfo: {data, playername}.
                    mine.Info = exchange.JsonBody()["data"]?.DeepClone() as JsonObject ?? new JsonObject();
                    return new JsonObject();
                case "GET requests":
                    return new JsonObject { ["requests"] = Players(mine.Requests) };
                case "GET requests/delete":
                    mine.Requests.Clear();
                    return new JsonObject();
                case "GET blocked":
                    return new JsonObject { ["blocked"] = Names(mine.Blocked) };
                case "GET invited":
                    return new JsonObject { ["invited"] = Names(Invited(playerUuid)) };
                case "POST invite":
                    Invite(playerUuid, Other(exchange));
                    return new JsonObject();
                case "POST accept":
                    Accept(playerUuid, Other(exchange));
                    return new JsonObject();
                case "POST block":
                    Block(playerUuid, Other(exchange));
                    return new JsonObject();
                case "POST unblock":
                    mine.Blocked.Remove(Other(exchange).Uuid);
                    return new JsonObject();
                case "POST clear":
                    ClearRequests(playerUuid, Other(exchange).Uuid);
                    return new JsonObject();
                default:
                    throw new ApiException(404, ErrorCodes.NotFound, "No such friends call: " + exchange.Method + " " + exchange.Path);
            }
        }

        /// <summary>
        /// A request to the other player, who gets it unless they blocked the sender (the sender
        /// is not told). A request to someone who already asked makes the two friends.
        /// </summary>
        private void Invite(string playerUuid, Account other)
        {
            if (other.Uuid == playerUuid)
            {
                throw new ApiException(400, ErrorCodes.CannotBefriendSelf, "No friend request to oneself.");
            }
            FriendData mine = Data(playerUuid);
            FriendData theirs = Data(other.Uuid);
            if (mine.Friends.Contains(other.Uuid))
            {
                throw new ApiException(409, ErrorCodes.AlreadyFriends, "Already friends.");
            }
            if (mine.Requests.Contains(other.Uuid))
            {
                Accept(playerUuid, other);
                return;
            }
            if (!theirs.Blocked.Contains(playerUuid) && !theirs.Requests.Contains(playerUuid))
            {
                theirs.Requests.Add(playerUuid);
            }
        }

        private void Accept(string playerUuid, Account other)
        {
            FriendData mine = Data(playerUuid);
            if (!mine.Requests.Contains(other.Uuid))
            {
                throw new ApiException(404, ErrorCodes.NoSuchRequest, "No friend request from " + other.Name + ".");
            }
            ClearRequests(playerUuid, other.Uuid);
            mine.Friends.Add(other.Uuid);
            Data(other.Uuid).Friends.Add(playerUuid);
        }

        private void Block(string playerUuid, Account other)
        {
            FriendData mine = Data(playerUuid);
            if (!mine.Blocked.Contains(other.Uuid))
            {
                mine.Blocked.Add(other.Uuid);
            }
            ClearRequests(playerUuid, other.Uuid);
            mine.Friends.Remove(other.Uuid);
            Data(other.Uuid).Friends.Remove(playerUuid);
        }

        /// <summary>
        /// Drops the requests between the two players, whichever asked.
        /// </summary>
        private void ClearRequests(string playerUuid, string otherUuid)
        {
            Data(playerUuid).Requests.Remove(otherUuid);
            Data(otherUuid).Requests.Remove(playerUuid);
        }

        /// <summary>
        /// The players this one has asked, who have not answered yet.
        /// </summary>
        private List<string> Invited(string playerUuid)
        {
            var invited = new List<string>();
            foreach (KeyValuePair<string, FriendData> pair in _data)
            {
                if (pair.Value.Requests.Contains(playerUuid))
                {
                    invited.Add(pair.Key);
                }
            }
            return invited;
        }

        private Account Other(Exchange exchange)
        {
            string name = (string)exchange.JsonBody()["friendName"];
            Account other = _accounts.FindAccountByName(name);
            if (other == null)
            {
                throw new ApiException(404, ErrorCodes.PlayernameNotFound, "No player named '" + name + "'.");
            }
            return other;
        }

        private FriendData Data(string accountUuid)
        {
            FriendData data;
            if (!_data.TryGetValue(accountUuid, out data))
            {
                _data[accountUuid] = data = new FriendData();
            }
            return data;
        }

        private JsonArray Players(List<string> accountUuids)
        {
            var players = new JsonArray();
            foreach (string uuid in accountUuids)
            {
                Account account = _accounts.FindAccount(uuid);
                if (account != null)
                {
                    players.Add(new JsonObject
                    {
                        ["accountUuid"] = account.Uuid,
                        ["playerName"] = account.Name,
                        ["data"] = Data(uuid).Info.DeepClone()
                    });
                }
            }
            return players;
        }

        private JsonArray Names(List<string> accountUuids)
        {
            var names = new JsonArray();
            foreach (string uuid in accountUuids)
            {
                Account account = _accounts.FindAccount(uuid);
                if (account != null)
                {
                    names.Add(account.Name);
                }
            }
            return names;
        }
    }
}
