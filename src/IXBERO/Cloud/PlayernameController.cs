/*
 * Keeps a device install and a player account signed in to a remote account service, using OAuth2
 * password and refresh-token logins. The install uuid, install secret, player uuid, player name
 * and refresh token live in one persistent storage dictionary. Access tokens are held only in
 * memory, with player tokens cached per resource name. Each public entry point wraps a private
 * coroutine in a CloudRequest. The coroutine yields nested requests, reports failure by yielding a
 * YieldError, and reports success by yielding a YieldResult or by finishing. Creating or linking a
 * player name first registers the install when no uuid and secret are stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IXBERO;
using IXBERO.Cloud;
using IXBERO.Cloud.Boomlagoon.JSON;
using IXBERO.Storage;
namespace IXBERO.Cloud {

	/// <summary>
	/// Requests and cahes Oath2 accesstokens and stores install and playernmae credentials.
	/// </summary>
	public class PlayernameController : IPlayernameController {

	/// <summary>
	/// An event that fires whenever the player is logged out.
	/// </summary>
	public event Action LogoutEvent;

	/// <summary>
	/// Fires the logout event.
	/// </summary>
	protected virtual void FireLogoutEvent ()
	{
		// Raising the event with no subscribers would throw, so it is only raised when at least
		// one handler is attached.
		if (LogoutEvent != null) {
			LogoutEvent ();
		}
	}

	#region KEYS
		/// <summary>
		/// Names the single dictionary in Forever storage; the other keys are entries inside that
		/// dictionary.
		/// </summary>
		public const string StorageKey = "playernameController";
		public const string RefreshTokenKey = "refreshToken";
		public const string AccessTokenKey = "accessToken";
		public const string InstallUuidKey = "installUuid";
		public const string PlayerUuidKey = "playerUuid";
		public const string InstallSecretKey = "installSecret";
		/// <summary>
		/// Also used as the JSON field name read from the link-install response.
		/// </summary>
		public const string PlayerNameKey = "playerName";
	#endregion
		
	#region REST API CALL STRINGS
		/// <summary>
		/// Sent with every ApiRequest.Post together with the build version as a string, and put
		/// into the install registration body as gameId.
		/// </summary>
		private string _quanoTroGameId;
		private int _buildVersion;
		private string _serverUrl;
		private string _loginUrl;
		private string _deviceVendorId;
		private const string InstallsCall = "{0}/installs";
		/// <summary>
		/// The access token travels in the query string, so the logged copies of these URLs put
		/// "***" where the token goes.
		/// </summary>
		private const string AccountsCall = "{0}/accounts?access_token={1}";
		private const string LinkInstallCall = "{0}/installs/link/{1}?access_token={2}";
		/// <summary>
		/// Serves as both the login resource segment and the cache key for the account token;
		/// HasPlayerAccessToken and the link step read the token under this key.
		/// </summary>
		private const string AccountsResource = "accounts";
	#endregion

	#region CACHED ACCESS TOKENS
		//for these public accesstokens do not store anything sensitive in the response
		private Dictionary<string,AccessToken> _playerAccessTokens = new Dictionary<string, AccessToken>();
		/// <summary>
		/// Stays null until CoLoginInstall runs; CoCreateAndLogin hands it to CreatePlayer.
		/// </summary>
		private AccessToken _installAccessToken = null;
	#endregion
		
		
		
	#region REQUEST LOCKS
		/// <summary>
		/// Holds the in-flight CreatePlayer request; CoCreatePlayerName sets it back to null on
		/// each of its outcomes, so the next call starts a fresh request.
		/// </summary>
		private CloudRequest<ApiError> _creatingPlayerLock = null;
		private CloudRequest<PlayernameErrors?> _registeringLock = null;
	#endregion	
	
		
		
	#region ACCESS TOKEN PROPERTIES
		//you do not have to be logged in to have a valid install accesstoken,
		//but having a valid install accesstoken is a prerequisite for getting a player accesstoken from a refreshtoken
		private bool HasPlayerAccessToken
		{
			get {
				// ContainsKey alone is not enough: a null entry would throw when HasExpired is
				// read, so the null check has to come between the two.
				return _playerAccessTokens.ContainsKey(AccountsResource)&&_playerAccessTokens[AccountsResource] != null && !_playerAccessTokens[AccountsResource].HasExpired;
			}
		}
	
		private bool HasInstallAccessToken
		{
			get {
				// CoLoginInstall and CoCreateAndLogin skip the install login while this is true.
				return _installAccessToken != null && !_installAccessToken.HasExpired;
			}
		}
	#endregion	
	
	#region ACCESS TOKEN REQUESTS
		//always starts with attempting to log in and call onResult with a new accesstoken but will return either an error set, or both null
		public CloudRequest<IAccessToken,PlayernameErrors?> RequestPlayerAccessToken(string resourceName)
		{
			// The request ends with a token for resourceName, or with NoInternet, GeneralError or
			// LostValidRefreshToken. Each success also rotates the stored refresh token.
			return new CloudRequest<IAccessToken,PlayernameErrors?> (CoRequestPlayerAccessToken(resourceName));
		}
		
		//always starts with attempting to log in and call onResult with a new accesstoken but will return either an error set, or both null
		public CloudRequest<IAccessToken,PlayernameErrors?> RequestInstallAccessToken(string resourceName)
		{
			// Install tokens are not cached the way player tokens are, so each call logs in again
			// with the stored uuid and secret.
			return new CloudRequest<IAccessToken,PlayernameErrors?> (CoRequestInstallAccessToken(resourceName));
		}
		#endregion
		private string DeviceVendorId { get {return _deviceVendorId;} }

		private Dictionary<string, object> storage {
			get {
				// The dictionary is looked up again on every access instead of being held in a
				// field, and each stored property below reads and writes its own key in it.
				return IXBERO.Storage.Storage.Get (IXBERO.Storage.StorageLifecycle.Forever).GetDictionary (StorageKey);
			}
		}

		#region STORED DATA PROPERTIES
		private string RefreshToken {
			get {
				// A missing key is first filled with an empty string, so the cast always finds an
				// entry. An empty string means "none", and the Is... properties test for exactly
				// that.
				if (!storage.ContainsKey(RefreshTokenKey)) {
					storage[RefreshTokenKey] = string.Empty;
				}
				return (string)storage[RefreshTokenKey];
			}
				set { 
					storage[RefreshTokenKey] = value;
				}
		}

		public string InstallUuid {
			get {
				if (!storage.ContainsKey(InstallUuidKey)) {
					storage[InstallUuidKey] = string.Empty;
				}
				
				return (string)storage[InstallUuidKey];
			}

			private set {
				storage[InstallUuidKey] = value;
			}
		}

		public string InstallSecret {
			get {
				if (!storage.ContainsKey(InstallSecretKey)) {
					storage[InstallSecretKey] = string.Empty;
				}
				
				return (string)storage[InstallSecretKey];
			}

			private set {
				storage[InstallSecretKey] = value;
			}
		}

		public string PlayerUuid {
			get {
				if (!storage.ContainsKey(PlayerUuidKey)) {
					storage[PlayerUuidKey] = string.Empty;
				}
				
				return (string)storage[PlayerUuidKey];}

			private set {
				storage[PlayerUuidKey] = value;
			}
		}

		public string PlayerName 
		{
			get {
				if (!storage.ContainsKey(PlayerNameKey)) {
					storage[PlayerNameKey] = string.Empty;
				}
				
				return (string)storage[PlayerNameKey];}
			
			private set {
				storage[PlayerNameKey] = value;
			}
		}
		#endregion
		#region PROPERTIES
		public bool IsLinkedToPlayerName
		{
			get {
				// Both values are written by the link or create steps. Clearing either one, as
				// ClearInstall and a failed link do with the uuid, makes this false.
				return !String.IsNullOrEmpty(PlayerUuid) && !String.IsNullOrEmpty(PlayerName);
			}
		}
		
		public bool IsPlayerLoggedIn
		{
			get {
				// Only the stored refresh token counts here; a cached access token may have
				// expired while this is still true.
				return !String.IsNullOrEmpty(RefreshToken);
			}
		}

		public bool IsInstallRegistered
		{
			get {
				// Both values come from the same registration response, so registration counts as
				// done only when both are non-empty.
				return !String.IsNullOrEmpty(InstallSecret) && !string.IsNullOrEmpty(InstallUuid);
			}
		}
		#endregion
		public bool IsValidPlayername(string playername)
		{
			// Accepts 3 to 25 characters with no brackets, braces or parentheses. For example "ab"
			// fails on length, "abc" passes, and "a(b)c" fails on "(".
			return !string.IsNullOrEmpty(playername) && playername.Length > 2 && playername.Length <= 25 && playername.IndexOfAny("{}()[]".ToCharArray()) == -1;
		}
		
		public bool IsValidPassword(string password)
		{
			// Needs at least five characters: "abcd" fails and "abcde" passes.
			return !string.IsNullOrEmpty(password) && password.Length > 4;
		}

		public void LogOutPlayer()
		{
			// Cached player tokens are invalidated but stay in the dictionary until
			// UpdateAccessTokenCache replaces them on a later login.
			foreach (AccessToken at in _playerAccessTokens.Values) {
				at.Invalidate();
			}
			// Emptying the refresh token is what turns IsPlayerLoggedIn false; the event fires
			// only after that, so handlers already see the logged-out state.
			RefreshToken = string.Empty;
			FireLogoutEvent ();
		}

		public void ClearInstall()
		{
			// Logs out first, so LogoutEvent still fires. It then wipes the install identity and
			// the player uuid. PlayerName stays stored, but IsLinkedToPlayerName becomes false
			// because the uuid is empty.
			LogOutPlayer ();
			InstallUuid = string.Empty;
			InstallSecret = string.Empty;
			PlayerUuid = string.Empty;
		}

		public PlayernameController (string quanoTroGameId, int buildVersion, string deviceVendorId){
			_quanoTroGameId = quanoTroGameId;
			_buildVersion = buildVersion;
			_deviceVendorId = deviceVendorId;
			_serverUrl = "https://usernames.example";
			// The {0} in the login template is filled with the resource name, which becomes its
			// last path segment.
			_loginUrl = "https://usernames.example/login/{0}";
		}
		private CloudRequest<ApiError> LoginInstall(string installUuid, string installSecret){
			return new CloudRequest<ApiError> (CoLoginInstall (installUuid, installSecret));
		}
		
		private CloudRequest<ApiError> LoginPlayer(string playerRefreshToken){
			return new CloudRequest<ApiError>(CoLoginPlayer(playerRefreshToken));
		}
		
		
		
		private IEnumerator CoLoginInstall(string installUuid, string installSecret){
			//attempt to get new access token
			if(! HasInstallAccessToken){
				var scopes = "read-write";
				var oauth = OAuthRequest.LoginPassword(string.Format(_loginUrl,AccountsResource),installUuid,installSecret,scopes);
				yield return oauth;
				if (oauth.Result != null) {
					_installAccessToken = oauth.Result.AccessToken;
				} else {
					_installAccessToken = new AccessToken();
					yield return new YieldError<ApiError>(oauth.Error);
					yield break;
				}
			} 
		}
		
	
		/// <summary>
		/// Refresh-token login for the account resource. The returned refresh token replaces the
		/// stored one. A failure that is neither a network nor a server error logs the player out.
		/// </summary>
		private IEnumerator CoLoginPlayer(string playerRefreshToken){
			var scopes = "read-write";
			var oauth = OAuthRequest.LoginRefreshToken(string.Format(_loginUrl,AccountsResource),playerRefreshToken,scopes);
			yield return oauth;
			if(oauth.Result != null){
				UpdateAccessTokenCache(AccountsResource,oauth.Result.AccessToken);
				RefreshToken = oauth.Result.RefreshToken;
			}else{
				if(!oauth.Error.NoInternet && !oauth.Error.ServerError)
					LogOutPlayer();
				yield return new YieldError<ApiError>(oauth.Error);
			}
		}
		
		private IEnumerator CoRequestPlayerAccessToken(string resourceName){
			if(IsPlayerLoggedIn && IsInstallRegistered){
				
				// The scope is bound to this install; for an install uuid "abc" it reads
				// "read-write:abc".
				var scopes = string.Format("read-write:{0}",InstallUuid);
				var login = OAuthRequest.LoginRefreshToken(string.Format(_loginUrl,resourceName), RefreshToken,scopes);
				yield return login;
				if(login.Result != null)
				{
					// The server returns a new refresh token with each login; it is stored before
					// the access token is cached and handed back.
					RefreshToken = login.Result.RefreshToken;
					UpdateAccessTokenCache(resourceName, login.Result.AccessToken);
					yield return new YieldResult<IAccessToken>(login.Result.AccessToken);
				}else if(login.Error != null){
					if(login.Error.NoInternet){
						yield return new YieldError<PlayernameErrors?>(PlayernameErrors.NoInternet);
					}else if (login.Error.ServerError){
						Debug.LogError("Server error:"+login.Error.Error);
						yield return new YieldError<PlayernameErrors?>(PlayernameErrors.GeneralError);
					}else{
						LogOutPlayer();
						yield return new YieldError<PlayernameErrors?>(PlayernameErrors.LostValidRefreshToken);
						
					}
				}else{
					// A response with neither a result nor an error is handled like a rejected
					// refresh token.
					LogOutPlayer();
					yield return new YieldError<PlayernameErrors?>(PlayernameErrors.LostValidRefreshToken);
				}
				
			}else{
				yield return new YieldError<PlayernameErrors?>(PlayernameErrors.LostValidRefreshToken);
			}
		}
		
		private IEnumerator CoRequestInstallAccessToken(string resourceName){
			if(IsInstallRegistered){
				var scopes = "read-write";
				var login = OAuthRequest.LoginPassword(string.Format(_loginUrl,resourceName), InstallUuid, InstallSecret, scopes);
				yield return login;
				if(login.Result != null)
				{
					yield return new YieldResult<IAccessToken>(login.Result.AccessToken);
				}else if(login.Error.NoInternet){
					yield return new YieldError<PlayernameErrors?>(PlayernameErrors.NoInternet);
				}else if (login.Error.ServerError){
					Debug.LogError("Server error:"+login.Error.Error);
					yield return new YieldError<PlayernameErrors?>(PlayernameErrors.GeneralError);
				}else{
					// A rejected install login also logs the player out and is reported as
					// LostValidRefreshToken, the same code the player-token path uses.
					Debug.LogWarning("Playernames lost Refresh token! Message:" + login.Error.Error);
					LogOutPlayer();
					yield return new YieldError<PlayernameErrors?>(PlayernameErrors.LostValidRefreshToken);
				}
				
			}else{
				yield return new YieldError<PlayernameErrors?>(PlayernameErrors.LostValidRefreshToken);
			}
		}
		
		
		
		
		
		/// <summary>
		/// Registers the install if needed, then logs in with username and password (which logs out
		/// any current player first), then links the install to that account. Every ApiError is
		/// turned into a PlayernameErrors value by CheckErrors.
		/// </summary>
		private IEnumerator CoLoginAndLink(string username, string password){
			//Register install if we haven't
			if(! IsInstallRegistered){
				var registerInstall = RegisterInstall();
				yield return registerInstall;
				if(registerInstall.Error != null){
					// RegisterInstall already reports PlayernameErrors, so its error is passed
					// through without CheckErrors.
					yield return new YieldError<PlayernameErrors?>(registerInstall.Error);
					yield break;
				}
			}
			

			var login = LoginPlayer(username,password);
			yield return login;

			if (login.Error != null)
			{
				//Interpret error
				yield return CheckErrors(login.Error);
			}else{
			
				//Link if not linked yet or linked to another player name
				if (! IsLinkedToPlayerName || username != PlayerName)
				{
					// The comparison is an exact, case-sensitive string match: if "alice" is
					// stored and "bob" logs in, the install is relinked to "bob".
					if(username != PlayerName)
						Debug.LogWarning("Game already linked to other player! Relinking to new player name.");
					
					// The entry exists at this point because the successful password login just
					// cached its token under AccountsResource.
					var linkInstall = LinkInstallToPlayerName(_playerAccessTokens[AccountsResource], InstallUuid, InstallSecret);
					yield return linkInstall;
					if (linkInstall.Error != null)
					{
						//Interpret error
						yield return CheckErrors(linkInstall.Error);
					}
				}
			}
		}

		/// <summary>
		/// Registers the install if needed, makes sure there is an install access token, creates
		/// the account with that token, and then logs in with the same credentials. No link call
		/// follows, because CoCreatePlayerName stores the player uuid and name itself.
		/// </summary>
		private IEnumerator CoCreateAndLogin(string username, string password){
			//Register install if we haven't
			if(! IsInstallRegistered){
				var registerInstall = RegisterInstall();
				yield return registerInstall;
				if(registerInstall.Error != null){
					yield return new YieldError<PlayernameErrors?>(registerInstall.Error);
					yield break;
				}
			}
			if(! HasInstallAccessToken){
				var loginInstall = LoginInstall(InstallUuid, InstallSecret);
				yield return loginInstall;
				if(loginInstall.Error != null){
					yield return CheckErrors(loginInstall.Error);
					yield break;
				}
			}
			
			// If a creation is already in flight, CreatePlayer returns that request, and this
			// username and password are not sent.
			var createName = CreatePlayer(_installAccessToken,username,password);
			yield return createName;
			
			if (createName.Error != null)
			{
				//Interpret error
				yield return CheckErrors(createName.Error);
			}else{
				var login = LoginPlayer(username,password);
				yield return login;
				if (login.Error != null)
				{
					//Interpret error
					yield return CheckErrors(login.Error);
				}
			}

		}
		
		/// <summary>
		/// Checks run in this order: network errors first, then server errors, then the numeric
		/// ErrorCode cast to PlayernameErrors. The four known codes pass through unchanged. Any
		/// other code is logged and becomes GeneralError; for example, a code matching
		/// IncorrectPassword comes back as IncorrectPassword.
		/// </summary>
		private YieldError<PlayernameErrors?> CheckErrors(ApiError error){
			if(error.NoInternet){
				return new YieldError<PlayernameErrors?>(PlayernameErrors.NoInternet);
			}else if(error.ServerError){
				Debug.LogError("Server error:"+error.Error);
				return new YieldError<PlayernameErrors?>(PlayernameErrors.GeneralError);
			}else{
				switch((PlayernameErrors)error.ErrorCode){
					case PlayernameErrors.DuplicatePlayername:
						return new YieldError<PlayernameErrors?>((PlayernameErrors)error.ErrorCode);
					case PlayernameErrors.ProfanePlayername:
						return new YieldError<PlayernameErrors?>((PlayernameErrors)error.ErrorCode);
					case PlayernameErrors.PlayernameNotFound:
						return new YieldError<PlayernameErrors?>((PlayernameErrors)error.ErrorCode);
					case PlayernameErrors.IncorrectPassword:
						return new YieldError<PlayernameErrors?>((PlayernameErrors)error.ErrorCode);
					default:
						Debug.LogError ("Server returned unexpected error code ("+error.ErrorCode+"):" + error.Error);
						return new YieldError<PlayernameErrors?> (PlayernameErrors.GeneralError);
				}
			}
		}
		
		
		private CloudRequest<ApiError> LoginPlayer(string username, string password){
			return new CloudRequest<ApiError>(CoLoginPlayer(username,password));
		}
	
		
		private IEnumerator CoLoginPlayer(string username, string password){
		
			// Logging out before the attempt means a failed password login leaves no player logged
			// in, even if one was logged in before.
			if(IsPlayerLoggedIn){
				LogOutPlayer();
			}
			var scopes = "read-write";
			var login = OAuthRequest.LoginPassword(string.Format(_loginUrl,AccountsResource), username, password, scopes);
			yield return login;
			if(login.Result != null)
			{
				UpdateAccessTokenCache(AccountsResource, login.Result.AccessToken);
				RefreshToken = login.Result.RefreshToken;
			}
			else
			{
				// Unlike the refresh-token login, a failure here does not log out again, because
				// the logout already happened above.
				yield return new YieldError<ApiError>(login.Error);
			}
		}
		
		
		public CloudRequest<PlayernameErrors?> RegisterInstall()
		{
			// Only one registration coroutine runs at a time; repeat callers get the same request
			// back until its end clears the lock.
			if (_registeringLock == null) {
				_registeringLock = new CloudRequest<PlayernameErrors?> (CoRegisterInstall ());
			}
			return _registeringLock;
		}
		
		
		private IEnumerator CoRegisterInstall(){
			//Check if we have already got a registration
			if (IsInstallRegistered) {
				Debug.LogWarning("This install is allready registered. Doing nothing!");
			} else {
				// Posts the game id, device vendor id and device info. The response must be a JSON
				// object carrying "secret" and "sagId", which become the install secret and uuid.
				var url = string.Format (InstallsCall, _serverUrl);
				var postData = jsonInstall ();
				var req = ApiRequest.Post (url, postData, _buildVersion.ToString(), _quanoTroGameId);
				yield return req;
				if (req.Result != null) {
					var dataObject = req.Result.Data;
					if (dataObject.Type == JSONValueType.Object) {
						var data = dataObject.Obj;
						InstallSecret = data.GetString ("secret");
						InstallUuid = data.GetString ("sagId");
						_registeringLock = null;
					} else {
						Debug.LogError (url + " returned " + dataObject.Type + " but was expecting " + JSONValueType.Object);
						_registeringLock = null;
						yield return new YieldError<PlayernameErrors?> (PlayernameErrors.GeneralError);
					}
				} else if (!req.Error.NoInternet) {
					//Error handling
					Debug.LogError ("PlayernameController.CoRegisterInstall failed with: " + req.Error.Error);
					_registeringLock = null;
					yield return new YieldError<PlayernameErrors?> (PlayernameErrors.GeneralError);
				} else {
					Debug.LogWarning (string.Format ("PlayernameController.CoRegisterInstall failed with no internet: '{0}'", req.Error.Error));
					_registeringLock = null;
					yield return new YieldError<PlayernameErrors?> (PlayernameErrors.NoInternet);
				}
			}
		}
		
		public CloudRequest<PlayernameErrors?> CreatePlayerName(string username, string password){
			// Wraps the full register, install-login, create and log-in sequence; the request ends
			// with either no error or a PlayernameErrors value.
			return new CloudRequest<PlayernameErrors?> (CoCreateAndLogin (username, password));
		}
		
		public CloudRequest<PlayernameErrors?> LinkToPlayerName(string username, string password){
			// Wraps the register, log-in and link sequence for an existing account.
			return new CloudRequest<PlayernameErrors?> (CoLoginAndLink (username, password));
		}
		
		private CloudRequest<ApiError> LinkInstallToPlayerName(AccessToken playerAccessToken, string installUuid, string installSecret){
			return new CloudRequest<ApiError>(CoLinkInstallToPlayerName(playerAccessToken, installUuid, installSecret));
		}
		
		private IEnumerator CoLinkInstallToPlayerName(IAccessToken playerAccessToken, string installUuid, string installSecret){
			// The real token goes into the request URL; the error text further down is rebuilt
			// with "***" in its place.
			var url = string.Format(LinkInstallCall,_serverUrl, installUuid, playerAccessToken.Token);
			var postData = new JSONObject();
			postData.Add("install_secret", new JSONValue(installSecret));
			var req = ApiRequest.Post(url, new JSONValue(postData), _buildVersion.ToString(), _quanoTroGameId);
			yield return req;
			if(req.Result != null){
				var dataObject = req.Result.Data;
				if(dataObject.Type == JSONValueType.Object){
					var data = dataObject.Obj;
					// Missing fields default to empty strings, which leaves IsLinkedToPlayerName
					// false.
					PlayerUuid = JSONParse.StringField(data,"accountUuid",string.Empty);
					PlayerName = JSONParse.StringField(data,PlayerNameKey,string.Empty);
				}else{
					// The player uuid is cleared on any failed link, so the install no longer
					// reads as linked even if a name stays stored.
					PlayerUuid = string.Empty;
					var loggedRequest = string.Format(LinkInstallCall,_serverUrl, installUuid, "***");
					yield return new YieldError<ApiError>(new ApiError{ServerError=true,Error=loggedRequest + " returned " + dataObject.Type + " but was expecting " + JSONValueType.Object});
				}
			}else{
				PlayerUuid = string.Empty;
				yield return new YieldError<ApiError>(req.Error);
			}
				
			
		}
		
		
		private CloudRequest<ApiError> CreatePlayer(IAccessToken installAccessToken, string username, string password){
			if(_creatingPlayerLock == null){
				_creatingPlayerLock = new CloudRequest<ApiError>(CoCreatePlayerName(installAccessToken, username, password));
			}
			return _creatingPlayerLock;
		}
		
		
		private IEnumerator CoCreatePlayerName(IAccessToken installAccessToken, string username, string password){
			var url = string.Format(AccountsCall,_serverUrl, installAccessToken.Token);
			// The account is created with an empty email and the subscription flag set to false.
			var postData = jsonPlayer(username, password, string.Empty, false);
			var req = ApiRequest.Post(url, postData, _buildVersion.ToString(), _quanoTroGameId);
			yield return req;
			if(req.Result != null){
				var dataObject = req.Result.Data;
				var playerData = PlayerNameData.fromJson(dataObject);
				// A null from fromJson is treated as a response of the wrong shape and reported as
				// a server error.
				if(playerData != null){
					PlayerUuid = playerData.AccountUuid;
					PlayerName = playerData.Playername;
					_creatingPlayerLock = null;
				}else{
					_creatingPlayerLock = null;
					var loggedRequest = string.Format(AccountsCall,_serverUrl, "***");
					yield return new YieldError<ApiError>(new ApiError{ServerError=true,Error=loggedRequest + " returned " + dataObject.Type + " but was expecting " + JSONValueType.Object});
				}
			}else{
				_creatingPlayerLock = null;
				yield return new YieldError<ApiError>(req.Error);
			}
			
		}

		
		
		
		
		#region JSON OBJECT CONSTRUCTORS
		
		/// <summary>
		/// Builds the registration body: gameId, deviceVendorId, and a nested deviceInfo object.
		/// </summary>
		private JSONValue jsonInstall(){
			var obj = new JSONObject();
			obj.Add("gameId", new JSONValue(_quanoTroGameId));
			obj.Add("deviceVendorId", new JSONValue(DeviceVendorId));
			obj.Add("deviceInfo", jsonDeviceInfo());
			
			return new JSONValue(obj);
		}
		
		private JSONValue jsonPlayer(string username, string password, string email, bool aweber){
			var obj = new JSONObject();
			obj.Add("username", new JSONValue(username));
			obj.Add("email",new JSONValue(email));
			obj.Add("password", new JSONValue(password));
			obj.Add("aweberSubscription",new JSONValue(aweber));
			return new JSONValue(obj);
		}

		/// <summary>
		/// Reads platform, hardware model, operating system and device type from Unity's
		/// Application and SystemInfo, converting the enums to strings.
		/// </summary>
		private JSONValue jsonDeviceInfo(){
			var obj = new JSONObject();
			obj.Add("devicePlatform", new JSONValue(Application.platform.ToString()));
			obj.Add("deviceHardware", new JSONValue(SystemInfo.deviceModel));
			obj.Add("deviceOs",new JSONValue(SystemInfo.operatingSystem));
			obj.Add("deviceType",new JSONValue(SystemInfo.deviceType.ToString()));
			return new JSONValue(obj);
		}
		
		#endregion
		
		//caches a new token for the resource, and invalidates it if a different token was used for it before
		private void UpdateAccessTokenCache(string resource,AccessToken newToken){
			// The old token is invalidated only when its token string differs. A new token with
			// the same string replaces the cached object but leaves the old object valid.
			if(_playerAccessTokens.ContainsKey(resource)){
			 	if(newToken.Token != _playerAccessTokens[resource].Token)
					_playerAccessTokens[resource].Invalidate();
			}
			_playerAccessTokens[resource] = newToken;
		}
	}

}
