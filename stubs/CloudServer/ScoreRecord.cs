// Stand-in for the game's servers: one install's record on a game's leaderboard.
namespace CloudServer
{
    public sealed class ScoreRecord
    {
        public string Username;
        public string Sauid;
        public string Sagid;
        public string GameUuid;
        public string CountryCode;
        public string Data;
        public int PrimaryScore;
        public int SecondaryScore;
        public int TertiaryScore;
        public int QuaternaryScore;
        public bool IsCheater;
        public bool IslandReady;

        /// <summary>
        /// Orders records that have equal scores: the one posted first ranks higher.
        /// </summary>
        public long FirstPosted;
    }
}
