// Stand-in for the game's servers: the game's web service, which CIGWebService pulls from.
// POST /webservice/pull {userId, userKey} → {userId, userKey, properties, multipliers, sale}: an
// unknown id or a key that does not match gets a new account; properties, multipliers and the
// sale come from the configuration, the sale only while it runs.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class GameWebService
    {
        private const string KeyCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private readonly CloudConfig _config;
        private readonly Dictionary<long, WebServiceUser> _users = new Dictionary<long, WebServiceUser>();
        private readonly HashSet<string> _keys = new HashSet<string>();
        private readonly Random _random = new Random();
        private long _nextId;

        public GameWebService(CloudConfig config)
        {
            _config = config;
            _nextId = config.FirstWebServiceUserId;
        }

        public JsonNode Pull(Exchange exchange)
        {
            JsonObject body = exchange.JsonBody();
            long id = body["userId"] != null ? (long)body["userId"] : -1L;
            string key = (string)body["userKey"] ?? string.Empty;

            WebServiceUser user;
            if (!_users.TryGetValue(id, out user) || user.Key != key)
            {
                user = new WebServiceUser { Id = _nextId++, Key = NewKey() };
                _users[user.Id] = user;
            }

            DateTime now = DateTime.UtcNow;
            JsonNode sale = null;
            if (_config.SaleTypes.Length > 0 && now >= _config.SaleStart && now < _config.SaleEnd)
            {
                sale = new JsonObject { ["types"] = _config.SaleTypes, ["expiresAt"] = _config.SaleEnd.ToString("o") };
            }

            return new JsonObject
            {
                ["userId"] = user.Id,
                ["userKey"] = user.Key,
                ["properties"] = _config.WebServiceProperties.DeepClone(),
                ["multipliers"] = _config.Multipliers.DeepClone(),
                ["sale"] = sale
            };
        }

        private string NewKey()
        {
            while (true)
            {
                var key = new StringBuilder();
                for (int i = 0; i < 8; i++)
                {
                    key.Append(KeyCharacters[_random.Next(KeyCharacters.Length)]);
                }
                if (_keys.Add(key.ToString()))
                {
                    return key.ToString();
                }
            }
        }
    }
}
