/*
 * Drives the menu popup that shows the player's friend code and opens sub-popups for the profile,
 * gifts, other games, newsletter and an external FAQ page. On entry it copies the web service's
 * user key into the view. When that key is still empty, it subscribes to the service's
 * pull-request event so the label can be filled in later. The _pullRequestHandlerRegistered flag
 * keeps that subscription single and lets Leave or the handler remove it.
 */
using System;
using CIG.Translation;
using IXBERO.Core;
using UnityEngine;
using CIG;

public class QuanoTroMenuPopupState : PopupBaseState
{
	/// <summary>
	/// True while OnPullRequestCompleted is subscribed; it is checked before subscribing, so
	/// repeated Enter calls add the handler only once.
	/// </summary>
	protected bool _pullRequestHandlerRegistered = false;

	public override void Enter(State oldState)
	{
		base.Enter(oldState);

		CIGWebService webService = SingletonMonobehaviour<CIGWebService>.InstanceIfAvailable;
		if (webService != null)
		{
			string userKey = webService.UserKey;
			((QuanoTroMenuPopupView)View).SetFriendcode(userKey);
			// An empty key makes the view show its loading text; the handler puts in the real code
			// once a pull completes.
			if (string.IsNullOrEmpty(userKey) && !_pullRequestHandlerRegistered)
			{
				webService.PullRequestCompleted += OnPullRequestCompleted;
				_pullRequestHandlerRegistered = true;
			}
		}
	}

	public override void Leave(State newState)
	{
		base.Leave(newState);

		// Unsubscribing on leave stops the handler from touching the view after the popup is gone;
		// this is skipped when the service no longer exists.
		if (_pullRequestHandlerRegistered && SingletonMonobehaviour<CIGWebService>.IsAvailable)
		{
			SingletonMonobehaviour<CIGWebService>.Instance.PullRequestCompleted -= OnPullRequestCompleted;
			_pullRequestHandlerRegistered = false;
		}
	}

	public void OpenYouPopup()
	{
		// Create "you" sub menu.
		CIGQuanoTroServices quanoTroServices = SingletonMonobehaviour<CIGQuanoTroServices>.InstanceIfAvailable;
		if (quanoTroServices != null)
		{
			// A linked account gets a generic popup whose callback logs the player out; otherwise
			// the login popup is requested. Nothing opens when the services singleton is absent.
			if (quanoTroServices.IsLogedInAndLinked())
			{
				Action callback = () =>
				{
					quanoTroServices.LogoutQuanoTroPlayer();
				};

				var request = new GenericPopupRequest(
					Localization.Key("SSP_MENU_YOU"),
					Localization.Concat(Localization.Key("settings_quanotro"), Localization.Literal(": "), Localization.Literal(quanoTroServices.GetPlayerName())),
					Localization.Key("back"),
					Localization.Key("settings_logout"),
					null,
					null,
					callback,
					null,
					true,
					false
				);

				SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(request);
			}
			else
			{
				SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new SSPLoginPopupRequest());
			}
		}
	}

	public void OpenGiftsPopup()
	{
		// Create "gifts" sub menu.
		SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new GiftsPopupRequest());
	}

	public void OpenMoreGamesPopup()
	{
		// Create "other games" sub menu.
		SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new OtherGamesPopupRequest());
	}

	public void OpenNewsletterPopup()
	{
		// Create "newsletter" sub menu.
		SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new SSPNewsletterPopupRequest());
	}

	public void ShowFAQ()
	{
		Application.OpenURL("https://forums.game.example/");
	}

	protected void OnPullRequestCompleted()
	{
		CIGWebService webService = SingletonMonobehaviour<CIGWebService>.InstanceIfAvailable;
		// While the key is still empty the handler stays subscribed and waits for the next
		// completed pull.
		if (webService != null && !string.IsNullOrEmpty(webService.UserKey))
		{
			((QuanoTroMenuPopupView)View).SetFriendcode(webService.UserKey);
			if (_pullRequestHandlerRegistered)
			{
				webService.PullRequestCompleted -= OnPullRequestCompleted;
				_pullRequestHandlerRegistered = false;
			}
			else
			{
				Debug.LogError("Pull request handler called, but not registered.");
			}
		}
	}
}
