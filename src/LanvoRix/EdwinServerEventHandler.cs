/*
 * Takes comma-separated token lists from a server response and turns each token not seen before
 * into a tracking event. Seen tokens are kept in two lists inside a dictionary in player-lifecycle
 * storage, so each token is tracked at most once per player across calls. Adjust tokens also raise
 * two static events: one with the whole batch, and one for each newly seen token other than the
 * registered one. RatingRequestManager listens to the second event.
 */
namespace LanvoRix
{
	using UnityEngine;
	using System.Collections.Generic;
	using System.Linq;
	using System;

	using IXBERO.Storage;
	using IXBERO.Core;
	using IXBERO.Core.Utilities;
	using LanvoRix.Tracking;


	public static class EdwinServerEventHandler
	{
		private const string ClassStorageKey = "edwinserverEventStorage";

		private const string adjustKey = "adjust_key";

		private const string adwordsKey = "adwords_key";

		public class StorableStringList : StorableList<string>
		{
		}

		/// <summary>
		/// Creates and stores an empty list on first read, so a player with no saved list still
		/// gets a list.
		/// </summary>
		private static StorableStringList adjust_tokens_seen
		{
			get 
			{ 
				if(!_storage.ContainsKey(adjustKey))
					_storage[adjustKey] = new StorableStringList();
				return (StorableStringList)_storage[adjustKey]; 
			}
			set { _storage[adjustKey] = value; }
		}

		private static StorableStringList adwords_tokens_seen
		{
			get 
			{ 
				if(!_storage.ContainsKey(adwordsKey))
					_storage[adwordsKey] = new StorableStringList();
				return (StorableStringList)_storage[adwordsKey]; 
			}
			set { _storage[adwordsKey] = value; }
		}

		public static event Action<List<string>, string> RecievedEventTokens;
		private static void OnRecievedEventTokens(List<string> nonRegisteredTokens, string registeredToken)
		{
			Action<List<string>, string> handler = RecievedEventTokens;
			if (handler != null)
				handler(nonRegisteredTokens, registeredToken);
		}

		public static event Action<string> RecievedNewNonRegisteredEventToken;
		private static void OnRecievedNewNonRegisteredEventToken(string arg)
		{
			Action<string> handler = RecievedNewNonRegisteredEventToken;
			if (handler != null)
				handler(arg);
		}

		/// <summary>
		/// Logs an error and returns null when no IWebService is registered.
		/// </summary>
		private static IWebService webserviceProvider
		{
			get
			{
				IWebService serv = ServiceLocator.Find<IWebService>();
				if (serv == null)
				{
					Debug.LogError("ServiceLocator does not have an IWebService");
				}
				return serv;
			}
		}
		
		public static void HandleAdjust(string adjustTokens, string registeredEvent)
		{
			string[] tokens = adjustTokens.Split(',');

			// Raised before deduplication with every split token except the registered one.
			// Handlers therefore get the batch on every call, even when every token was seen
			// before.
			List<string> nonRegisteredTokens = tokens.Where(tok => !tok.Equals(registeredEvent)).ToList();
			OnRecievedEventTokens(nonRegisteredTokens, registeredEvent);
			// Example: with "a,b", registered "a" and nothing seen yet, both tokens are tracked
			// with the user's id and key, and only "b" raises the new-token event. Repeating the
			// same call tracks nothing.
			foreach(string tok in tokens)
			{			
				if(tok == string.Empty)
				{
					Debug.LogWarning("Edwin server sent empty adjust_tokens");
					continue;
				}

				if(!adjust_tokens_seen.Contains(tok))
				{
					adjust_tokens_seen.Add(tok);

					Trackers.Instance.Track(new EdwinServerEvent(webserviceProvider.UserId, webserviceProvider.UserKey, tok));

					// When no registered token is given, the first token ever stored gets no
					// new-token notification. New tokens seen after it still raise the event.
					if (registeredEvent == null)
					{
						Debug.LogError("Edwin server did not send a value for key 'adjust_registered_token'. Big problem; report to the server team immediately");

						// Still want to track event, but don't want OnRecievedNewNonRegisteredEventToken to come.
						if(adjust_tokens_seen.Count <= 1)
							continue;
					}

					if(tok.Equals(registeredEvent))
						continue;

					OnRecievedNewNonRegisteredEventToken(tok);
				}
			}
		}

		public static void HandleAdwords(string adwordsTokens)
		{
			string[] tokens = adwordsTokens.Split(',');

			foreach(string tok in tokens)
			{
				if(tok == string.Empty)
				{
					Debug.LogWarning("Edwin server sent empty adwords_tokens");
					continue;
				}
				
				// Each entry must split into exactly id and label. "x|y" tracks a conversion for
				// id x and label y, while "x" or "x|y|z" is logged and skipped.
				string[] adwords = tok.Split('|');
				if (adwords.Length != 2)
				{
					Debug.LogError(string.Format("Unable to parse Edwin server adwords tokens, input = \"{0}\"", adwordsTokens));
					continue;
				}
				
				if(!adwords_tokens_seen.Contains(tok))
				{
					adwords_tokens_seen.Add(tok);
					
					Trackers.Instance.Track(new EdwinServerEvent(adwords[0], adwords[1]));
				}
			}
		}

		private static Dictionary<string, object> _storage
		{
			get
			{
				return Storage.Get(StorageLifecycle.Player).GetDictionary(ClassStorageKey);
			}
		}
	}
}
