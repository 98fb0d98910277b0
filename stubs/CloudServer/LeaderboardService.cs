// Stand-in for the game's servers: the leaderboard server. Each game (gameUuid) has one set of
// records, one per install, ranked by primary, secondary, tertiary and quaternary score; a board
// name in a path picks the game's board, which is this one set. Ranks count from 0, pages of
// leaderboardPageSize rows from 1. Records are signed with the leaderboard secret; votes
// ("likes") count per install.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class LeaderboardService
    {
        private readonly CloudConfig _config;
        private readonly AccountService _accounts;
        private readonly Dictionary<string, Dictionary<string, ScoreRecord>> _recordsByGame = new Dictionary<string, Dictionary<string, ScoreRecord>>();
        private readonly Dictionary<string, int> _votes = new Dictionary<string, int>();

        /// <summary>
        /// Per voting install: when it voted for whom.
        /// </summary>
        private readonly Dictionary<string, List<KeyValuePair<DateTime, string>>> _votesCast = new Dictionary<string, List<KeyValuePair<DateTime, string>>>();
        private long _posted;

        public LeaderboardService(CloudConfig config, AccountService accounts)
        {
            _config = config;
            _accounts = accounts;
        }

        /// <summary>
        /// GET /leaderboards/{board}/{gameId}/{page} and
        /// GET /leaderboards/{board}/{gameId}/{countryCode}/{page} → an array of records.
        /// </summary>
        public JsonNode GetPage(string gameId, string countryCode, string pageText)
        {
            int page;
            if (!int.TryParse(pageText, out page))
            {
                throw new ApiException(400, ErrorCodes.BadRequest, "The page is not a number.");
            }

            List<ScoreRecord> ranked = Ranked(gameId, countryCode);
            var answer = new JsonArray();
            int first = (page - 1) * _config.LeaderboardPageSize;
            for (int i = Math.Max(0, first); i < ranked.Count && i < first + _config.LeaderboardPageSize; i++)
            {
                answer.Add(ToJson(ranked[i]));
            }
            return answer;
        }

        /// <summary>
        /// POST /leaderboards/records?access_token={player leaderboards token} with a signed
        /// record of the player and install of the token → the record with its places.
        /// </summary>
        public JsonNode PostRecord(Exchange exchange)
        {
            AccessGrant grant = _accounts.RequirePlayerToken(exchange, "leaderboards");
            JsonObject body = exchange.JsonBody();
            var posted = new ScoreRecord
            {
                Username = (string)body["username"] ?? string.Empty,
                Sauid = (string)body["sauid"] ?? string.Empty,
                Sagid = (string)body["sagid"] ?? string.Empty,
                GameUuid = (string)body["gameUuid"] ?? string.Empty,
                CountryCode = (string)body["countryCode"] ?? string.Empty,
                Data = (string)body["data"] ?? string.Empty,
                PrimaryScore = Int(body, "primaryScore"),
                SecondaryScore = Int(body, "secondaryScore"),
                TertiaryScore = Int(body, "tertiaryScore"),
                QuaternaryScore = Int(body, "quaternaryScore"),
                IsCheater = body["isCheater"] != null && (bool)body["isCheater"],
                IslandReady = body["islandReady"] != null && (bool)body["islandReady"]
            };

            if (posted.Sagid != grant.InstallUuid || posted.Sauid != grant.AccountUuid)
            {
                throw new ApiException(401, ErrorCodes.NotAuthorized, "A record may only be posted for the token's own player and install.");
            }
            if ((string)body["signature"] != Sign(posted))
            {
                throw new ApiException(400, ErrorCodes.InvalidSignature, "The record's signature does not match.");
            }

            Dictionary<string, ScoreRecord> records = Records(posted.GameUuid);
            ScoreRecord earlier;
            posted.FirstPosted = records.TryGetValue(posted.Sagid, out earlier) ? earlier.FirstPosted : ++_posted;
            records[posted.Sagid] = posted;
            return ToJson(posted);
        }

        /// <summary>
        /// POST /leaderboards/vote/{ownInstallUuid}?access_token=...&amp;voteUp=true|false
        /// {installUuid}: a like (or dislike) for another install, one per install a day, and
        /// votesPerDay in all → {votesLeft, votes}.
        /// </summary>
        public JsonNode Vote(Exchange exchange, string voterInstallUuid)
        {
            AccessGrant grant = _accounts.RequirePlayerToken(exchange, "leaderboards");
            if (grant.InstallUuid != voterInstallUuid)
            {
                throw new ApiException(401, ErrorCodes.NotAuthorized, "A vote may only be cast from the token's own install.");
            }
            string target = (string)exchange.JsonBody()["installUuid"] ?? string.Empty;
            if (target.Length == 0 || target == voterInstallUuid)
            {
                throw new ApiException(400, ErrorCodes.CannotVoteForSelf, "No vote for oneself.");
            }

            List<KeyValuePair<DateTime, string>> cast;
            if (!_votesCast.TryGetValue(voterInstallUuid, out cast))
            {
                _votesCast[voterInstallUuid] = cast = new List<KeyValuePair<DateTime, string>>();
            }
            DateTime now = DateTime.UtcNow;
            cast.RemoveAll(vote => now - vote.Key >= TimeSpan.FromDays(1));
            if (cast.Count >= _config.VotesPerDay)
            {
                throw new ApiException(429, ErrorCodes.NoVotesLeft, "No votes left today.");
            }
            if (cast.Exists(vote => vote.Value == target))
            {
                throw new ApiException(409, ErrorCodes.AlreadyVoted, "Already voted for this player today.");
            }

            cast.Add(new KeyValuePair<DateTime, string>(now, target));
            bool up = !string.Equals(exchange.Query("voteUp"), "false", StringComparison.OrdinalIgnoreCase);
            _votes[target] = VotesFor(target) + (up ? 1 : -1);
            return new JsonObject { ["votesLeft"] = _config.VotesPerDay - cast.Count, ["votes"] = _votes[target] };
        }

        private string Sign(ScoreRecord record)
        {
            string message = record.PrimaryScore.ToString() + record.SecondaryScore + record.TertiaryScore + record.QuaternaryScore
                + record.CountryCode + record.GameUuid + record.Sagid + "2";
            byte[] hash = HMACSHA256.HashData(Encoding.ASCII.GetBytes(_config.LeaderboardSecret), Encoding.ASCII.GetBytes(message));
            return Convert.ToBase64String(hash);
        }

        private Dictionary<string, ScoreRecord> Records(string gameId)
        {
            Dictionary<string, ScoreRecord> records;
            if (!_recordsByGame.TryGetValue(gameId, out records))
            {
                _recordsByGame[gameId] = records = new Dictionary<string, ScoreRecord>();
            }
            return records;
        }

        /// <summary>
        /// The game's records best first, cheaters left out; only those of the country when one
        /// is given.
        /// </summary>
        private List<ScoreRecord> Ranked(string gameId, string countryCode)
        {
            var ranked = new List<ScoreRecord>();
            foreach (ScoreRecord record in Records(gameId).Values)
            {
                if (!record.IsCheater && (countryCode == null || string.Equals(record.CountryCode, countryCode, StringComparison.OrdinalIgnoreCase)))
                {
                    ranked.Add(record);
                }
            }
            ranked.Sort((a, b) =>
            {
                int result = b.PrimaryScore.CompareTo(a.PrimaryScore);
                if (result == 0) result = b.SecondaryScore.CompareTo(a.SecondaryScore);
                if (result == 0) result = b.TertiaryScore.CompareTo(a.TertiaryScore);
                if (result == 0) result = b.QuaternaryScore.CompareTo(a.QuaternaryScore);
                return result != 0 ? result : a.FirstPosted.CompareTo(b.FirstPosted);
            });
            return ranked;
        }

        private int VotesFor(string installUuid)
        {
            int votes;
            return _votes.TryGetValue(installUuid, out votes) ? votes : 0;
        }

        private JsonObject ToJson(ScoreRecord record)
        {
            int rank = Ranked(record.GameUuid, null).IndexOf(record);
            int countryRank = Ranked(record.GameUuid, record.CountryCode).IndexOf(record);
            return new JsonObject
            {
                ["username"] = record.Username,
                ["sauid"] = record.Sauid,
                ["sagid"] = record.Sagid,
                ["gameUuid"] = record.GameUuid,
                ["countryCode"] = record.CountryCode,
                ["data"] = record.Data,
                ["primaryScore"] = record.PrimaryScore,
                ["secondaryScore"] = record.SecondaryScore,
                ["tertiaryScore"] = record.TertiaryScore,
                ["quaternaryScore"] = record.QuaternaryScore,
                ["isCheater"] = record.IsCheater,
                ["islandReady"] = record.IslandReady,
                ["votes"] = VotesFor(record.Sagid),
                ["rank"] = rank,
                ["countryRank"] = countryRank,
                ["rankPage"] = rank < 0 ? -1 : rank / _config.LeaderboardPageSize + 1,
                ["countryRankPage"] = countryRank < 0 ? -1 : countryRank / _config.LeaderboardPageSize + 1
            };
        }

        private static int Int(JsonObject body, string key)
        {
            return body[key] != null ? (int)body[key] : 0;
        }
    }
}
