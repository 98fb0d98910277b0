// Stand-in for the game's servers: a registered install of a game, and the account it is linked to.
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class Install
    {
        public string Uuid;
        public string Secret;
        public string GameId;
        public string DeviceVendorId;
        public JsonNode DeviceInfo;

        /// <summary>
        /// The player account the install is linked to; null when none.
        /// </summary>
        public string AccountUuid;
    }
}
