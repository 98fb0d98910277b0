/*
 * Holds one leaderboard entry and builds it from a parsed JSON value. fromJson reads each field
 * with a fallback, so absent fields give empty strings, zero scores and votes, false flags and -1
 * places. The server-given fields (cheater flag, votes, places) have private setters, so only the
 * constructor and fromJson set them. Any caller can set the other fields.
 */
using IXBERO.Cloud.Boomlagoon.JSON;

namespace IXBERO.Cloud
{
    /// <summary>
    /// A leaderboard record: the player's scores as uploaded, and the places the server gives them.
    /// Ranks are counted from 0 and pages from 1; -1 means the server has not told.
    /// </summary>
    public class ScoreRecord : IScoreRecord
    {
        /// <summary>
        /// Places start at -1, so a record built locally rather than read from the server reports
        /// them as unknown.
        /// </summary>
        public ScoreRecord()
        {
            Rank = -1;
            CountryRank = -1;
            RankPage = -1;
            CountryRankPage = -1;
        }

        public string Username { get; set; }
        public string Sauid { get; set; }
        public string Sagid { get; set; }
        public string GameUuid { get; set; }
        public string CountryCode { get; set; }
        public string Data { get; set; }
        public int PrimaryScore { get; set; }
        public int SecondaryScore { get; set; }
        public int TertiaryScore { get; set; }
        public int QuaternaryScore { get; set; }
        public bool IslandReady { get; set; }
        public string Signature { get; set; }

        /// <summary>
        /// Set only in fromJson; a record built locally keeps false here and 0 for Votes.
        /// </summary>
        public bool IsCheater { get; private set; }
        public int Votes { get; private set; }
        public int Rank { get; private set; }
        public int CountryRank { get; private set; }
        public int RankPage { get; private set; }
        public int CountryRankPage { get; private set; }

        /// <summary>
        /// Reads a record the server sent; a value that is not an object gives a record with no
        /// scores and unknown places.
        /// </summary>
        public static ScoreRecord fromJson(JSONValue json)
        {
            var record = new ScoreRecord();
            // A null value, or one of another JSON type such as an array, returns the bare new
            // record. Its strings are null, not empty as they would be after parsing an object.
            if (json == null || json.Type != JSONValueType.Object)
            {
                return record;
            }

            JSONObject obj = json.Obj;
            // The third argument of each call is the fallback. Strings fall back to empty, numbers
            // to 0, flags to false and places to -1, so a missing place keeps the constructor's
            // unknown value.
            record.Username = JSONParse.StringField(obj, "username", string.Empty);
            record.Sauid = JSONParse.StringField(obj, "sauid", string.Empty);
            record.Sagid = JSONParse.StringField(obj, "sagid", string.Empty);
            record.GameUuid = JSONParse.StringField(obj, "gameUuid", string.Empty);
            record.CountryCode = JSONParse.StringField(obj, "countryCode", string.Empty);
            record.Data = JSONParse.StringField(obj, "data", string.Empty);
            record.PrimaryScore = JSONParse.IntField(obj, "primaryScore", 0);
            record.SecondaryScore = JSONParse.IntField(obj, "secondaryScore", 0);
            record.TertiaryScore = JSONParse.IntField(obj, "tertiaryScore", 0);
            record.QuaternaryScore = JSONParse.IntField(obj, "quaternaryScore", 0);
            record.IslandReady = JSONParse.BoolField(obj, "islandReady", false);
            record.Signature = JSONParse.StringField(obj, "signature", string.Empty);
            record.IsCheater = JSONParse.BoolField(obj, "isCheater", false);
            record.Votes = JSONParse.IntField(obj, "votes", 0);
            record.Rank = JSONParse.IntField(obj, "rank", -1);
            record.CountryRank = JSONParse.IntField(obj, "countryRank", -1);
            record.RankPage = JSONParse.IntField(obj, "rankPage", -1);
            record.CountryRankPage = JSONParse.IntField(obj, "countryRankPage", -1);
            return record;
        }
    }
}
