// Stand-in for the game's servers: the error codes it answers with. The player name codes are the
// values of the game's PlayernameErrors; 807 is the stale message version MessageController knows.
namespace CloudServer
{
    public static class ErrorCodes
    {
        public const int BadRequest = 400;
        public const int NotAuthorized = 401;
        public const int NotFound = 404;

        public const int DuplicatePlayername = 801;
        public const int ProfanePlayername = 802;
        public const int PlayernameNotFound = 803;
        public const int IncorrectPassword = 804;
        public const int InvalidRefreshToken = 805;
        public const int InstallNotLinked = 806;
        public const int StaleMessageVersion = 807;

        public const int InvalidSignature = 810;
        public const int CannotVoteForSelf = 811;
        public const int NoVotesLeft = 812;
        public const int AlreadyVoted = 813;

        public const int CannotBefriendSelf = 820;
        public const int AlreadyFriends = 821;
        public const int NoSuchRequest = 822;

        public const int NoSuchRecipient = 830;
    }
}
