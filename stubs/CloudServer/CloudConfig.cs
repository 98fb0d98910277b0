// Stand-in for the game's servers: the initial configuration, read from config.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class CloudConfig
    {
        public int TokenLifetimeSeconds { get; private set; }
        public List<string> ProfanePlayernames { get; private set; }
        public string LeaderboardSecret { get; private set; }
        public int LeaderboardPageSize { get; private set; }
        public int VotesPerDay { get; private set; }
        public long FirstWebServiceUserId { get; private set; }
        public JsonObject WebServiceProperties { get; private set; }
        public JsonObject Multipliers { get; private set; }

        /// <summary>
        /// The kinds on sale, comma-separated; empty for no sale.
        /// </summary>
        public string SaleTypes { get; private set; }
        public DateTime SaleStart { get; private set; }
        public DateTime SaleEnd { get; private set; }

        public JsonArray PromoGames { get; private set; }

        /// <summary>
        /// A sale without startsAt starts when the server does; one without endsAt lasts
        /// durationHours.
        /// </summary>
        public static CloudConfig Load(string path, DateTime serverStart)
        {
            JsonObject root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            var config = new CloudConfig
            {
                TokenLifetimeSeconds = Int(root, "tokenLifetimeSeconds", 3600),
                ProfanePlayernames = new List<string>(),
                LeaderboardSecret = (string)root["leaderboardSecret"] ?? string.Empty,
                LeaderboardPageSize = Int(root, "leaderboardPageSize", 20),
                VotesPerDay = Int(root, "votesPerDay", 10),
                FirstWebServiceUserId = (long)Int(root, "firstWebServiceUserId", 1),
                WebServiceProperties = root["webServiceProperties"] as JsonObject ?? new JsonObject(),
                Multipliers = root["multipliers"] as JsonObject ?? new JsonObject(),
                PromoGames = root["promoGames"] as JsonArray ?? new JsonArray(),
                SaleTypes = string.Empty,
                SaleStart = serverStart,
                SaleEnd = serverStart
            };

            if (root["profanePlayernames"] is JsonArray profane)
            {
                foreach (JsonNode word in profane)
                {
                    config.ProfanePlayernames.Add(((string)word).ToLowerInvariant());
                }
            }

            if (root["sale"] is JsonObject sale)
            {
                config.SaleTypes = (string)sale["types"] ?? string.Empty;
                config.SaleStart = sale["startsAt"] != null ? DateTime.Parse((string)sale["startsAt"]).ToUniversalTime() : serverStart;
                config.SaleEnd = sale["endsAt"] != null
                    ? DateTime.Parse((string)sale["endsAt"]).ToUniversalTime()
                    : config.SaleStart.AddHours(sale["durationHours"] != null ? (double)sale["durationHours"] : 0d);
            }
            return config;
        }

        private static int Int(JsonObject root, string key, int defaultValue)
        {
            return root[key] != null ? (int)root[key] : defaultValue;
        }
    }
}
