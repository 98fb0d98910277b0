/*
 * Keeps a locally stored cache of leaderboard pages for a global board and a country board,
 * refreshes it from a leaderboard server, and posts and signs score records. Fetch coroutines
 * write each downloaded page into a page-keyed dictionary held in game-lifecycle storage. The Get
 * methods later build boards only from whichever pages are already cached, so reading a board
 * never touches the network. Posting a score stores the player's global and country rank and rank
 * page returned by the server, and those values decide which pages around the player are fetched
 * and whether a local board is built at all. Calls that need authorization first get an access
 * token from the player-name controller, and that token is held only in memory.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using IXBERO.Cloud.Boomlagoon.JSON;
using IXBERO.Storage;

using Crypt = IXBERO.Cloud.Crypto;

namespace IXBERO.Cloud
{
    public class LeaderboardController : ILeaderboardController
    {
        [Obsolete("No longer needed! Leaderboard Controller now uses IPlayernames for all login features.")]
        public event Action LoginLostEvent;

        /// <summary>
        /// Page cache type. Keys are page numbers written as decimal strings ("1", "2", ...), and
        /// values are the board for that page. There is one instance for global pages and one for
        /// country pages.
        /// </summary>
        private class Leaderboards : StorableDictionary<Leaderboard>{ }
        public const string StorageKey = "leaderboardController";

        [Obsolete]
        public const string RefreshTokenKey = "refreshToken2";
        [Obsolete]
        public const string InstallUuidKey = "installUuid";

        [Obsolete]
        public const string AccessTokenKey = "accessToken";
        [Obsolete]
        public const string ScopeKey = "oauthScope";

        public const string LeaderboardsKey = "leaderboardpages1";
        public const string LeaderboardPageKey = "LeaderboardPage1";

        public const string GobalRankKey = "GobalRank";
        public const string CountryRankKey = "CountryRank";

        public const string CountryBoardsCacheKey = "CountryBoardsCache1";
        public const string CountryPageKey = "CountryPage1";

        public const string VotesResetAtKey = "VotesResetAt";
        public const string VotesLeftKey = "VotesLeft";

        /// <summary>
        /// URL templates filled by string.Format. The fetch templates take the server URL, board
        /// name and game id, then the country code for the country form, and the 1-based page
        /// number last. The store and vote calls pass the access token as a query parameter.
        /// </summary>
        private const string GetLeaderboardsCall = "{0}/leaderboards/{1}/{2}/{3}";
        private const string GetCountryLeaderboardsCall = "{0}/leaderboards/{1}/{2}/{3}/{4}";
        private const string StoreLeaderboardsCall = "{0}/leaderboards/records?access_token={1}";
        private const string VoteCall = "{0}/leaderboards/vote/{1}?access_token={2}&voteUp={3}";

        private string _serverUrl;
        private string _quanoTroGameId = "YOUR_GAME_ID";
        private string _loginUrl;

        /// <summary>
        /// Records per server page. The constructor does not set it. It is used both to count the
        /// top pages and as the size of each cached page board.
        /// </summary>
        private int _pageSize = 20;
        private int _leaderboardTopSize = 100;
        private IPlayernameController _playernames;
        private int _buildVersion;

        private int _refreshCacheEvery;
        private string _boardName = "boards";
        private string _countryCode = "xx";
        
        /// <summary>
        /// Starts as an empty token, so HasAccessToken is false until a login succeeds. It is never
        /// written to storage, so each new instance must get a token again.
        /// </summary>
        private IAccessToken _accessToken = new AccessToken();

        public LeaderboardController(IPlayernameController playernames, string boardName, string countryCode,
            int leaderboardTopSize, int syncLeaderboardsEverySeconds, string quanoTroGameId, int buildVersion)
        {
            _leaderboardTopSize = leaderboardTopSize;
            _refreshCacheEvery = syncLeaderboardsEverySeconds;
            _quanoTroGameId = quanoTroGameId;
            _buildVersion = buildVersion;
            _boardName = boardName;
            _countryCode = countryCode;
            _playernames = playernames;
            // The server and login endpoints are fixed here rather than passed to the constructor.
            _serverUrl = "https://leaderboards.gamestudio.example";
        	_loginUrl = "https://usernames.gamestudio.example/login/leaderboards";
        }

        [Obsolete("No longer needed! Leaderboard Controller now uses IPlayernames for all login features.")]
        private void FireLoginLostEvent()
        {
            // Checks for subscribers first, because invoking an event with no handlers throws.
            if (LoginLostEvent != null)
                LoginLostEvent();
        }

        /// <summary>
        /// Each access looks up the game-lifecycle dictionary under StorageKey again, so every
        /// property below reads and writes that same shared dictionary.
        /// </summary>
        private Dictionary<string, object> storage
        {
            get { return Storage.Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey); }
        }
        private Leaderboards GlobalBoardsCache
        {
            get
            {
                // A missing entry, or one of another type, is replaced by an empty cache, so
                // callers always get a usable dictionary and the replacement is stored.
                if (!storage.ContainsKey(LeaderboardsKey) ||
                    !(storage[LeaderboardsKey] is Leaderboards))
                {
                    storage[LeaderboardsKey] = new Leaderboards();
                }
                return (Leaderboards)storage[LeaderboardsKey];
            }
            set
            {
                storage[LeaderboardsKey] = value;
            }
        }

        private int Page
        {
            get
            {
                // Returns -1 when no score has been posted yet, and GlobalLocalPages then returns
                // no pages.
                if (storage.ContainsKey(LeaderboardPageKey))
                    return (int)storage[LeaderboardPageKey];
                return -1;
            }
            set
            {
                storage[LeaderboardPageKey] = value;
            }
        }

        private bool HasAccessToken
        {
            // A token counts only if it exists, has not expired and carries a non-empty string.
            get { return _accessToken != null && !_accessToken.HasExpired && !string.IsNullOrEmpty(_accessToken.Token); }
        }
        private int LeaderboardTopPages
        {
            // Ceiling division. With top size 100 and page size 20, (100 + 19) / 20 = 5 pages. A
            // top size of 110 gives 129 / 20 = 6 pages.
            get { return (_leaderboardTopSize + _pageSize - 1) / _pageSize; }
        }

        [Obsolete("Currently not used.")]
        public DateTime VotesResetAt
        {
            get
            {
                if (storage.ContainsKey(VotesResetAtKey))
                    return (DateTime)storage[VotesResetAtKey];
                // Falls back to the current UTC time when nothing has been stored.
                return DateTime.UtcNow;
            }
            private set
            {
                storage[VotesResetAtKey] = value;
            }
        }

        [Obsolete("Currently not used.")]
        public int VotesLeft
        {
            get
            {
                if (storage.ContainsKey(VotesLeftKey))
                    return (int)storage[VotesLeftKey];
                return -1;
            }
            private set
            {
                storage[VotesLeftKey] = value;
            }
        }

        private Leaderboards CountryBoardsCache
        {
            get
            {
                if (!storage.ContainsKey(CountryBoardsCacheKey) ||
                    !(storage[CountryBoardsCacheKey] is Leaderboards))
                {
                    storage[CountryBoardsCacheKey] = new Leaderboards();
                }
                return (Leaderboards)storage[CountryBoardsCacheKey];
            }
            set
            {
                storage[CountryBoardsCacheKey] = value;
            }
        }

        private int CountryPage
        {
            get
            {
                if (storage.ContainsKey(CountryPageKey))
                    return (int)storage[CountryPageKey];
                return -1;
            }
            set
            {
                storage[CountryPageKey] = value;
            }
        }

        [Obsolete]
        private string InstallUuid
        {
            get
            {
                // Reading a missing key writes an empty string back, so the getter itself creates
                // the entry.
                if (!storage.ContainsKey(InstallUuidKey))
                    storage[InstallUuidKey] = string.Empty;
                return (string)storage[InstallUuidKey];
            }
            set
            {
                storage[InstallUuidKey] = value;
            }
        }

        [Obsolete("No longer needed! Leaderboard Controller now uses IPlayernames, and shouldn't need Refreshtokens")]
        private string RefreshToken
        {
            get
            {
                if (!storage.ContainsKey(RefreshTokenKey))
                    storage[RefreshTokenKey] = string.Empty;
                return (string)storage[RefreshTokenKey];
            }
            set
            {
                storage[RefreshTokenKey] = value;
            }
        }

        [Obsolete]
        private string Scope
        {
            get
            {
                if (!storage.ContainsKey(ScopeKey))
                    storage[ScopeKey] = string.Empty;
                return (string)storage[ScopeKey];
            }
            set
            {
                storage[ScopeKey] = value;
            }
        }

        [Obsolete("No longer needed! Leaderboard Controller now uses IPlayernames for all login features.")]
        public bool IsLoggedIn
        {
            // Counts as logged in only while a non-empty refresh token is stored. The player-name
            // login state is not consulted.
            get { return !string.IsNullOrEmpty(RefreshToken); }
        }

        public bool InCountryTop
        {
            // Rank -1 (nothing stored) is excluded. Ranks from 0 through _leaderboardTopSize
            // inclusive count as in the top, so with top size 100, rank 100 is inside and rank 101
            // is outside.
            get { return CountryRank >= 0 && (CountryRank <= _leaderboardTopSize); }
        }

        public bool InGlobalTop
        {
            get { return GlobalRank >= 0 && (GlobalRank <= _leaderboardTopSize); }
        }

        public int GlobalRank
        {
            get
            {
                if (storage.ContainsKey(GobalRankKey))
                {
                    return (int)storage[GobalRankKey];
                }
                return -1;
            }
            private set
            {
                storage[GobalRankKey] = value;
            }
        }

        public int CountryRank
        {
            get
            {
                if (storage.ContainsKey(CountryRankKey))
                {
                    return (int)storage[CountryRankKey];
                }
                return -1;
            }
            private set
            {
                storage[CountryRankKey] = value;
            }
        }

        [Obsolete("No longer needed! Leaderboard Controller now uses IPlayernames to get access tokens.")]
        public CloudRequest<LeaderboardErrors?> Login(string username, string password, string installUuid)
        {
            return new CloudRequest<LeaderboardErrors?>(CoLogin(username, password, installUuid));
        }

        [Obsolete("No longer needed! Leaderboard Controller now uses IPlayernames to get access tokens.")]
        public void LogOut()
        {
            // Clears the in-memory token and the stored credentials, and resets both rank pages to
            // -1, which empties the local page sets. Stored ranks and cached pages are kept.
            _accessToken = new AccessToken();
            RefreshToken = string.Empty;
            InstallUuid = string.Empty;
            Scope = string.Empty;
            Page = -1;
            CountryPage = -1;
        }

        public Leaderboard GetGlobalLocal()
        {
            // A local board is built only when the player is logged in and outside the top;
            // otherwise an empty board is returned. The size 60 matches three pages of 20 around
            // the player's page.
            if (_playernames.IsPlayerLoggedIn && !InGlobalTop)
                return CollectAndCreateBoard(60, GlobalBoardsCache, GlobalLocalPages());

            return new Leaderboard();
        }

        public Leaderboard GetCountryLocal()
        {
            // Unlike the global variant, this checks for an access token held in this instance
            // rather than the player-name login state. It returns an empty board until a token has
            // been obtained.
            if (HasAccessToken && !InCountryTop)
                return CollectAndCreateBoard(60, CountryBoardsCache, CountryLocalPages());

            return new Leaderboard();
        }

        public Leaderboard GetGlobalTop()
        {
            // Reads only cached pages 1 to LeaderboardTopPages. Pages that were never fetched are
            // simply absent from the result.
            return CollectAndCreateBoard(_leaderboardTopSize, GlobalBoardsCache, TopPages());
        }

        public Leaderboard GetCountryTop()
        {
            return CollectAndCreateBoard(_leaderboardTopSize, CountryBoardsCache, TopPages());
        }

        public CustomYieldInstruction UpdateLeaderboards()
        {
            // The returned instruction can be yielded to wait until every needed page has been
            // fetched, one after another.
            return CloudRequestRunner.StartCoroutine(CoUpdateLeaderboards());
        }

        public void StartLeaderboardSync()
        {
            // Starts an endless refresh loop. No handle to it is kept here, so it cannot be
            // stopped through this class, and a second call starts a second loop.
            CloudRequestRunner.StartCoroutine(periodicUpdate());
        }

        public CustomYieldInstruction UpdateScore(IScoreRecord record)
        {
            return CloudRequestRunner.StartCoroutine(CoUpdateLeaderboardScore(record));
        }

        public string SignRecord(IScoreRecord record, string leaderboardSecret)
        {
            // The message is the four scores as decimal strings, then the country code, game UUID
            // and Sagid, then a trailing literal "2", all joined with no separators. For example,
            // scores 120, 3, 0, 0 with country "de" begin the message "120300de". Changing the
            // order or content of these parts changes every signature produced.
            string message = record.PrimaryScore.ToString() +
                             record.SecondaryScore.ToString() +
                             record.TertiaryScore.ToString() +
                             record.QuaternaryScore.ToString() +
                             record.CountryCode +
                             record.GameUuid +
                             record.Sagid + 
                             "2";

            // Returns the Base64 HMAC-SHA256 of the message keyed with leaderboardSecret.
            return CreateToken(message, leaderboardSecret);
        }

        public CloudRequest<LeaderboardErrors?> Vote(string installUuid, bool upVote)
        {
            return new CloudRequest<LeaderboardErrors?>(CoVote(installUuid, upVote));
        }

        public IEnumerator CoVote(string installUuid, bool upVote)
        {
            // Voting needs a token. If login fails, the coroutine yields the login's error and
            // stops, so the CloudRequest reports that error.
            if (!HasAccessToken)
            {
                var r = Login();
                yield return r;
                if(r.Error.HasValue)
                {
                    yield return new YieldError<LeaderboardErrors?>(r.Error);
                    yield break;
                }
            }
            // The URL path uses the player-name controller's install UUID, while the JSON body
            // carries the installUuid argument under the key "installUuid".
            var url = string.Format(VoteCall, _serverUrl, _playernames.InstallUuid, _accessToken.Token,
                upVote ? "true" : "false");
            var json = new JSONObject();
            json.Add(InstallUuidKey, installUuid);

            var request = ApiRequest.Post(url, json, _buildVersion.ToString(), _quanoTroGameId);
            yield return request;

            // A successful response is only logged; VotesLeft and VotesResetAt are not updated.
            if (request.Result != null)
            {
                Debug.LogWarning("TODO: save votes left: " + request.Result.Data);
            }
            else
            {
                if (request.Error != null)
                {
                    // Status 0 is reported as no connection, and any other status as a general
                    // error. If neither a result nor an error is present, nothing is yielded.
                    if (request.Error.Status == 0)
                    {
                        Debug.Log("Failed to update leaderboard record. Message:" + request.Error.Error);
                        yield return new YieldError<LeaderboardErrors?>(LeaderboardErrors.NoInternet);
                    }
                    else
                    {
                        Debug.LogError("Post record (" + request.Error.Status + "): " + request.Error.Error);
                        yield return new YieldError<LeaderboardErrors?>(LeaderboardErrors.GeneralError);
                    }
                }
            }
        }

        private CloudRequest<LeaderboardErrors?> Login()
        {
            return new CloudRequest<LeaderboardErrors?>(CoLogin());
        }

        private IEnumerator CoLogin()
        {
            // Does nothing when a valid token is already held, so repeated calls make no request.
            if(!HasAccessToken)
            {
                var request = _playernames.RequestPlayerAccessToken("leaderboards");
                yield return request;

                if(request.Result != null)
                {
                    // The new token replaces the old one before it is checked, so an invalid token
                    // still overwrites the old one and is reported as a general error.
                    _accessToken = request.Result;

                    if (!HasAccessToken)
                    {
                        Debug.LogError("Leaderboards received invalid access token from _playernames.");
                        yield return new YieldError<LeaderboardErrors?>(LeaderboardErrors.GeneralError);
                    }
                }
                else
                {
                    // Only a no-internet failure keeps its own meaning. Every other player-name
                    // error becomes GeneralError.
                    switch(request.Error.Value)
                    {
                    case PlayernameErrors.NoInternet:
                        yield return new YieldError<LeaderboardErrors?>(LeaderboardErrors.NoInternet);
                        break;
                    default:
                        yield return new YieldError<LeaderboardErrors?>(LeaderboardErrors.GeneralError);
                        break;
                    }
                }
            }
        }

        [Obsolete("No longer needed! Leaderboard Controller now uses IPlayernames for all login features.")]
        private IEnumerator CoLogin(string username, string password, string installUuid)
        {
            if (!HasAccessToken)
            {
                // The OAuth scope asks for read-write access tied to the given install UUID.
                var scope = "read-write:" + installUuid;
                var request = OAuthRequest.LoginPassword(_loginUrl, username, password, scope);
                yield return request;

                if (request.Result != null)
                {
                    _accessToken = request.Result.AccessToken;
                    RefreshToken = request.Result.RefreshToken;
                    InstallUuid = installUuid;
                    Scope = request.Result.Scope;
                }
                else
                {
                    // A failed login always drops the access token. On a lost connection the
                    // stored refresh token, install UUID and scope are kept; any other failure
                    // clears them as well.
                    _accessToken = new AccessToken();
                    if (request.Error.NoInternet)
                    {
                        yield return new YieldError<LeaderboardErrors?>(LeaderboardErrors.NoInternet);
                    }
                    else
                    {
                        _accessToken = new AccessToken();
                        RefreshToken = string.Empty;
                        InstallUuid = string.Empty;
                        Scope = string.Empty;
                        yield return new YieldError<LeaderboardErrors?>(LeaderboardErrors.GeneralError);
                    }
                }
            }
        }

        private IEnumerator CoFetchLeaderboard(string boardName, int page)
        {
            // Page numbers start at 1, as produced by TopPages.
            var url = string.Format(GetLeaderboardsCall, _serverUrl, boardName, _quanoTroGameId, page);
            var request = ApiRequest.Get(url, _buildVersion.ToString(), _quanoTroGameId);
            yield return request;

            if (request.Result != null)
            {
                var records = parseRecords(request.Result.Data);

                if (records.Count > 0)
                {
                    // The board's first rank comes from the first record in the response, and
                    // records keep the response order.
                    int rank = records[0].Rank;
                    var list = new List<LeaderboardEntry>();
                    foreach (var r in records)
                    {
                        list.Add(new LeaderboardEntry(r.Sagid, r.Username, r.PrimaryScore, r.SecondaryScore,
                            r.TertiaryScore, r.QuaternaryScore, r.Votes, r.IslandReady));
                    }
                    GlobalBoardsCache[page.ToString()] = new Leaderboard(_pageSize, rank, list);
                }
                else
                {
                    // An empty response still replaces the cached page with an empty board, so a
                    // page that has emptied on the server is emptied locally too.
                    GlobalBoardsCache[page.ToString()] = new Leaderboard();
                }
            }
            else
            {
                // On failure the cached page is left unchanged, so the previous data stays
                // visible. The cause is only logged.
                if (request.Error.NoInternet)
                {
                    Debug.Log("Failed to update leaderboards. (No internet) Message:" + request.Error.Error);
                }
                else
                {
                    Debug.LogError("Get leaderboard (" + request.Error.Status + "): " + request.Error.Error);
                }
            }
        }

        private CustomYieldInstruction FetchLeaderboard(string boardName, int page)
        {
            // Starts the fetch through CloudRequestRunner and returns an instruction that callers
            // may yield on or ignore. CoUpdateLeaderboards waits on it, while periodicUpdate does
            // not.
            return CloudRequestRunner.StartCoroutine(CoFetchLeaderboard(boardName, page));
        }

        private IEnumerator CoFetchCountryLeaderboard(string boardName, int page, string countryCode)
        {
            var url = string.Format(GetCountryLeaderboardsCall, _serverUrl, boardName, _quanoTroGameId, countryCode, page);
            var request = ApiRequest.Get(url, _buildVersion.ToString(), _quanoTroGameId);
            yield return request;

            if (request.Result != null)
            {
                var records = parseRecords(request.Result.Data);

                if (records.Count > 0)
                {
                    // Country boards take each page's first rank from the country rank instead of
                    // the global rank.
                    int rank = records[0].CountryRank;
                    var list = new List<LeaderboardEntry>();
                    foreach (var r in records)
                    {
                        list.Add(new LeaderboardEntry(r.Sagid, r.Username, r.PrimaryScore, r.SecondaryScore,
                            r.TertiaryScore, r.QuaternaryScore, r.Votes, r.IslandReady));
                    }
                    CountryBoardsCache[page.ToString()] = new Leaderboard(_pageSize, rank, list);
                }
                else
                {
                    CountryBoardsCache[page.ToString()] = new Leaderboard();
                }
            }
            else
            {
                // No-internet is detected here by status 0, not by the NoInternet flag used for
                // global pages.
                if (request.Error.Status == 0)
                {
                    Debug.Log("Failed to update leaderboards. (No internet) Message:" + request.Error.Error);
                }
                else
                {
                    Debug.LogError("Get leaderboard (" + request.Error.Status + "): " + request.Error.Error);
                }
            }
        }

        private CustomYieldInstruction FetchCountryLeaderboard(string boardName, int page, string countryCode)
        {
            return CloudRequestRunner.StartCoroutine(CoFetchCountryLeaderboard(boardName, page, countryCode));
        }

        private IEnumerator CoUpdateLeaderboardScore(IScoreRecord record)
        {
            if (!HasAccessToken)
            {
                // If login fails, the error is logged and the score is not sent. No YieldError is
                // produced by this coroutine.
                var loginRequest = Login();                
                yield return loginRequest;

                if (loginRequest.Error.HasValue)
                {
                    Debug.LogError("Failed to update leaderboards: " + loginRequest.Error);
                    yield break;
                }
            }

            // The token goes in the query string. The body holds every record field, including the
            // signature made by SignRecord and the cheater flag.
            var url = string.Format(StoreLeaderboardsCall, _serverUrl, _accessToken.Token);
            var json = new JSONObject
            {
                { "username", record.Username },
                { "sauid", record.Sauid },
                { "sagid", record.Sagid },
                { "gameUuid", record.GameUuid },
                { "countryCode", record.CountryCode },
                { "signature", record.Signature },
                { "data", record.Data },
                { "primaryScore", record.PrimaryScore },
                { "secondaryScore", record.SecondaryScore },
                { "tertiaryScore", record.TertiaryScore },
                { "quaternaryScore", record.QuaternaryScore },
                { "isCheater", record.IsCheater },
                { "islandReady", record.IslandReady },
            };

            var request = ApiRequest.Post(url, json, _buildVersion.ToString(), _quanoTroGameId);
            yield return request;

            if (request.Result != null)
            {
                // The reply carries the player's new ranks and rank pages. Storing them decides
                // which local pages later refreshes request, and whether InGlobalTop and
                // InCountryTop hold.
                ScoreRecord rec = ScoreRecord.fromJson(request.Result.Data);
                Page = rec.RankPage;
                CountryPage = rec.CountryRankPage;
                GlobalRank = rec.Rank;
                CountryRank = rec.CountryRank;
            }
            else
            {
                if (request.Error != null)
                {
                    if (request.Error.Status == 0)
                    {
                        Debug.Log("Failed to update leaderboard record. Message:" + request.Error.Error);
                    }
                    else
                    {
                        Debug.LogError("Post record (" + request.Error.Status + "): " + request.Error.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Joins the cached pages listed in pages into one board of at most size entries. Its first
        /// rank is the smallest FirstRank among the pages that were found.
        /// </summary>
        private Leaderboard CollectAndCreateBoard(int size, Leaderboards fromCache, HashSet<int> pages)
        {
            List<LeaderboardEntry> records = new List<LeaderboardEntry>();
            // Stays int.MaxValue when none of the requested pages is cached.
            int firstRank = int.MaxValue;

            foreach (int page in pages)
            {
                // Requested pages that are not yet cached are skipped without notice, so the
                // joined list can have gaps.
                if (fromCache.ContainsKey(page.ToString()))
                {
                    firstRank = Math.Min(firstRank, fromCache[page.ToString()].FirstRank);
                    // Records are appended page by page in the enumeration order of the HashSet.
                    foreach (var r in fromCache[page.ToString()].Records)
                    {
                        records.Add(r);
                    }
                }
            }
            // Truncates to size. For example, with top size 110 there are 6 pages of 20, giving
            // 120 records that are cut to the first 110.
            if (records.Count > size)
            {
                records = records.GetRange(0, size);
            }
            return new Leaderboard(size, firstRank, records);
        }

        private string CreateToken(string message, string secret)
        {
            // A null secret is treated as empty. Both strings are ASCII-encoded, so any non-ASCII
            // character becomes '?' before hashing.
            secret = secret ?? "";
            var encoding = new ASCIIEncoding();
            byte[] keyByte = encoding.GetBytes(secret);
            byte[] messageBytes = encoding.GetBytes(message);
            var hmacsha256 = new Crypt.HmacSha256(keyByte);
 
            byte[] hashMessage = hmacsha256.ComputeHash(messageBytes);

            // The 32-byte HMAC becomes a 44-character Base64 string.
            return Convert.ToBase64String(hashMessage);
        }

        private List<ScoreRecord> parseRecords(JSONValue json)
        {
            if (json.Type != JSONValueType.Array)
            {
                // A value that is not an array is only logged, and the code still goes on to read
                // json.Array.
                Debug.LogError("Exprected leaderboards json to be an array. But got " + json.Type);
            }
            var array = json.Array;
            List<ScoreRecord> records = new List<ScoreRecord>();
            foreach (JSONValue val in array)
            {
                records.Add(ScoreRecord.fromJson(val));
            }

            return records;
        }

        private IEnumerator periodicUpdate()
        {
            // Each pass starts every page fetch without waiting for any of them, then sleeps
            // _refreshCacheEvery seconds. A slow fetch can therefore still be running when the
            // next pass starts.
            while (true)
            {
                // TopPages is called twice because UnionWith changes the set it is called on.
                // Using one shared set would mix the country local pages into the global fetch
                // list.
                var globalPages = TopPages();
                var countryPages = TopPages();
                globalPages.UnionWith(GlobalLocalPages());
                countryPages.UnionWith(CountryLocalPages());
                foreach (var page in globalPages)
                    FetchLeaderboard(_boardName, page);
                foreach (var page in countryPages)
                    FetchCountryLeaderboard(_boardName, page, _countryCode);

                yield return new WaitForSeconds(_refreshCacheEvery);
            }
        }

        private IEnumerator CoUpdateLeaderboards()
        {
            var globalPages = TopPages();
            var countryPages = TopPages();
            globalPages.UnionWith(GlobalLocalPages());
            countryPages.UnionWith(CountryLocalPages());

            // Yielding each fetch makes them run strictly in sequence: all global pages first,
            // then all country pages.
            foreach (var page in globalPages)
                yield return FetchLeaderboard(_boardName, page);
            foreach (var page in countryPages)
                yield return FetchCountryLeaderboard(_boardName, page, _countryCode);
        }

        private HashSet<int> TopPages()
        {
            int topPageCount = LeaderboardTopPages;
            var topPages = new HashSet<int>();
            // Pages are numbered from 1, so 5 top pages give the set {1, 2, 3, 4, 5}.
            for (int i = 1; i <= topPageCount; i++)
            {
                topPages.Add(i);
            }

            return topPages;
        }

        private HashSet<int> CountryLocalPages()
        {
            HashSet<int> pages = new HashSet<int>();
            // A page of -1 (nothing stored) or a rank inside the top means no local pages are
            // needed, because the top pages already cover the player.
            if (CountryPage == -1 || InCountryTop)
            {
                return pages;
            }

            // Takes the player's page with one neighbour on each side, so page 12 gives {11, 12,
            // 13}. Any overlap with the top pages is merged by the caller's UnionWith.
            pages.Add(CountryPage - 1);
            pages.Add(CountryPage);
            pages.Add(CountryPage + 1);
            return pages;
        }

        private HashSet<int> GlobalLocalPages()
        {
            HashSet<int> pages = new HashSet<int>();
            // Uses the same rule as CountryLocalPages, applied to the global rank page and global
            // rank.
            if (Page == -1 || InGlobalTop)
            {
                return pages;
            }

            pages.Add(Page - 1);
            pages.Add(Page);
            pages.Add(Page + 1);
            return pages;
        }
    }
}
