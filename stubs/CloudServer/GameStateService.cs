// Stand-in for the game's servers: the game states server, which keeps each install's islands for
// other players to visit. An install sends all its islands at once, each a JSON object (empty for
// an island it has not unlocked), with an install token for "gamestates"; anyone may read them.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class GameStateService
    {
        private readonly AccountService _accounts;

        /// <summary>
        /// Per install: island name → the island's data.
        /// </summary>
        private readonly Dictionary<string, JsonObject> _islands = new Dictionary<string, JsonObject>();

        public GameStateService(AccountService accounts)
        {
            _accounts = accounts;
        }

        /// <summary>
        /// POST /gamestates/{installUuid}/islands?access_token={install token} {island: data, ...}
        /// replaces the install's islands → {installUuid, islands: count};
        /// GET /gamestates/{installUuid}/islands → {island: data, ...}, 404 when none were sent.
        /// </summary>
        public JsonNode Route(Exchange exchange, string[] segments)
        {
            if (segments.Length != 3 || segments[2] != "islands")
            {
                throw new ApiException(404, ErrorCodes.NotFound, "No such call: " + exchange.Method + " " + exchange.Path);
            }
            string installUuid = segments[1];
            JsonObject islands;

            if (exchange.Method == "POST")
            {
                AccessGrant grant = _accounts.RequireToken(exchange, "gamestates");
                if (grant.InstallUuid != installUuid)
                {
                    throw new ApiException(401, ErrorCodes.NotAuthorized, "Islands may only be sent for the token's own install.");
                }
                islands = exchange.JsonBody();
                foreach (KeyValuePair<string, JsonNode> island in islands)
                {
                    if (!(island.Value is JsonObject))
                    {
                        throw new ApiException(400, ErrorCodes.BadRequest, "The island " + island.Key + " is not an object.");
                    }
                }
                _islands[installUuid] = islands;
                return new JsonObject { ["installUuid"] = installUuid, ["islands"] = islands.Count };
            }
            if (exchange.Method == "GET")
            {
                if (!_islands.TryGetValue(installUuid, out islands))
                {
                    throw new ApiException(404, ErrorCodes.NotFound, "No islands were sent for " + installUuid + ".");
                }
                return islands.DeepClone();
            }
            throw new ApiException(404, ErrorCodes.NotFound, "No such call: " + exchange.Method + " " + exchange.Path);
        }
    }
}
