// Stand-in for the game's servers: the messages server. Players send each other typed messages
// (gifts, and messages to oneself that keep cloud-saved storage); the inbox lists the unread ones.
// An update must name the message's current version, or it is refused with error 807.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class MessageService
    {
        private readonly AccountService _accounts;
        private readonly List<Message> _messages = new List<Message>();

        public MessageService(AccountService accounts)
        {
            _accounts = accounts;
        }

        /// <summary>
        /// GET /messages/inbox/{installUuid}/player/{playerUuid}[/tag/{messageType}] →
        /// {"playerMessages": [...]}, the player's unread messages (of that type), oldest first.
        /// </summary>
        public JsonNode Inbox(Exchange exchange, string installUuid, string playerUuid, string messageType)
        {
            RequireOwner(exchange, installUuid, playerUuid);
            var messages = new JsonArray();
            foreach (Message message in _messages)
            {
                if (message.ToAccountUuid == playerUuid && !message.Read && (messageType == null || message.MessageType == messageType))
                {
                    messages.Add(message.ToJson());
                }
            }
            return new JsonObject { ["playerMessages"] = messages };
        }

        /// <summary>
        /// POST /messages/read/{installUuid}/player/{playerUuid} {messageUuid}.
        /// </summary>
        public JsonNode MarkAsRead(Exchange exchange, string installUuid, string playerUuid)
        {
            RequireOwner(exchange, installUuid, playerUuid);
            Message message = Find((string)exchange.JsonBody()["messageUuid"]);
            if (message == null || message.ToAccountUuid != playerUuid)
            {
                throw new ApiException(404, ErrorCodes.NotFound, "No such message in this player's inbox.");
            }
            message.Read = true;
            return new JsonObject();
        }

        /// <summary>
        /// POST /messages/send {data, fromAccountUuid, fromInstallUuid, toAccountUuid,
        /// messageType}, sent by the token's player from its install → the message.
        /// </summary>
        public JsonNode Send(Exchange exchange)
        {
            AccessGrant grant = _accounts.RequirePlayerToken(exchange, "messages");
            JsonObject body = exchange.JsonBody();
            if ((string)body["fromAccountUuid"] != grant.AccountUuid || (string)body["fromInstallUuid"] != grant.InstallUuid)
            {
                throw new ApiException(401, ErrorCodes.NotAuthorized, "A message may only be sent as the token's own player and install.");
            }
            string to = (string)body["toAccountUuid"];
            if (_accounts.FindAccount(to) == null)
            {
                throw new ApiException(404, ErrorCodes.NoSuchRecipient, "No such recipient.");
            }

            var message = new Message
            {
                Uuid = Guid.NewGuid().ToString(),
                MessageType = (string)body["messageType"] ?? string.Empty,
                Data = body["data"]?.DeepClone() as JsonObject ?? new JsonObject(),
                FromAccountUuid = grant.AccountUuid,
                FromInstallUuid = grant.InstallUuid,
                ToAccountUuid = to,
                Version = 1,
                CreatedAt = DateTime.UtcNow
            };
            _messages.Add(message);
            return message.ToJson();
        }

        /// <summary>
        /// GET /messages/player/{playerUuid}/install/{installUuid}/message/{messageUuid} → the
        /// message; POST there with {version, data, hash} replaces its data, if version is the
        /// current one, and raises the version.
        /// </summary>
        public JsonNode Message(Exchange exchange, string playerUuid, string installUuid, string messageUuid)
        {
            RequireOwner(exchange, installUuid, playerUuid);
            Message message = Find(messageUuid);
            if (message == null || (message.ToAccountUuid != playerUuid && message.FromAccountUuid != playerUuid))
            {
                throw new ApiException(404, ErrorCodes.NotFound, "No such message of this player.");
            }
            if (exchange.Method == "GET")
            {
                return message.ToJson();
            }

            JsonObject body = exchange.JsonBody();
            if (body["version"] == null || (int)body["version"] != message.Version)
            {
                throw new ApiException(409, ErrorCodes.StaleMessageVersion, "Stale version; the message is at version " + message.Version + ".");
            }
            message.Data = body["data"]?.DeepClone() as JsonObject ?? new JsonObject();
            message.Version++;
            return message.ToJson();
        }

        private void RequireOwner(Exchange exchange, string installUuid, string playerUuid)
        {
            AccessGrant grant = _accounts.RequirePlayerToken(exchange, "messages");
            if (grant.AccountUuid != playerUuid || grant.InstallUuid != installUuid)
            {
                throw new ApiException(401, ErrorCodes.NotAuthorized, "The token is not this player's on this install.");
            }
        }

        private Message Find(string messageUuid)
        {
            return _messages.Find(m => m.Uuid == messageUuid);
        }
    }
}
