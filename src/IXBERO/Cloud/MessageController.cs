/*
 * Wraps a remote message service for the current player: each public method hands an iterator
 * coroutine to a CloudRequest, which the caller then drives. Each coroutine first fetches a new
 * player access token through the playername controller when the stored one has expired. It then
 * formats a URL from the service address, the player and install ids and the token, and issues a
 * GET or POST through ApiRequest with the build version and game id. Outcomes are reported by
 * yielding YieldResult or YieldError values, with request failures mapped to NoInternet,
 * GeneralError or, for updates, ConcurrencyError. The token field is shared by all calls, so a
 * token fetched by one request is reused by later ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IXBERO.Cloud {
	public class MessageController : IMessageController {
		const string MessageResourceName = "messages";
		/// <summary>
		/// These are String.Format templates, so placeholder order matters: inbox and mark-as-read
		/// put the install id before the player id, while update and get put the player id before
		/// the install id.
		/// </summary>
		const string AccountInboxCall = "{0}/messages/inbox/{1}/player/{2}?access_token={3}";
		const string MarkAsReadCall = "{0}/messages/read/{1}/player/{2}?access_token={3}";
		const string SendMessageCall = "{0}/messages/send?access_token={1}";
		const string UpdateMessageCall = "{0}/messages/player/{1}/install/{2}/message/{3}?access_token={4}";
		const string GetMessageCall = "{0}/messages/player/{1}/install/{2}/message/{3}?access_token={4}";
		const string AccountInboxCallWithTag = "{0}/messages/inbox/{1}/player/{2}/tag/{3}?access_token={4}";
		/// <summary>
		/// Base address inserted as placeholder {0} in every template.
		/// </summary>
		const string ServerUrl = "https://messages.game-backend.example";

		IPlayernameController _playernames;
		string _quanoTroGameId;
		string _buildVersion;
		/// <summary>
		/// Starts as a fresh AccessToken and is replaced whenever a coroutine fetches a new one;
		/// every request reads its Token while building the URL.
		/// </summary>
		IAccessToken _playerAccessToken;
		public MessageController(IPlayernameController playernames, string quanoTroGameId, int buildVersion) {
			_playerAccessToken = new AccessToken();
			_playernames = playernames;
			_quanoTroGameId = quanoTroGameId;
			// Kept as a string because it is passed unchanged to every ApiRequest call, so a build
			// version of 42 is sent as "42".
			_buildVersion = buildVersion.ToString();
		}

		public CloudRequest<List<IReceivedMessage>, MessageErrors?> Inbox() {
			// The empty tag makes CoAccountInbox keep the untagged inbox URL.
			return new CloudRequest<List<IReceivedMessage>, MessageErrors?>(CoAccountInbox(string.Empty));
		}

		public CloudRequest<List<IReceivedMessage>, MessageErrors?> Inbox(string messageType) {
			// A null or empty messageType also falls back to the untagged inbox URL.
			return new CloudRequest<List<IReceivedMessage>, MessageErrors?>(CoAccountInbox(messageType));
		}

		public CloudRequest<MessageErrors?> MarkAsRead(IReceivedMessage message) {
			return new CloudRequest<MessageErrors?>(CoMarkAsRead(message));
		}

		public CloudRequest<MessageErrors?> SendMessage(Message message) {
			return new CloudRequest<MessageErrors?>(CoSendMessage(message));
		}
		public CloudRequest<MessageErrors?> UpdateMessage(IReceivedMessage message, IDictionary<string, object> updatedData) {
			return new CloudRequest<MessageErrors?>(CoUpdateMessage(message, updatedData));
		}
		public CloudRequest<IReceivedMessage, MessageErrors?> GetMessage(IReceivedMessage message) {
			return new CloudRequest<IReceivedMessage, MessageErrors?>(CoGetMessage(message));
		}

		/// <summary>
		/// Posts changed fields of a received message; on success it yields nothing further, and on
		/// failure it yields a YieldError.
		/// </summary>
		IEnumerator CoUpdateMessage(IReceivedMessage message, IDictionary<string, object> updatedData)
		{
			// Login if necessary.
			if (_playerAccessToken.HasExpired) {
				// The token is requested for the "messages" resource, and the request is yielded
				// so the runner waits for it before the code below reads Result.
				var acReq = _playernames.RequestPlayerAccessToken(MessageResourceName);
				yield return acReq;
				if (acReq.Result != null) {
					_playerAccessToken = acReq.Result;
				}
				else {
					// Playername failures are translated into message errors: NoInternet stays
					// NoInternet, a lost refresh token becomes PlayernamesNotLoggedIn, and
					// anything else becomes GeneralError.
					switch (acReq.Error.Value) {
					case PlayernameErrors.NoInternet:
						yield return new YieldError<MessageErrors?>(MessageErrors.NoInternet);
						break;
					case PlayernameErrors.LostValidRefreshToken:
						yield return new YieldError<MessageErrors?>(MessageErrors.PlayernamesNotLoggedIn);
						break;
					default:
						yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
						break;
					}
				}
			}

			var updateMessageUrl = String.Format(UpdateMessageCall, ServerUrl, _playernames.PlayerUuid, _playernames.InstallUuid, message.MessageUuid, _playerAccessToken.Token);
			// The encoded string only checks that updatedData can be serialized; the body below
			// carries the dictionary itself, not this string.
			var updateMessageJson = Json.Encode(updatedData);
			if (updateMessageJson == null) {
				Debug.LogError("IMessageController.UpdateMessage was called with invalid json!");
				yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
			}

			// The body pairs the message's current Version with the new data and an 8-character
			// random hash from randomChars.
			var jsonData = new Dictionary<string, object>() {
				{"version", message.Version},
				{"data", updatedData},
				{"hash", randomChars()}
			};

			var apiCall = ApiRequest.Post(updateMessageUrl, jsonData, _buildVersion, _quanoTroGameId);
			yield return apiCall;
			if (apiCall.Error != null) {
				if (apiCall.Error.NoInternet) {
					yield return new YieldError<MessageErrors?>(MessageErrors.NoInternet);
				}
				else if (apiCall.Error.ServerError) {
					Debug.LogError("Server error in MessageController: " + apiCall.Error.Error);
					yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
				}
				else if (apiCall.Error.ErrorCode == 807) { 
					// Concurrency. Out of range version number; Stale Version.
					yield return new YieldError<MessageErrors?>(MessageErrors.ConcurrencyError);
				} else {
					Debug.LogWarning("Api call failed in FriendsController: " + apiCall.Error.Error);
					yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
				}
				// Stops the coroutine after whichever error was yielded above.
				yield break;
			}
		}

		/// <summary>
		/// Fetches one message by its uuid and yields a newly built ReceivedMessage; unlike the
		/// other coroutines, this one is public.
		/// </summary>
		public IEnumerator CoGetMessage(IReceivedMessage message)
		{
			// Login if necessary.
			if (_playerAccessToken.HasExpired) {
				var acReq = _playernames.RequestPlayerAccessToken(MessageResourceName);
				yield return acReq;
				if (acReq.Result != null) {
					_playerAccessToken = acReq.Result;
				}
				else {
					switch (acReq.Error.Value) {
					case PlayernameErrors.NoInternet:
						yield return new YieldError<MessageErrors?>(MessageErrors.NoInternet);
						break;
					case PlayernameErrors.LostValidRefreshToken:
						yield return new YieldError<MessageErrors?>(MessageErrors.PlayernamesNotLoggedIn);
						break;
					default:
						yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
						break;
					}
				}
			}

			var url = String.Format(GetMessageCall, ServerUrl, _playernames.PlayerUuid, _playernames.InstallUuid, message.MessageUuid, _playerAccessToken.Token);

			var apiCall = ApiRequest.Get(url, _buildVersion, _quanoTroGameId);
			yield return apiCall;
			if (apiCall.Result != null) {
				var success=false;
				// The response data is turned back into a string and decoded; success stays false
				// when parsing fails.
				var msg = Json.Decode(apiCall.Result.Data.ToString(),ref success);
				if (success) {
					// A null from FromJson is handled like undecodable JSON: logged and reported
					// as GeneralError.
					var receivedMessage = ReceivedMessage.FromJson(msg);
					if (receivedMessage != null) {
						yield return new YieldResult<IReceivedMessage>(receivedMessage);
					}
					else {
						Debug.LogError(String.Format("Api call {0} return unexpected json!", GetMessageCall));
						yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
					}
				}
				else {
					Debug.LogError(String.Format("Api call {0} return unexpected json!", GetMessageCall));
					yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
				}
				yield break;
			}
			// Reached only when Result is null, so the request's Error is read here without a null
			// check.
			if (apiCall.Error.NoInternet) {
				yield return new YieldError<MessageErrors?>(MessageErrors.NoInternet);
			}
			else if (apiCall.Error.ServerError) {
				Debug.LogError("Server error in MessageController: " + apiCall.Error.Error);
				yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
			} else {
				Debug.LogWarning("Api call failed in FriendsController: " + apiCall.Error.Error);
				yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
			}
		}
		/// <summary>
		/// Lists the player's inbox, optionally limited to one tag; the response must be a JSON
		/// object whose "playerMessages" entry holds the message array.
		/// </summary>
		IEnumerator CoAccountInbox(string messageType = "")
		{
			// Login if necessary.
			if (_playerAccessToken.HasExpired) {
				var acReq = _playernames.RequestPlayerAccessToken(MessageResourceName);
				yield return acReq;
				if (acReq.Result != null) {
					_playerAccessToken = acReq.Result;
				}
				else {
					switch (acReq.Error.Value) {
					case PlayernameErrors.NoInternet:
						yield return new YieldError<MessageErrors?>(MessageErrors.NoInternet);
						break;
					case PlayernameErrors.LostValidRefreshToken:
						yield return new YieldError<MessageErrors?>(MessageErrors.PlayernamesNotLoggedIn);
						break;
					default:
						yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
						break;
					}
				}
			}

			var inboxAddress = String.Format(AccountInboxCall, ServerUrl, _playernames.InstallUuid, _playernames.PlayerUuid, _playerAccessToken.Token);
			if (!String.IsNullOrEmpty(messageType)) {
				// For example, a messageType of "gift" is inserted as placeholder {3}, giving a
				// path ending in "/tag/gift" before the token.
				inboxAddress = String.Format(AccountInboxCallWithTag, ServerUrl, _playernames.InstallUuid, _playernames.PlayerUuid, messageType, _playerAccessToken.Token);
			}

			var apiCall = ApiRequest.Get(inboxAddress, _buildVersion, _quanoTroGameId);
			yield return apiCall;
			if (apiCall.Result != null) {
				var success=false;
				var outer = Json.Decode(apiCall.Result.Data.ToString(),ref success);
				// A top level that decodes to anything other than an object, such as an array,
				// fails this check and is reported as GeneralError.
				if (success && outer is Dictionary<string, object>) {
					var outerDictionary=(Dictionary<string, object>)outer;
					if (outerDictionary.ContainsKey("playerMessages")) {
						// Null here means "playerMessages" was present but not a list.
						var inbox = MessagesFromJson(outerDictionary["playerMessages"]);
						if (inbox != null) {
							yield return new YieldResult<List<IReceivedMessage>>(inbox);
						} else {
							Debug.LogError(String.Format("Api call {0} return unexpected json!", AccountInboxCall));
							yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
						}
					} else {
						Debug.LogError(String.Format("Api call {0} return unexpected json!", AccountInboxCall));
						yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
					}
				} else {
					Debug.LogError(String.Format("Api call {0} return unexpected json!", AccountInboxCall));
					yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
				}
				yield break;
			} else {
				// Only NoInternet ends early; server and other failures differ just in log level
				// and both fall through to a single GeneralError.
				if (apiCall.Error.NoInternet) {
					yield return new YieldError<MessageErrors?>(MessageErrors.NoInternet);
					yield break;
				}
				else if (apiCall.Error.ServerError) {
					Debug.LogError("Server error in MessageController: " + apiCall.Error.Error);
				}
				else {
					Debug.LogWarning("Api call failed in FriendsController: " + apiCall.Error.Error);
				}
				yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
			}
		}

		/// <summary>
		/// Marks one message as read by posting its uuid in the body; the URL carries the install
		/// id before the player id.
		/// </summary>
		IEnumerator CoMarkAsRead(IReceivedMessage message)
		{
			// Login if necessary.
			if (_playerAccessToken.HasExpired) {
				var acReq = _playernames.RequestPlayerAccessToken(MessageResourceName);
				yield return acReq;
				if (acReq.Result != null) {
					_playerAccessToken = acReq.Result;
				}
				else {
					switch (acReq.Error.Value) {
					case PlayernameErrors.NoInternet:
						yield return new YieldError<MessageErrors?>(MessageErrors.NoInternet);
						break;
					case PlayernameErrors.LostValidRefreshToken:
						yield return new YieldError<MessageErrors?>(MessageErrors.PlayernamesNotLoggedIn);
						break;
					default:
						yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
						break;
					}
				}
			}

			// Unlike the update and get templates, this URL has no message uuid in the path, so
			// the uuid travels only in the body.
			var markAsReadUrl = String.Format(MarkAsReadCall, ServerUrl, _playernames.InstallUuid, _playernames.PlayerUuid, _playerAccessToken.Token);
			var jsonData = new Dictionary<string, object>() {
				{"messageUuid", message.MessageUuid }
			};
			var apiCall = ApiRequest.Post(markAsReadUrl, jsonData, _buildVersion, _quanoTroGameId);
			yield return apiCall;
			if (apiCall.Error != null) {
				if (apiCall.Error.NoInternet) {
					yield return new YieldError<MessageErrors?>(MessageErrors.NoInternet);
					yield break;
				}
				if (apiCall.Error.ServerError) {
					Debug.LogError("Server error in MessageController: " + apiCall.Error.Error);
				}
				else {
					Debug.LogWarning("Api call failed in FriendsController: " + apiCall.Error.Error);
				}
				yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
			}
		}

		/// <summary>
		/// Sends a message from the current player: the sender ids come from the playername
		/// controller, while the recipient, type and data come from the Message.
		/// </summary>
		IEnumerator CoSendMessage(Message message)
		{
			// Login if necessary.
			if (_playerAccessToken.HasExpired) {
				var acReq = _playernames.RequestPlayerAccessToken(MessageResourceName);
				yield return acReq;
				if (acReq.Result != null) {
					_playerAccessToken = acReq.Result;
				}
				else {
					switch (acReq.Error.Value) {
					case PlayernameErrors.NoInternet:
						yield return new YieldError<MessageErrors?>(MessageErrors.NoInternet);
						break;
					case PlayernameErrors.LostValidRefreshToken:
						yield return new YieldError<MessageErrors?>(MessageErrors.PlayernamesNotLoggedIn);
						break;
					default:
						yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
						break;
					}
				}
			}
			
			// Only the token goes into this URL; all sender and recipient ids are sent in the body
			// instead.
			var sendMessageUrl = string.Format(SendMessageCall, ServerUrl, _playerAccessToken.Token);
			var jsonData = new Dictionary<string, object>() {
				{"data", message.Data},
				{"fromAccountUuid", _playernames.PlayerUuid},
				{"fromInstallUuid", _playernames.InstallUuid},
				{"toAccountUuid", message.ToAccountUuid},
				{"messageType", message.MessageType}
			};
			var apiCall = ApiRequest.Post(sendMessageUrl, jsonData, _buildVersion, _quanoTroGameId);
			yield return apiCall;
			if (apiCall.Error != null) {
				if (apiCall.Error.NoInternet) {
					yield return new YieldError<MessageErrors?>(MessageErrors.NoInternet);
					yield break;
				}
				if (apiCall.Error.ServerError) {
					Debug.LogError("Server error in MessageController: " + apiCall.Error.Error);
				}
				else {
					Debug.LogWarning("Api call failed in MessageController: " + apiCall.Error.Error);
				}
				yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
			}
		}

		/// <summary>
		/// Builds 8 characters, each picked uniformly from the 62 letters and digits, for example
		/// "aZ3k9QbX"; its only use here is the hash field of update bodies.
		/// </summary>
		static string randomChars() {
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			var stringChars = new char[8];
			var random = new System.Random();

			for (int i = 0; i < stringChars.Length; i++) {
				stringChars[i] = chars[random.Next(chars.Length)];
			}

			return new string(stringChars);
		}

		/// <summary>
		/// The getter logs a warning and returns a new empty list on every read, and the private
		/// setter discards its value.
		/// </summary>
		public List<IReceivedMessage> AccountMessages { 
			get {
				Debug.LogWarning ("TODO. MessageController.AccountMessages not yet done!");
				return new List<IReceivedMessage> ();
			} 
			private set {
			}
		}

		/// <summary>
		/// Converts a decoded JSON array into messages, dropping entries FromJson rejects; three
		/// entries with one rejected give a list of two. It returns null when the input is not a
		/// List&lt;object&gt;, which the inbox coroutine reports as unexpected JSON.
		/// </summary>
		List<IReceivedMessage> MessagesFromJson(object json) {
			var jsonList = json as List<object>;
			if (jsonList != null) {
				var messages = new List<IReceivedMessage> ();
				foreach (var o in jsonList) {
					var message = ReceivedMessage.FromJson(o);
					if (message != null) {
						messages.Add(message);
					}
				}
				return messages;
			}
			return null;
		}
	}
}
