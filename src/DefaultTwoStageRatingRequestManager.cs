/*
 * Runs the rating request as a chain of localized popups that a subclass draws through ShowPopup.
 * The base class's single bool answer callback is split into two actions. A player who likes the
 * game is taken to a rate prompt, and one who doesn't is shown a feedback prompt instead. Both
 * second-stage popups post a RatingScreenEvent on the shared messenger before they appear. All
 * popup texts come from virtual key properties, so a subclass can change the wording without
 * changing the flow.
 */
using UnityEngine;
using LanvoRix;
using IXBERO.Core;
using IXBERO.Storage;
using CIG.Translation;
using LanvoRix.Tracking;

public abstract class DefaultTwoStageRatingRequestManager : RatingRequestManager
{
    private string _gameTitle;

    /// <summary>
    /// The title is only inserted as a literal into the question and rate texts. The other
    /// arguments go to the base class unchanged.
    /// </summary>
    public DefaultTwoStageRatingRequestManager (MonoBehaviour anyMonobehaviour, INativeBindings nativeBindings, Messenger messenger, string appID, int buildVersion, string gameTitle) : base(anyMonobehaviour, nativeBindings, messenger, appID, buildVersion)
    {
        _gameTitle = gameTitle;
    }

    protected virtual string AppreciateFeedbackKey
    {
        get { return "rating_appreciate_your_feedback"; }
    }

    protected virtual string DoLikePlayingKey
    {
        get { return "rating_do_like_playing"; }
    }

    protected virtual string YesKey
    {
        get { return "rating_yes"; }
    }

    protected virtual string NotReallyKey
    {
        get { return "rating_not_really"; }
    }

    protected virtual string SorryToHearKey
    {
        get { return "rating_sorry_to_hear"; }
    }

    protected virtual string DescriptionKey
    {
        get { return "rating_rate_game_description"; }
    }

    protected virtual string FeedbackAtKey
    {
        get { return "rating_feedback_at"; }
    }

    protected virtual string WillDoKey
    {
        get { return "rating_will_do"; }
    }

    protected virtual string YeahSureKey
    {
        get { return "rating_yeah_sure"; }
    }

    protected virtual string ThanksKey
    {
        get { return "thank_you"; }
    }

    protected virtual string NoThanksKey
    {
        get { return "no_thanks"; }
    }

    protected virtual string FeedbackEmail
    {
        get { return "feedback@studio.example"; }
    }

    /// <summary>
    /// Maps the two actions back onto the one bool callback: choosing to rate gives true, and the
    /// other exits give false.
    /// </summary>
    protected override void ShowRatingRequestPopup(System.Action<bool> answerCallback)
    {
        System.Action popupCallbackUserWantsToRate = () =>
        {
            answerCallback.Invoke(true);
        };
        System.Action popupCallbackUserDoesntWantToRate = () =>
        {
            answerCallback.Invoke(false);
        };
        ShowLikeGamePopup(popupCallbackUserWantsToRate, popupCallbackUserDoesntWantToRate);
    }

    /// <summary>
    /// This is stage one. Yes passes both callbacks on to the rate popup. Not really reports false
    /// first and only then opens the feedback popup. Dismissing reports false and shows nothing
    /// more.
    /// </summary>
    protected virtual void ShowLikeGamePopup(System.Action positiveCallback, System.Action negativeCallback)
    {
        ShowPopup(
            Localization.Key(AppreciateFeedbackKey),
            Localization.Format(Localization.Key(DoLikePlayingKey), Localization.Literal(_gameTitle)),
            Localization.Key(YesKey),
            Localization.Key(NotReallyKey),
            SingletonMonobehaviour<UISpriteAssetCollection>.Instance.GetAsset(CIGEnums.UISpriteType.GameIcon),
            () =>
            {
                RequestRatingPopup(positiveCallback, negativeCallback);
            },
            () =>
            {
                negativeCallback.Invoke();
                ShowFeedbackPopup();
            },
            negativeCallback);
    }

    /// <summary>
    /// This is stage two. The decline button and dismissal both report a negative answer, so
    /// whichever way this popup closes, the answer callback fires once.
    /// </summary>
    protected virtual void RequestRatingPopup(System.Action positiveCallback, System.Action negativeCallback)
    {
        _messenger.Invoke(new RatingScreenEvent("ThankYouPleaseRate"));

        ShowPopup(
            Localization.Key(ThanksKey),
            Localization.Format(Localization.Key(DescriptionKey), Localization.Literal(_gameTitle)),
            Localization.Key(YeahSureKey),
            Localization.Key(NoThanksKey),
            SingletonMonobehaviour<UISpriteAssetCollection>.Instance.GetAsset(CIGEnums.UISpriteType.FiveStarIcon),
            positiveCallback,
            negativeCallback,
            negativeCallback);
    }

    /// <summary>
    /// Has no button or dismiss actions, so closing it reports nothing; the caller has already
    /// given the negative answer.
    /// </summary>
    protected virtual void ShowFeedbackPopup()
    {
        _messenger.Invoke(new RatingScreenEvent("WereSorryPleaseFeedback"));

        ShowPopup(
            Localization.Key(SorryToHearKey),
            Localization.Format(Localization.Key(FeedbackAtKey), Localization.Literal(FeedbackEmail)),
            Localization.Key(WillDoKey),
            Localization.Key(NoThanksKey),
            SingletonMonobehaviour<UISpriteAssetCollection>.Instance.GetAsset(CIGEnums.UISpriteType.GameIcon),
            null,
            null,
            null);
    }

    /// <summary>
    /// The subclass draws the popup here. dismissable defaults to true, and no call in this class
    /// passes it.
    /// </summary>
    protected abstract void ShowPopup(ILocalizedString title, ILocalizedString description, ILocalizedString yesButtonText, ILocalizedString noButtonText, Sprite popupIcon, System.Action yesButtonAction, System.Action noButtonAction, System.Action dissmissAction, bool dismissable = true);
}
