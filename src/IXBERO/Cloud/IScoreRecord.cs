namespace IXBERO.Cloud
{
    /// <summary>
    /// A score as it is uploaded to the leaderboard server.
    /// </summary>
    public interface IScoreRecord
    {
        string Username { get; }
        string Sauid { get; }
        string Sagid { get; }
        string GameUuid { get; }
        string CountryCode { get; }
        string Data { get; }
        int PrimaryScore { get; }
        int SecondaryScore { get; }
        int TertiaryScore { get; }
        int QuaternaryScore { get; }
        bool IsCheater { get; }
        bool IslandReady { get; }
        string Signature { get; }
    }
}
