// Stand-in for the game's servers: an access token and what it lets its holder do.
using System;

namespace CloudServer
{
    public sealed class AccessGrant
    {
        public string Token;

        /// <summary>
        /// The service the token is for: accounts, gamestates, leaderboards, friends or messages.
        /// </summary>
        public string Resource;
        public string Scope;

        /// <summary>
        /// The install acting; null for a player token not scoped to an install.
        /// </summary>
        public string InstallUuid;

        /// <summary>
        /// The player acting; null for an install's own token.
        /// </summary>
        public string AccountUuid;
        public DateTime Expires;
    }
}
