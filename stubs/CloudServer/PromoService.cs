// Stand-in for the game's servers: the cross-promotion server. GET /promo/{applicationId} →
// {"games": [{appId, name, appUrl, icon}]}, the configured games other than the one asking.
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class PromoService
    {
        private readonly CloudConfig _config;

        public PromoService(CloudConfig config)
        {
            _config = config;
        }

        public JsonNode Games(string applicationId)
        {
            var games = new JsonArray();
            foreach (JsonNode game in _config.PromoGames)
            {
                if ((string)game["appId"] != applicationId)
                {
                    games.Add(game.DeepClone());
                }
            }
            return new JsonObject { ["games"] = games };
        }
    }
}
