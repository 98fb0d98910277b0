/*
 * Decides when to ask the player for a rating, keeping its state in player-lifecycle storage.
 * NotifyInterestingEvent starts an attempt on the supplied MonoBehaviour, but only when the player
 * is flagged as interested, has not been asked in the last seven days, has played at least a
 * minute this run, and has not rated. The attempt waits a random delay, then polls until the
 * subclass says the moment is convenient, and calls ShowRatingRequestPopup. A yes opens the native
 * rating screen and records the build version. The interest flag is set by new event tokens from
 * EdwinServerEventHandler.
 */
namespace LanvoRix
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using IXBERO.Core;
	using IXBERO.Storage;

	public abstract class RatingRequestManager : IRatingRequestManager
	{
		private const int MinimalUserSessionLengthForPopupMinutes = 1;
		private const int MinimumWaitTimeForPopupAfterInteresingEventSeconds = 2;
		private const int MaximumWaitTimeForPopupAfterInteresingEventSeconds = 8;
		private const int TryShowPopupDurationSeconds = 30;
		private const int DaysAfterRatingDismissalToShowNewPopup = 7;
		private const string LastShownKey = "LastShown_persistentkey";
		private const string UserInterestingForReviewKey = "UserInterestingForReview_persistentkey";
		private const string LastVersionReviewedKey = "LastVersionReviewed_persistentkey";
		private const string NewAdjustEventAfterLastReviewRequestKey = "NewAdjustEventAfterLastReviewRequestKey_persistentkey";
		private const StorageLifecycle LocalStorageLifecycle = StorageLifecycle.Player;

		private IEnumerator _getRatedCoroutine;
		private MonoBehaviour _anyMB;
		private INativeBindings _nativeBindings;
		protected Messenger _messenger;
		private string _appID;
		private int _buildVersion;

		/// <summary>
		/// Subscribes to EdwinServerEventHandler's new-token event before storing the arguments;
		/// the finalizer removes that handler.
		/// </summary>
		public RatingRequestManager(MonoBehaviour anyMonoBehaviour, INativeBindings nativeBindings, Messenger messenger, string appID, int buildVersion)
		{
			InitializeInternalVariables();
			_anyMB = anyMonoBehaviour;
			_nativeBindings = nativeBindings;
			_appID = appID;
			_buildVersion = buildVersion;
			_messenger = messenger;
		}

		~RatingRequestManager()
		{
			EdwinServerEventHandler.RecievedNewNonRegisteredEventToken -= HandleRecievedNewEventToken;
		}

		protected abstract bool IsRatingRequestPopupConvenient { get; }

		protected abstract void ShowRatingRequestPopup(Action<bool> answerCallback);

		/// <summary>
		/// Stored as text. A player with no saved value gets tick zero, which lies far enough in
		/// the past that the seven-day cooldown does not block.
		/// </summary>
		private DateTime LastShown
		{
			get
			{
				Dictionary<string, object> root = Storage.Get(LocalStorageLifecycle).Root;
				if (root.ContainsKey(LastShownKey))
				{
					return DateTime.Parse((string)root[LastShownKey]);
				}
				return new DateTime(0L);
			}
			set { Storage.Get(LocalStorageLifecycle).Root[LastShownKey] = value.ToString(); }
		}

		private bool MayShowReviewPopup
		{
			get { return UserInterestingForReview && !ReviewPopupHasBeenShownLately && UserSessionLongEnough && !UserHasReviewed; }
		}

		private bool UserSessionLongEnough
		{
			// realtimeSinceStartup counts seconds from app launch, so the minimum is 1 × 60 = 60
			// seconds of the current run.
			get { return Time.realtimeSinceStartup >= MinimalUserSessionLengthForPopupMinutes * 60f; }
		}

		private bool ReviewPopupHasBeenShownLately
		{
			get { return DateTime.UtcNow < LastShown + TimeSpan.FromDays(DaysAfterRatingDismissalToShowNewPopup); }
		}

		public bool UserInterestingForReview
		{
			get
			{
				Dictionary<string, object> root = Storage.Get(LocalStorageLifecycle).Root;
				return root.ContainsKey(UserInterestingForReviewKey) && (bool)root[UserInterestingForReviewKey];
			}
			set { Storage.Get(LocalStorageLifecycle).Root[UserInterestingForReviewKey] = value; }
		}

		private bool NewAdjustEventAfterLastReviewRequest
		{
			get
			{
				Dictionary<string, object> root = Storage.Get(LocalStorageLifecycle).Root;
				return root.ContainsKey(NewAdjustEventAfterLastReviewRequestKey) && (bool)root[NewAdjustEventAfterLastReviewRequestKey];
			}
			set { Storage.Get(LocalStorageLifecycle).Root[NewAdjustEventAfterLastReviewRequestKey] = value; }
		}

		private int LastVersionReviewed
		{
			get
			{
				Dictionary<string, object> root = Storage.Get(LocalStorageLifecycle).Root;
				if (root.ContainsKey(LastVersionReviewedKey))
				{
					return (int)root[LastVersionReviewedKey];
				}
				return 0;
			}
			set { Storage.Get(LocalStorageLifecycle).Root[LastVersionReviewedKey] = value; }
		}

		/// <summary>
		/// Any nonzero stored build version counts, so after one rating the popup is not offered
		/// again while that value stays stored.
		/// </summary>
		public bool UserHasReviewed
		{
			get { return LastVersionReviewed != 0; }
		}

		private void InitializeInternalVariables()
		{
			_getRatedCoroutine = null;
			EdwinServerEventHandler.RecievedNewNonRegisteredEventToken += HandleRecievedNewEventToken;
		}

		/// <summary>
		/// Starts one attempt to show the popup, unless one is already waiting or the player may not
		/// be asked now.
		/// </summary>
		public void NotifyInterestingEvent()
		{
			// The field also marks an attempt in progress. It is cleared when the coroutine ends,
			// which lets a later call start a new attempt.
			if (_getRatedCoroutine == null && MayShowReviewPopup)
			{
				_getRatedCoroutine = TryGetRatedCoroutine();
				_anyMB.StartCoroutine(_getRatedCoroutine);
			}
		}

		private IEnumerator TryGetRatedCoroutine()
		{
			// Unity's integer Range excludes its maximum, so the delay is 2 to 7 whole seconds.
			int waitSeconds = UnityEngine.Random.Range(MinimumWaitTimeForPopupAfterInteresingEventSeconds, MaximumWaitTimeForPopupAfterInteresingEventSeconds);
			yield return new WaitForSeconds(waitSeconds);

			Debug.Log("Trying to show get rated popup.");
			// Checks convenience about once a second, up to 30 times. If no check succeeds, the
			// attempt ends without showing anything and without starting the cooldown.
			int secondsLeft = TryShowPopupDurationSeconds;
			while (secondsLeft > 0)
			{
				if (IsRatingRequestPopupConvenient)
				{
					ShowRatingRequestPopupWrapper(HandleRatingRequestAnswer);
					_getRatedCoroutine = null;
					yield break;
				}
				secondsLeft--;
				yield return new WaitForSeconds(1f);
			}
			_getRatedCoroutine = null;
		}

		/// <summary>
		/// A yes opens the rating screen and records the build version, which blocks later popups.
		/// A no clears the interest flag until another new event token sets it again.
		/// </summary>
		private void HandleRatingRequestAnswer(bool userWantsToRate)
		{
			if (userWantsToRate)
			{
				OpenRatingScreen();
				HandleRated();
			}
			else
			{
				UserInterestingForReview = false;
			}
		}

		private void OpenRatingScreen()
		{
			_messenger.Invoke(new RatingScreenEvent("RateGame"));
			_nativeBindings.RateThisApp(_appID, string.Empty, string.Empty);
		}

		private void HandleRated()
		{
			LastVersionReviewed = _buildVersion;
		}

		private void ShowRatingRequestPopupWrapper(Action<bool> answerCallback)
		{
			// The cooldown starts when the popup is shown, whatever the answer turns out to be.
			LastShown = DateTime.UtcNow;
			ShowRatingRequestPopup(answerCallback);
		}

		/// <summary>
		/// Makes the player eligible again; the cooldown and the rated check still apply.
		/// </summary>
		private void HandleRecievedNewEventToken(string token)
		{
			Debug.Log("Recieved new event token! Token: " + token);
			UserInterestingForReview = true;
		}

		public class RatingScreenEvent
		{
			public RatingScreenEvent(string screenName)
			{
				ScreenName = screenName;
			}

			public string ScreenName { get; private set; }
		}
	}
}
