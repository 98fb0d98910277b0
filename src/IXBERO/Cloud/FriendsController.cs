/*
 * Keeps a player's friend, invite, block and sent-invite lists in a shared storage dictionary and
 * syncs them with a remote friends service. Each public action wraps a private coroutine in a
 * CloudRequest. The coroutine first renews the access token through the playername controller when
 * it has expired. It then formats a URL from the server address, the player's UUID and the token,
 * sends a GET or POST, turns a failed request into a FriendErrors value and updates the matching
 * local list. RefreshLists pulls all four lists, replaces the stored copies and raises
 * NewFriendEvent or NewInviteEvent for entries not seen before. All list state lives under the
 * current PlayerUuid, so it follows whichever player the playername controller reports.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Cloud.Extensions;

namespace IXBERO.Cloud {
	
    public class FriendsController : IFriendsController {

		/// <summary>
		/// Supplies PlayerName, PlayerUuid and new access tokens; every URL and storage lookup
		/// reads PlayerUuid from it at call time, not at construction.
		/// </summary>
		private IPlayernameController _playernameController;
        /// <summary>
        /// Dictionary supplied by the caller; this class stores one nested dictionary per player
        /// UUID in it and mutates the lists inside it in place.
        /// </summary>
        private Dictionary<string, object> _storage;

		private const string FriendResourceName = "friends";
		/// <summary>
		/// Base address for the URL templates below, each of which takes {0} this address, {1} the
		/// player UUID and {2} the access token.
		/// </summary>
		private const string ServerUrl = "https://friends.example";

		/// <summary>
		/// Token embedded in every request URL; each coroutine checks HasExpired before building
		/// its URL and replaces this field through CoGetAccessToken.
		/// </summary>
		private IAccessToken _accessToken = new AccessToken();

        public FriendsController(IPlayernameController playernameController, Dictionary<string, object> storage) {
            _playernameController = playernameController;
            _storage = storage;
        }

        public event Action<IList<IFriend>> NewFriendEvent;
        /// <summary>
        /// Raised only from CoRefreshLists, after the stored friends list has been replaced, so
        /// handlers that read Friends already see the new list.
        /// </summary>
        private void FireNewFriendEvent(IList<IFriend> newFriends) {
            if (NewFriendEvent != null) {
                NewFriendEvent(newFriends);
            }
        }

        public event Action<IList<IFriend>> NewInviteEvent;
        /// <summary>
        /// Raised only from CoRefreshLists, after the stored invites list has been replaced with
        /// the downloaded one.
        /// </summary>
        private void FireNewInviteEvent(IList<IFriend> newInvites) {
            if (NewInviteEvent != null) {
                NewInviteEvent(newInvites);
            }
        }
		
		public void StartUpdateLoop(Func<IDictionary<string, object>> getInfo) {
		}
		
		private const string UpdateInfoCall = "{0}/friends/{1}?access_token={2}";
        /// <summary>
        /// Fails early: info that Json.Encode cannot encode throws before any request, and a
        /// missing player name returns null instead of a CloudRequest, so callers must handle a
        /// null result.
        /// </summary>
        public CloudRequest<FriendErrors?> UpdateInfo(IDictionary<string, object> info) {
            //validate json
            if (Json.Encode(info) == null) {
                throw new Exception("UpdateInfo(IDictionary<string, object> info): info is not valid json.");
            }

            if (string.IsNullOrEmpty(_playernameController.PlayerName) || string.IsNullOrEmpty(_playernameController.PlayerName)) {
                Debug.LogWarning("Unable to update friend data! PlayernameController is not loged in yet.");
                return null;
            }
            return new CloudRequest<FriendErrors?>(CoUpdateInfo(info));
        }

		private const string InviteCall = "{0}/friends/{1}/invite?access_token={2}";
        /// <summary>
        /// When the coroutine finishes, the name is appended to the local invited list without a
        /// duplicate check.
        /// </summary>
        public CloudRequest<FriendErrors?> Invite(string friendName) {
            return new CloudRequest<FriendErrors?>(CoInvite(friendName));
        }
		
		private const string UnblockCall = "{0}/friends/{1}/unblock?access_token={2}";
        public CloudRequest<FriendErrors?> Unblock(string friendName) {
            return new CloudRequest<FriendErrors?>(CoUnblock(friendName));
        }

		/// <summary>
		/// Same template as UpdateInfoCall; refresh reads this route with a GET, while UpdateInfo
		/// POSTs to it.
		/// </summary>
		private const string FriendsCall = "{0}/friends/{1}?access_token={2}";
		private const string InvitesCall = "{0}/friends/{1}/requests?access_token={2}";
		private const string BlockedCall = "{0}/friends/{1}/blocked?access_token={2}";
		private const string InvitedCall = "{0}/friends/{1}/invited?access_token={2}";
        /// <summary>
        /// Downloads the four lists one after another on a single coroutine; see CoRefreshLists for
        /// the order and merge rules.
        /// </summary>
        public CloudRequest<FriendErrors?> RefreshLists() {
            return new CloudRequest<FriendErrors?>(CoRefreshLists());
        }

        /// <summary>
        /// Each entry is cast with as, so a stored entry that is not a string is yielded as null.
        /// </summary>
        public IEnumerable<string> BlockedPlayernames {
			get {
				foreach (var playername in blocked) {
					yield return playername as string;
				}
			}
		}
        /// <summary>
        /// Entries that are not Friend objects are skipped here, whereas Friends yields them as
        /// null.
        /// </summary>
        public IEnumerable<IFriend> Invites {
			get {
				foreach (var invite in invites) {
					var friend = invite as Friend;
					
					if (friend == null) {
                        continue;
                    }
					
					yield return friend;
				}
			}
		}
		
		/// <summary>
		/// Names the caller marked with MarkFriendKnown; this list is local only, and
		/// CoRefreshLists never replaces readInvites, so marks survive a refresh.
		/// </summary>
		public IEnumerable<string>  KnownFriends {
			get {
				foreach (var friend in readInvites) {
					var playername = friend as string;
					
					if (playername == null) {
                        continue;
                    }
					
					yield return playername;
				}
			}
		}
		
		// 'mark' invite as known
		public void MarkFriendKnown(string friendName) {
			// List.Add does not check for duplicates, so marking a name twice stores it twice, and
			// a single UnmarkFriendKnown call then leaves one copy.
			readInvites.Add(friendName);
		}
		
		// 'unmark' invite as known
		public void UnmarkFriendKnown(string friendName) {
			// Removes only the first matching entry; a name that is not present is ignored.
			readInvites.Remove(friendName);
		}
		
		private const string AcceptCall = "{0}/friends/{1}/accept?access_token={2}";
        /// <summary>
        /// On completion the friend is added to the local friends list and its invite is dropped;
        /// see CoAccept.
        /// </summary>
        public CloudRequest<FriendErrors?> Accept(IFriend friend) {
            return new CloudRequest<FriendErrors?>(CoAccept(friend));
        }
		private const string BlockCall = "{0}/friends/{1}/block?access_token={2}";
		/// <summary>
		/// On completion the friend's name, not the object, is appended to the blocked list.
		/// </summary>
		public CloudRequest<FriendErrors?> Block(IFriend friend) {
            return new CloudRequest<FriendErrors?>(CoBlock(friend));
        }
		
        /// <summary>
        /// Entries are cast with as, so a stored entry that is not a Friend is yielded as null.
        /// </summary>
        public IEnumerable<IFriend> Friends {
			get {
				foreach (var friend in friends) {
					yield return friend as Friend;
				}
			}
		}
		
        /// <summary>
        /// Names this player sent invites to, kept in step by Invite, RemoveInvite,
        /// RemoveAllInvites and RefreshLists.
        /// </summary>
        public IEnumerable<string>  Invited {
			get {
				foreach (var playername in invited) {
					yield return playername as string;
				}
			}
		}
		
		// remove invite
        public CloudRequest<FriendErrors?> RemoveInvite(IFriend friend) {
            // The local entry is matched by FriendName in the invited list, not by account UUID.
            return new CloudRequest<FriendErrors?>(CoRemoveInvite(friend));
        }
		
		// remove all invites as friend
		public CloudRequest<FriendErrors?> RemoveAllInvites() {
            // After the server call, the whole local invited list is cleared.
            return new CloudRequest<FriendErrors?>(CoRemoveAllInvites());
        }
		
		/// <summary>
		/// Creates the per-player dictionary on first use and overwrites any value under the UUID
		/// that is not a Dictionary&lt;string, object&gt;; a null PlayerUuid makes the Dictionary
		/// lookup throw ArgumentNullException.
		/// </summary>
		private Dictionary<string, object> PlayerStorage {
			get {
				if (!_storage.ContainsKey(_playernameController.PlayerUuid) || !(_storage[_playernameController.PlayerUuid] is Dictionary<string, object>)) {
                    _storage[_playernameController.PlayerUuid] = new Dictionary<string, object>();
				}
				
				return (Dictionary<string, object>) _storage[_playernameController.PlayerUuid];
			}
		}

		private const string InvitesKey = "invites";
		/// <summary>
		/// A missing or wrongly typed entry is replaced by an empty list. The getter returns the
		/// stored list itself, so Add and Remove on it change storage directly, while the setter
		/// swaps in a whole new list.
		/// </summary>
		private List<object> invites {
			get {
				if (!PlayerStorage.ContainsKey(InvitesKey) || !(PlayerStorage[InvitesKey] is List<object>)) {
                    PlayerStorage[InvitesKey] = new List<object>();
                }
				
				return (List<object>) PlayerStorage[InvitesKey];
			}
			set {
				PlayerStorage[InvitesKey] = value;
			}
		}
		
		private const string ReadInvitesKey = "readInvites";
		/// <summary>
		/// Same repair-and-return-live-list pattern as invites, for names marked known locally.
		/// </summary>
		private List<object> readInvites {
			get {
				if (!PlayerStorage.ContainsKey(ReadInvitesKey) || !(PlayerStorage[ReadInvitesKey] is List<object>)) {
                    PlayerStorage[ReadInvitesKey] = new List<object>();
                }
				
				return (List<object>) PlayerStorage[ReadInvitesKey];
			}
			set {
				PlayerStorage[ReadInvitesKey] = value;
			}
		}
		
		private const string LastUpdatedKey = "lastUpdated";
		/// <summary>
		/// Stored as DateTime ticks in a long; a missing or non-long value is reset to 0, which
		/// reads back as DateTime.MinValue.
		/// </summary>
		private DateTime LastUpdated {
			get {
				if (!PlayerStorage.ContainsKey(LastUpdatedKey) || !(PlayerStorage[LastUpdatedKey] is long)) {
                    PlayerStorage[LastUpdatedKey] = 0L;
                }
				
				return new DateTime((long) PlayerStorage[LastUpdatedKey]);
			}
		}
		
		private const string FriendsKey = "friends";
		/// <summary>
		/// Same pattern as invites; holds Friend objects after a refresh, which TypedList in
		/// CoRefreshLists relies on.
		/// </summary>
		private List<object> friends {
			get {
				if (!PlayerStorage.ContainsKey(FriendsKey) || !(PlayerStorage[FriendsKey] is List<object>)) {
                    PlayerStorage[FriendsKey] = new List<object>();
				}
				
				return (List<object>) PlayerStorage[FriendsKey];
			}
			set {
				PlayerStorage[FriendsKey] = value;
			}
		}
		
		private const string BlockedKey = "blocked";
		/// <summary>
		/// Same pattern as invites; holds plain name strings.
		/// </summary>
		private List<object> blocked {
			get {
				if (!PlayerStorage.ContainsKey(BlockedKey) || !(PlayerStorage[BlockedKey] is List<object>)) {
					PlayerStorage[BlockedKey] = new List<object>();
				}
				
				return (List<object>) PlayerStorage[BlockedKey];
			}
			set {
				PlayerStorage[BlockedKey] = value;
			}
		}
		
		private const string InvitedKey = "invited";
		/// <summary>
		/// Same pattern as invites; holds plain name strings.
		/// </summary>
		private List<object> invited {
			get {
				if (!PlayerStorage.ContainsKey(InvitedKey) || !(PlayerStorage[InvitedKey] is List<object>)) {
					PlayerStorage[InvitedKey] = new List<object>();
				}
				
				return (List<object>) PlayerStorage[InvitedKey];
			}
			set {
				PlayerStorage[InvitedKey] = value;
			}
		}

        /// <summary>
        /// Wraps the token coroutine in a CloudRequest so the other coroutines can yield it and
        /// then read its Error.
        /// </summary>
        private CloudRequest<FriendErrors?> GetAccessToken() {
            return new CloudRequest<FriendErrors?>(CoGetAccessToken());
        }

        private IEnumerator CoGetAccessToken() {
            // Does nothing while the current token is still valid.
            if (_accessToken.HasExpired) {
                // and get a new one
                var accessTokenRequest = _playernameController.RequestPlayerAccessToken(FriendResourceName);
                yield return accessTokenRequest;
                // A returned token is adopted only if it is non-null and not already expired;
                // otherwise the playername error is translated.
                if (accessTokenRequest.Result != null && !accessTokenRequest.Result.HasExpired) {
                    _accessToken = accessTokenRequest.Result;
                }
                else {
                    // get error
                    var playernameError = accessTokenRequest.Error.Value;

                    // Maps PlayernameErrors.NoInternet to FriendErrors.NoInternet and
                    // LostValidRefreshToken to LostRefreshToken; every other playername error
                    // becomes GeneralError.
                    switch (playernameError) {
                        case PlayernameErrors.NoInternet:
                            yield return new YieldError<FriendErrors?>(FriendErrors.NoInternet);
                            break;

                        case PlayernameErrors.LostValidRefreshToken:
                            yield return new YieldError<FriendErrors?>(FriendErrors.LostRefreshToken);
                            break;

                        default:
                            yield return new YieldError<FriendErrors?>(FriendErrors.GeneralError);
                            break;
                    }
                }
            }
        }

		private const string RemoveInviteCall = "{0}/friends/{1}/clear?access_token={2}";
        private IEnumerator CoRemoveInvite(IFriend friend) {
			// Renewal must come before the URL is built, because the URL embeds
			// _accessToken.Token.
			if (_accessToken.HasExpired) {
				var accessTokenR = GetAccessToken();
				yield return accessTokenR;
				if (accessTokenR.Error.HasValue) {
					yield return new YieldError<FriendErrors?>(accessTokenR.Error);
				}
			}
			
			var url = String.Format(RemoveInviteCall, ServerUrl, _playernameController.PlayerUuid, _accessToken.Token);
			
			var payload = new Dictionary<string, object>() {
				{"friendName", friend.FriendName}
			};
			
			var request = ApiRequest.Post(url, payload);
            yield return request;
            if (request.Error != null) {
                yield return FriendError(request.Error);
            }
			
			// Removes the first invited entry equal to the friend's name.
			invited.Remove(friend.FriendName);
		}
		
		private const string RemoveAllInvitesCall = "{0}/friends/{1}/requests/delete?access_token={2}";
        private IEnumerator CoRemoveAllInvites() {
			if (_accessToken.HasExpired) {
				var accessTokenR = GetAccessToken();
				yield return accessTokenR;
				if (accessTokenR.Error.HasValue) {
					yield return new YieldError<FriendErrors?>(accessTokenR.Error);
				}
			}
            
            var url = String.Format(RemoveAllInvitesCall, ServerUrl, _playernameController.PlayerUuid, _accessToken.Token);
            
            // Sends a GET with no payload, unlike RemoveInvite, which POSTs the single name.
            var request = ApiRequest.Get(url);
            yield return request;
            if (request.Error != null) {
                yield return FriendError(request.Error);
            }
            
            invited.Clear();
        }

        private IEnumerator CoUpdateInfo(IDictionary<string, object> json) {
            if (_accessToken.HasExpired) {
                var accessTokenR = GetAccessToken();
                yield return accessTokenR;
                if (accessTokenR.Error.HasValue) {
                    yield return new YieldError<FriendErrors?>(accessTokenR.Error);
                }
            }

            // The body has two keys: data holds the caller's info as given, and playername holds
            // the current player name.
            var payload = new Dictionary<string, object>() {
                { "data", json },
                { "playername", _playernameController.PlayerName }
            };

            var url = string.Format(UpdateInfoCall, ServerUrl, _playernameController.PlayerUuid, _accessToken.Token);

            var request = ApiRequest.Post(url, payload);
            yield return request;
            if (request.Error != null) {
                yield return FriendError(request.Error);
            }
        }

        private IEnumerator CoInvite(string friendName) {
            if (_accessToken.HasExpired) {
                var accessTokenR = GetAccessToken();
                yield return accessTokenR;
                if (accessTokenR.Error.HasValue) {
                    yield return new YieldError<FriendErrors?>(accessTokenR.Error);
                }
            }
            
			var url = String.Format(InviteCall, ServerUrl, _playernameController.PlayerUuid, _accessToken.Token);
			
			var payload = new Dictionary<string, object>() {
				{"friendName", friendName}
			};
			
			var request = ApiRequest.Post(url, payload);
            yield return request;
            if (request.Error != null) {
                yield return FriendError(request.Error);
            }
			
			// Appended without checking whether the name is already in the list.
			invited.Add(friendName);
        }

        private IEnumerator CoUnblock(string friendName) {
            if (_accessToken.HasExpired) {
                var accessTokenR = GetAccessToken();
                yield return accessTokenR;
                if (accessTokenR.Error.HasValue) {
                    yield return new YieldError<FriendErrors?>(accessTokenR.Error);
                }
            }
            
			var url = String.Format(UnblockCall, ServerUrl, _playernameController.PlayerUuid, _accessToken.Token);
			
			var payload = new Dictionary<string, object>() {
				{"friendName", friendName}
			};
			
			var request = ApiRequest.Post(url, payload);
            yield return request;
            if (request.Error != null) {
                yield return FriendError(request.Error);
            }
			
			// Removes the first blocked entry equal to the name; an absent name is ignored.
			blocked.Remove(friendName);
        }

        private IEnumerator CoAccept(IFriend friend) {
            if (_accessToken.HasExpired) {
                var accessTokenR = GetAccessToken();
                yield return accessTokenR;
                if (accessTokenR.Error.HasValue) {
                    yield return new YieldError<FriendErrors?>(accessTokenR.Error);
                }
            }
            
			var url = String.Format(AcceptCall, ServerUrl, _playernameController.PlayerUuid, _accessToken.Token);
			
			var payload = new Dictionary<string, object>() {
				{"friendName", friend.FriendName}
			};
			
			var request = ApiRequest.Post(url, payload);
            yield return request;
            if (request.Error != null) {
                yield return FriendError(request.Error);
            }
			
			// Appends the IFriend as given, then removes the invite whose AccountUuid matches.
			// Find returns null when none matches, so Remove then removes nothing unless the list
			// holds a null entry.
			friends.Add(friend);
			invites.Remove(invites.Find(f => ((IFriend)f).AccountUuid == friend.AccountUuid));
        }

        private IEnumerator CoBlock(IFriend friend) {
            if (_accessToken.HasExpired) {
                var accessTokenR = GetAccessToken();
                yield return accessTokenR;
                if (accessTokenR.Error.HasValue) {
                    yield return new YieldError<FriendErrors?>(accessTokenR.Error);
                }
            }
            
			var url = String.Format(BlockCall, ServerUrl, _playernameController.PlayerUuid, _accessToken.Token);
			
			var payload = new Dictionary<string, object>() {
				{"friendName", friend.FriendName}
			};
			
			var request = ApiRequest.Post(url, payload);
            yield return request;
            if (request.Error != null) {
                yield return FriendError(request.Error);
            }
			
			// Stores the name string, matching the string lists that refresh writes under
			// BlockedKey.
			blocked.Add(friend.FriendName);
        }

        private IEnumerator CoRefreshLists() {
            if (_accessToken.HasExpired) {
                var accessTokenR = GetAccessToken();
                yield return accessTokenR;
                if (accessTokenR.Error.HasValue) {
                    yield return new YieldError<FriendErrors?>(accessTokenR.Error);
                }
            }

            // First phase: the friends list, requested with a GET on the same route UpdateInfo
            // POSTs to.
            var friendsReq = ApiRequest.Get(String.Format(FriendsCall, ServerUrl, _playernameController.PlayerUuid, _accessToken.Token));
            yield return friendsReq;
			if (friendsReq.Result != null) {
				var success = false;
				// Json.Decode signals a parse failure through the success flag rather than an
				// exception; the response Data is turned into text first.
				var jfriends = Json.Decode(friendsReq.Result.Data.ToString(), ref success);
				if (success) {				
					// FriendsFromJson returns null when the friends key is missing or not a list,
					// and then the stored list is kept. An empty list, by contrast, replaces it.
					var tmpFriends = FriendsFromJson(jfriends, FriendsKey);
					if (tmpFriends != null) {
						// New entries are found against the old stored list before it is
						// overwritten; TypedList's cast requires every stored entry to be a
						// Friend.
						var onlyNewFriends = FindNew(TypedList<Friend>(friends), tmpFriends);
						friends = ObjectList(tmpFriends);
						if (onlyNewFriends.Count > 0) {
							FireNewFriendEvent( onlyNewFriends);
						}
					}
				}
				else {
					Debug.LogError(string.Format("Api call {0} return unexpected json!", FriendsCall));
					yield return new YieldError<FriendErrors?>(FriendErrors.GeneralError);
				}
			}
			else {
				yield return FriendError(friendsReq.Error);
			}

            // The response carries the invites under the key requests, while the local copy is
            // stored under invites.
            var invitesReq = ApiRequest.Get(String.Format(InvitesCall, ServerUrl, _playernameController.PlayerUuid, _accessToken.Token));
            yield return invitesReq;
			if (invitesReq.Result != null) {
				var success = false;
				var jinvites = Json.Decode(invitesReq.Result.Data.ToString(), ref success);
				if (success) {
					var tmpInvites = FriendsFromJson(jinvites, "requests");
					if (tmpInvites != null) {
						var onlyNewInvites = FindNew(TypedList<Friend>(invites), tmpInvites);
						invites = ObjectList(tmpInvites);
						if (onlyNewInvites.Count > 0) {
							FireNewInviteEvent(onlyNewInvites);
						}
					}
				}
				else {
                    Debug.LogError(string.Format("Api call {0} return unexpected json!", InvitesCall));
                    yield return new YieldError<FriendErrors?>(FriendErrors.GeneralError);
				}
			}
			else {
				yield return FriendError(invitesReq.Error);
			}

            // Blocked and invited come back as plain name strings, so they are replaced wholesale
            // and raise no events.
            var blockedReq = ApiRequest.Get(String.Format(BlockedCall, ServerUrl, _playernameController.PlayerUuid, _accessToken.Token));
            yield return blockedReq;
			if (blockedReq.Result != null) {
				var success = false;
				var jblocked = Json.Decode(blockedReq.Result.Data.ToString(), ref success);
				if (success) {
					var tmpBlocked = FriendNameFromJson(jblocked, BlockedKey);
					if (tmpBlocked != null) {
						blocked = ObjectList(tmpBlocked);
					}
				}
				else {
                    Debug.LogError(string.Format("Api call {0} return unexpected json!", BlockedCall));
                    yield return new YieldError<FriendErrors?>(FriendErrors.GeneralError);
				}
			}
			else {
				yield return FriendError(blockedReq.Error);
			}

            var invitedReq = ApiRequest.Get(String.Format(InvitedCall, ServerUrl, _playernameController.PlayerUuid, _accessToken.Token));
            yield return invitedReq;
			if (invitedReq.Result != null) {
				var success = false;
				var jinvited = Json.Decode(invitedReq.Result.Data.ToString(), ref success);
				if (success) {
					var tmpInvited = FriendNameFromJson(jinvited, InvitedKey);
					if (tmpInvited != null) {
						invited = ObjectList(tmpInvited);
					}
				}
				else {
                    Debug.LogError(string.Format("Api call {0} return unexpected json!", InvitedCall));
                    yield return new YieldError<FriendErrors?>(FriendErrors.GeneralError);
				}
			}
			else {
				yield return FriendError(invitedReq.Error);
			}
		}
		
		/// <summary>
		/// NoInternet maps straight to FriendErrors.NoInternet with no logging. Any other failure
		/// logs a warning, plus an error first when ServerError is set, and maps to GeneralError.
		/// </summary>
		private YieldError<FriendErrors?> FriendError(ApiError error) {
			if (error.NoInternet) {
				return new YieldError<FriendErrors?>(FriendErrors.NoInternet);
			}
			
			if (error.ServerError) {
				Debug.LogError("Server error in FriendsController: " + error.Error);
			}
			
			Debug.LogWarning("Api call failed in FriendsController: " + error.Error);
			return new YieldError<FriendErrors?>(FriendErrors.GeneralError);
		}
		
		/// <summary>
		/// Compares by AccountUuid, and only when the new list is longer. For old [A,B] and new
		/// [A,B,C] it returns [C]; for old [A,B] and new [A,C] the counts are equal, so it returns
		/// an empty list.
		/// </summary>
		private List<IFriend> FindNew(List<Friend> oldFriends, List<Friend> friends) {
			var newFriends = new List<IFriend>();
            if (friends.Count > oldFriends.Count) {
                var oldUuids = new List<string>();
                foreach (var f in oldFriends) {
                    oldUuids.Add(f.AccountUuid);
                }
                foreach (var f in friends) {
                    if (!oldUuids.Contains(f.AccountUuid)) {
                        newFriends.Add(f);
                    }
                }
            }
			return newFriends;
		}
		
		/// <summary>
		/// Copies each item into a List&lt;object&gt;, the shape stored in PlayerStorage.
		/// </summary>
		private List<object> ObjectList<T>(List<T> tl) {
			var ol = new List<object>();
			foreach (var item in tl) {
				ol.Add(item);
			}
			return ol;
		}
		
		/// <summary>
		/// Casts every item to T; an item of another type throws InvalidCastException.
		/// </summary>
		private List<T> TypedList<T>(List<object> ol) {
			var tl = new List<T>();
			foreach (var item in ol) {
				tl.Add((T)item);
			}
			return tl;
		}
		
		/// <summary>
		/// Needs a dictionary with a non-empty accountUuid, otherwise it returns null. playerName
		/// may be null, and a missing data field becomes an empty game-info map.
		/// </summary>
		private Friend FriendFromJson(object jsonValue) {
			if (jsonValue is Dictionary<string, object>) {
				var jsonDict = (Dictionary<string, object>) jsonValue;
				
                var accountUuid = jsonDict.GetString("accountUuid", null);
                var playerName = jsonDict.GetString("playerName", null);
                var gameInfo = GameInfoListFromJson(jsonDict.Get("data", new Dictionary<string, object>()));

                if (!string.IsNullOrEmpty(accountUuid)) {
                    return new Friend(accountUuid, playerName, gameInfo);
                }
			}
			return null;
		}

        /// <summary>
        /// Keys the result by the JSON key of each entry; values that GameInfoFromJson rejects are
        /// left out.
        /// </summary>
        private IDictionary<string, GameInfo> GameInfoListFromJson(object jsonValue) {
            var gameInfoList = new Dictionary<string, GameInfo>();
            if (jsonValue is Dictionary<string, object>) {
                var jsonDict = (Dictionary<string, object>)jsonValue;
                foreach(var keyValue in jsonDict) {
                    var gameInfo = GameInfoFromJson(keyValue.Value);
                    if (gameInfo != null) { gameInfoList.Add(keyValue.Key, gameInfo); }
                }
            }
            return gameInfoList;
        }

        /// <summary>
        /// Returns null unless the value is a dictionary; gameName may be null and a missing
        /// gameData becomes an empty dictionary.
        /// </summary>
        private GameInfo GameInfoFromJson(object jsonValue) {
            if (jsonValue is Dictionary<string, object>) {
                var jsonDict = (Dictionary<string, object>)jsonValue;

                var gameName = jsonDict.GetString("gameName", null);
                var gameData = (IDictionary<string, object>)jsonDict.Get("gameData", new Dictionary<string, object>());

                return new GameInfo(gameName, gameData);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the JSON is not an object or listName is missing or not a list;
        /// otherwise it returns a list, possibly empty, of the entries that parse into a Friend.
        /// </summary>
        private List<Friend> FriendsFromJson(object json, string listName) {
            if (json is Dictionary<string, object>) {
                var jsonDict = (Dictionary<string, object>)json;
                if (jsonDict.ContainsKey(listName) && jsonDict[listName] is List<object>) {
                    var friends = new List<Friend>();
                    foreach (var jsonValue in (List<object>)jsonDict[listName]) {
                        var friend = FriendFromJson(jsonValue);
                        if (friend != null) { friends.Add(friend); }
                    }
                    return friends;
                }
            }
            return null;
        }

        /// <summary>
        /// Same null-versus-list rule as FriendsFromJson, but it keeps only string entries and
        /// skips all others.
        /// </summary>
        private List<string> FriendNameFromJson(object json, string listName) {
            if (json is Dictionary<string, object>) {
                var jsonDict = (Dictionary<string, object>)json;
                if (jsonDict.ContainsKey(listName) && jsonDict[listName] is List<object>) {
                    var friends = new List<string>();
                    foreach (var jsonValue in (List<object>)jsonDict[listName]) {
                        if (jsonValue is string) {
                            friends.Add((string)jsonValue);
                        }
                    }
                    return friends;
                }
            }
            return null;
        }
    }
}
