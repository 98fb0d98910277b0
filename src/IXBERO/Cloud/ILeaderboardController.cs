/*
 * Declares leaderboard access: global and country top lists, the lists around the player, voting,
 * record signing and score submission. UpdateLeaderboards and UpdateScore are yielded from
 * coroutines.
 */
using UnityEngine;

namespace IXBERO.Cloud
{
    public interface ILeaderboardController
    {
        bool InGlobalTop { get; }
        bool InCountryTop { get; }

        /// <summary>
        /// 0 is the top of the board; -1 while unknown.
        /// </summary>
        int GlobalRank { get; }

        CustomYieldInstruction UpdateLeaderboards();
        CloudRequest<LeaderboardErrors?> Vote(string installUuid, bool upVote);
        Leaderboard GetGlobalTop();
        Leaderboard GetCountryTop();
        Leaderboard GetGlobalLocal();
        Leaderboard GetCountryLocal();
        string SignRecord(IScoreRecord record, string leaderboardSecret);
        CustomYieldInstruction UpdateScore(IScoreRecord record);
    }
}
