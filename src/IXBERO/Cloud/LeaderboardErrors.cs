/*
 * Failure kinds that a leaderboard request can report.
 */
namespace IXBERO.Cloud
{
    public enum LeaderboardErrors
    {
        NoInternet,
        GeneralError
    }
}
