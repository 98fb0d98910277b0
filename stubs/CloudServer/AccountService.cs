// Stand-in for the game's servers: the player name server. Installs register and get a uuid and
// secret; players create accounts (a name and password) and link installs to them; both log in
// over OAuth2 (POST /login/{resource}, grant_type password or refresh_token) for access tokens
// that the other services check.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class AccountService
    {
        private readonly CloudConfig _config;
        private readonly Dictionary<string, Install> _installs = new Dictionary<string, Install>();
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> _accountsByName = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, AccessGrant> _accessTokens = new Dictionary<string, AccessGrant>();
        private readonly Dictionary<string, RefreshGrant> _refreshTokens = new Dictionary<string, RefreshGrant>();

        public AccountService(CloudConfig config)
        {
            _config = config;
        }

        public Account FindAccount(string uuid)
        {
            Account account;
            return uuid != null && _accounts.TryGetValue(uuid, out account) ? account : null;
        }

        public Account FindAccountByName(string name)
        {
            Account account;
            return name != null && _accountsByName.TryGetValue(name, out account) ? account : null;
        }

        /// <summary>
        /// The grant of the call's ?access_token, which must be live and for the resource.
        /// </summary>
        public AccessGrant RequireToken(Exchange exchange, string resource)
        {
            string token = exchange.Query("access_token");
            AccessGrant grant;
            if (string.IsNullOrEmpty(token) || !_accessTokens.TryGetValue(token, out grant) || grant.Expires <= DateTime.UtcNow)
            {
                throw new ApiException(401, ErrorCodes.NotAuthorized, "Missing, unknown or expired access token.");
            }
            if (grant.Resource != resource)
            {
                throw new ApiException(401, ErrorCodes.NotAuthorized, "The access token is for " + grant.Resource + ", not " + resource + ".");
            }
            return grant;
        }

        /// <summary>
        /// As RequireToken, for a player acting from an install: the token must name both.
        /// </summary>
        public AccessGrant RequirePlayerToken(Exchange exchange, string resource)
        {
            AccessGrant grant = RequireToken(exchange, resource);
            if (grant.AccountUuid == null || grant.InstallUuid == null)
            {
                throw new ApiException(401, ErrorCodes.NotAuthorized, "A player token scoped to an install is needed.");
            }
            return grant;
        }

        /// <summary>
        /// POST /installs {gameId, deviceVendorId, deviceInfo} → {sagId, secret, gameId}.
        /// </summary>
        public JsonNode RegisterInstall(Exchange exchange)
        {
            JsonObject body = exchange.JsonBody();
            var install = new Install
            {
                Uuid = Guid.NewGuid().ToString(),
                Secret = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"),
                GameId = (string)body["gameId"] ?? string.Empty,
                DeviceVendorId = (string)body["deviceVendorId"] ?? string.Empty,
                DeviceInfo = body["deviceInfo"]?.DeepClone()
            };
            _installs[install.Uuid] = install;
            return new JsonObject { ["sagId"] = install.Uuid, ["secret"] = install.Secret, ["gameId"] = install.GameId };
        }

        /// <summary>
        /// POST /accounts?access_token={install token} {username, email, password,
        /// aweberSubscription}: creates the account and links the install that asked.
        /// </summary>
        public JsonNode CreateAccount(Exchange exchange)
        {
            AccessGrant grant = RequireToken(exchange, "accounts");
            if (grant.InstallUuid == null || grant.AccountUuid != null)
            {
                throw new ApiException(401, ErrorCodes.NotAuthorized, "An install's token is needed to create an account.");
            }

            JsonObject body = exchange.JsonBody();
            string name = ((string)body["username"] ?? string.Empty).Trim();
            string password = (string)body["password"] ?? string.Empty;
            if (name.Length < 3 || name.Length > 25 || name.IndexOfAny("{}()[]".ToCharArray()) >= 0 || password.Length < 5)
            {
                throw new ApiException(400, ErrorCodes.ProfanePlayername, "The player name or password is not allowed.");
            }
            foreach (string word in _config.ProfanePlayernames)
            {
                if (name.ToLowerInvariant().Contains(word))
                {
                    throw new ApiException(400, ErrorCodes.ProfanePlayername, "The player name is not allowed.");
                }
            }
            if (_accountsByName.ContainsKey(name))
            {
                throw new ApiException(409, ErrorCodes.DuplicatePlayername, "The player name is taken.");
            }

            var account = new Account
            {
                Uuid = Guid.NewGuid().ToString(),
                Name = name,
                Email = (string)body["email"] ?? string.Empty,
                AweberSubscription = body["aweberSubscription"] != null && (bool)body["aweberSubscription"]
            };
            account.SetPassword(password);
            _accounts[account.Uuid] = account;
            _accountsByName[account.Name] = account;
            _installs[grant.InstallUuid].AccountUuid = account.Uuid;

            return new JsonObject
            {
                ["sauId"] = account.Uuid,
                ["username"] = account.Name,
                ["email"] = account.Email,
                ["aweberSubscription"] = account.AweberSubscription,
                ["role"] = account.Role
            };
        }

        /// <summary>
        /// POST /installs/link/{installUuid}?access_token={player token} {install_secret} →
        /// {accountUuid, playerName}.
        /// </summary>
        public JsonNode LinkInstall(Exchange exchange, string installUuid)
        {
            AccessGrant grant = RequireToken(exchange, "accounts");
            if (grant.AccountUuid == null)
            {
                throw new ApiException(401, ErrorCodes.NotAuthorized, "A player's token is needed to link an install.");
            }
            Install install;
            if (!_installs.TryGetValue(installUuid, out install))
            {
                throw new ApiException(404, ErrorCodes.NotFound, "No such install.");
            }
            if ((string)exchange.JsonBody()["install_secret"] != install.Secret)
            {
                throw new ApiException(401, ErrorCodes.IncorrectPassword, "Wrong install secret.");
            }

            install.AccountUuid = grant.AccountUuid;
            Account account = _accounts[grant.AccountUuid];
            return new JsonObject { ["accountUuid"] = account.Uuid, ["playerName"] = account.Name };
        }

        /// <summary>
        /// POST /login/{resource}, an OAuth2 token request. A password grant logs in an install
        /// (its uuid and secret) or a player (name and password); a refresh grant logs the holder
        /// of a refresh token in again. A player scope "read-write:{installUuid}" acts from that
        /// install, which must be linked to the player.
        /// </summary>
        public JsonNode Login(Exchange exchange, string resource)
        {
            Dictionary<string, string> form = exchange.FormBody();
            string grantType = Field(form, "grant_type");
            string scope = Field(form, "scope");
            var grant = new AccessGrant { Resource = resource, Scope = scope };
            RefreshGrant refresh;

            if (grantType == "password")
            {
                string username = Field(form, "username");
                string password = Field(form, "password");
                Install install;
                if (_installs.TryGetValue(username, out install))
                {
                    if (install.Secret != password)
                    {
                        throw new ApiException(401, ErrorCodes.IncorrectPassword, "Wrong install secret.");
                    }
                    grant.InstallUuid = install.Uuid;
                    refresh = NewRefreshGrant(null, install.Uuid);
                }
                else
                {
                    Account account = FindAccountByName(username);
                    if (account == null)
                    {
                        throw new ApiException(401, ErrorCodes.PlayernameNotFound, "No such player name.");
                    }
                    if (!account.HasPassword(password))
                    {
                        throw new ApiException(401, ErrorCodes.IncorrectPassword, "Wrong password.");
                    }
                    grant.AccountUuid = account.Uuid;
                    grant.InstallUuid = ScopedInstall(scope, account.Uuid);
                    refresh = NewRefreshGrant(account.Uuid, null);
                }
            }
            else if (grantType == "refresh_token")
            {
                if (!_refreshTokens.TryGetValue(Field(form, "refresh_token"), out refresh))
                {
                    throw new ApiException(401, ErrorCodes.InvalidRefreshToken, "Unknown refresh token.");
                }
                grant.AccountUuid = refresh.AccountUuid;
                grant.InstallUuid = refresh.AccountUuid != null ? ScopedInstall(scope, refresh.AccountUuid) : refresh.InstallUuid;
            }
            else
            {
                throw new ApiException(400, ErrorCodes.BadRequest, "Unsupported grant_type '" + grantType + "'.");
            }

            grant.Token = Guid.NewGuid().ToString("N");
            grant.Expires = DateTime.UtcNow.AddSeconds(_config.TokenLifetimeSeconds);
            _accessTokens[grant.Token] = grant;
            return new JsonObject
            {
                ["access_token"] = grant.Token,
                ["token_type"] = "bearer",
                ["expires_in"] = _config.TokenLifetimeSeconds,
                ["refresh_token"] = refresh.Token,
                ["scope"] = scope
            };
        }

        /// <summary>
        /// The install a player scope names ("read-write:{installUuid}"); null for a plain
        /// "read-write".
        /// </summary>
        private string ScopedInstall(string scope, string accountUuid)
        {
            int colon = scope.IndexOf(':');
            if (colon < 0)
            {
                return null;
            }
            string installUuid = scope.Substring(colon + 1);
            Install install;
            if (!_installs.TryGetValue(installUuid, out install) || install.AccountUuid != accountUuid)
            {
                throw new ApiException(401, ErrorCodes.InstallNotLinked, "The install is not linked to this player.");
            }
            return installUuid;
        }

        private RefreshGrant NewRefreshGrant(string accountUuid, string installUuid)
        {
            var refresh = new RefreshGrant { Token = Guid.NewGuid().ToString("N"), AccountUuid = accountUuid, InstallUuid = installUuid };
            _refreshTokens[refresh.Token] = refresh;
            return refresh;
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : string.Empty;
        }
    }
}
