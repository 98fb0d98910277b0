// Stand-in for the game's servers: a refresh token, which logs its holder in again without a
// password.
namespace CloudServer
{
    public sealed class RefreshGrant
    {
        public string Token;

        /// <summary>
        /// Exactly one of these is set: a player's refresh token or an install's.
        /// </summary>
        public string AccountUuid;
        public string InstallUuid;
    }
}
