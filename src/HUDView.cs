/*
 * Main in-game HUD view. It holds inspector-wired widgets (statistics bars, currency bars, badges,
 * timers, tutorial arrow, visiting bar, ad-effect buttons) and updates them through public setters
 * called from outside. Its click handlers cast State to HUDState and forward each action there,
 * some after sending a tracking event. Awake must run before TryGetAdEffectButton or
 * AdEffectButtons are used, because it builds the type-to-button map. Repeating Unity invokes
 * refresh the video-unlock countdown, and OnDestroy cancels them.
 */
using System;
using System.Collections.Generic;
using Engine.DependencyTree;
using CIG;
using CIG.Extensions;
using CIG.Translation;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.Ads;
using LanvoRix.Tracking;
using UnityEngine;
using UnityEngine.UI;

public class HUDView : GUIView
{
    /// <summary>
    /// Receives both the previous and the new state; it is raised only through the ViewState
    /// setter.
    /// </summary>
    public delegate void ViewStateChangedHandler(HUDViewState oldState, HUDViewState newState);

    public event ViewStateChangedHandler ViewStateChangedEvent;

    private void FireViewStateChangedEvent(HUDViewState oldState, HUDViewState newState)
    {
        if (this.ViewStateChangedEvent != null)
        {
            this.ViewStateChangedEvent(oldState, newState);
        }
    }

    #region Inspector variables

    /// <summary>
    /// All of these fields are assigned in the inspector; the methods below dereference them
    /// without null checks.
    /// </summary>
    [SerializeField]
    private LocalizedText _happinessLabel = null;
    [SerializeField]
    private LocalizedText _populationLabel = null;
    [SerializeField]
    private LocalizedText _jobsLabel = null;

    [SerializeField]
    private Slider _happinessProgressBar = null;
    [SerializeField]
    private Slider _populationProgressBar = null;
    [SerializeField]
    private Slider _jobsProgressBar = null;

    [SerializeField]
    private CurrencyBarHUD _cashBar = null;
    [SerializeField]
    private CurrencyBarHUD _goldBar = null;

    /// <summary>
    /// Positions the tutorial attention arrow can point at, selected by index in
    /// ShowArrowAboveButtonIndex.
    /// </summary>
    [SerializeField]
    private RectTransform[] _tutorialButtons = null;

    [SerializeField]
    private GameObject _quitTutorialButton = null;

    [SerializeField]
    private RectTransform _attentionArrow = null;
    [SerializeField]
    private RectTransform _worldMapExclamationMark = null;

    [SerializeField]
    private GameObject _speedupButton = null;
    [SerializeField]
    private Text _speedupCostLabel = null;

    [SerializeField]
    private GameObject _rewardBadge = null;
    [SerializeField]
    private LocalizedText _rewardBadgeLabel = null;

    [SerializeField]
    private GameObject _bulldozerBadge = null;
    [SerializeField]
    private LocalizedText _bulldozerBadgeLabel = null;

    [SerializeField]
    private GameObject _inviteButton = null;
    [SerializeField]
    private Button _likeButton = null;
    [SerializeField]
    private Image _likeButtonImage = null;
    [SerializeField]
    private LocalizedText _visitingVotesLeftLabel = null;

    [SerializeField]
    private GameObject _leaderboardsButton = null;

    [SerializeField]
    private GameObject _settingsAttentionParent = null;

    [SerializeField]
    private GameObject _watchVideoButton = null;

    [SerializeField]
    private GameObject _watchVideoUnlockGroup = null;

    [SerializeField]
    private LocalizedText _watchVideoUnlockRemainingTimeLabel = null;

    [SerializeField]
    private GameObject _votesLoginBalloon = null;

    /// <summary>
    /// Shown in order up to the number of active daily quests; the rest are hidden.
    /// </summary>
    [SerializeField]
    private DailyQuestButton[] _dailyQuestButtons = null;

    [SerializeField]
    private DropChestHUDButton _dropChestButton = null;

    [SerializeField]
    private VisitingIslandHUDBar _visitingHUDBar = null;

    [SerializeField]
    private AdEffectButton _extraCollectEffectButton = null;

    [SerializeField]
    private AdEffectButton _timeEffectButton = null;

    [SerializeField]
    private HUDTimer _starterDealsHUDTimer = null;
    [SerializeField]
    private HUDTimer _cashSaleHUDTimer = null;
    [SerializeField]
    private HUDTimer _goldSaleHUDTimer = null;

    #endregion

    #region Properties

    private HUDViewState _viewState = default(HUDViewState);
    public HUDViewState ViewState
    {
        get
        {
            return this._viewState;
        }
        protected set
        {
            // Setting the same value again does nothing, so listeners only see real transitions.
            if (value != this._viewState)
            {
                HUDViewState oldState = this._viewState;
                this._viewState = value;

                FireViewStateChangedEvent(oldState, this._viewState);
            }
        }

    }

    public VisitingIslandHUDBar VisitIslandHUDBarInstance
    {
        get
        {
            return _visitingHUDBar;
        }
    }
    #endregion

    #region Ad Effect Buttons

    /// <summary>
    /// Lookup from an AdEffect type to its HUD button, used by TryGetAdEffectButton;
    /// AdEffectButtons holds the same two buttons as an array.
    /// </summary>
    private Dictionary<Type, AdEffectButton> _adEffectButtons;
    public AdEffectButton[] AdEffectButtons { get; private set; }

    #endregion

    #region Unity

    private void Awake()
    {
        this._adEffectButtons = new Dictionary<Type, AdEffectButton>()
        {
            { typeof(ExtraCollectAdEffect), _extraCollectEffectButton },
            { typeof(TimeAdEffect), _timeEffectButton }
        };
        AdEffectButtons = new AdEffectButton[] { _extraCollectEffectButton, _timeEffectButton };

        // Each button gets a closed generic callback, so pressing it forwards the matching
        // AdEffect type to HUDState.
        _extraCollectEffectButton.Initialize(OnAdEffectButtonPressed<ExtraCollectAdEffect>);
        _timeEffectButton.Initialize(OnAdEffectButtonPressed<TimeAdEffect>);
    }

    void OnDestroy()
    {
        // Stops the once-per-second countdown and popup refreshes so they do not keep running
        // after the view is gone.
        this.CancelInvoke(UpdateVideoUnlockTime);
        this.CancelInvoke(ShowOrUpdateVideoUnlockPopup);
    }

    #endregion

    #region UI Events

    public void OnLikeClicked()
    {
        ((HUDState)this.State).Like();
        // The button is refreshed right after the vote so its interactable state reflects the
        // votes left.
        SetLikeButton();
    }

    public void OnAddCashClicked()
    {
        Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Cash currency bar"));
        ((HUDState)this.State).OpenCashPopup();
    }

    public void OnAddGoldClicked()
    {
        Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Gold currency bar"));
        ((HUDState)this.State).OpenGoldPopup();
    }

    public void OnAddCraneClicked()
    {
        Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Crane currency bar"));
        ((HUDState)this.State).OpenCraneShopPopup();
    }

    public void OnSettingsClicked()
    {
        ((HUDState)this.State).OpenSettingsPopup();
    }

    public void OnEyeClicked()
    {
        Debug.Log("OnEyeClicked");
        ((HUDState)this.State).ToggleBuildingsHidden();
    }

    public void OnEyeLongPress()
    {
    }

    public void OnShowUpgradesClicked()
    {
        Debug.Log("OnShowUpgradesClicked");
        ((HUDState)this.State).ToggleUpgradeLevelView();
    }

    public void OnSpeedUpTimeClicked()
    {
        ((HUDState)this.State).SpeedUpTime();
    }

    public void OnFacebookClicked()
    {
        ((HUDState)this.State).OpenFacebook();
    }

    public void OnGameFacebookClicked()
    {
        ((HUDState)this.State).OpenGameFacebook();
    }

    public void OnTelegramClicked()
    {
        ((HUDState)this.State).OpenTelegram();
    }

    public void OnLeaderboardsClicked()
    {
        ((HUDState)this.State).OpenLeaderboardsPopup();
    }

    public void OnWorldMapClicked()
    {
        ((HUDState)this.State).OpenWorldMap();
        // Opening the map clears the indicator that ShowWorldMapExclamationMark turned on.
        _worldMapExclamationMark.gameObject.SetActive(false);
    }

    public void OnShopClicked()
    {
        ((HUDState)this.State).OpenShopPopup();
    }

    public void OnStarterDealsClicked()
    {
        ((HUDState)this.State).OpenStarterDealsPopup();
    }

    public void OnCranesClicked()
    {
        ((HUDState)this.State).OpenCranesPopup();
    }

    public void OnBulldozerClicked()
    {
        ((HUDState)this.State).OpenBulldozerPopup();
    }

    public void OnRoadsClicked()
    {
        ((HUDState)this.State).OpenRoadSelectionPopup();
    }

    public void OnRewardsClicked()
    {
        ((HUDState)this.State).OpenRewardsPopup();
    }

    public void OnCityAdvisorClicked()
    {
        ((HUDState)this.State).OpenCityAdvisorPopup();
    }

    public void OnSocialClicked()
    {
        ((HUDState)this.State).OpenSocialPopup();
    }

    public void OnCashSaleClicked()
    {
        Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Cash sale HUD icon"));
        ((HUDState)this.State).OpenCashPopup();
    }

    public void OnGoldSaleClicked()
    {
        Singleton<Trackers>.Instance.Track(new TimedClick("Currency menu", "Gold sale HUD icon"));
        ((HUDState)this.State).OpenGoldPopup();
    }

    public void OnQuitTutorialClicked()
    {
        ((HUDState)this.State).QuitTutorial();
    }

    public void OnHomeClicked()
    {
        ((HUDState)this.State).StopVisiting();
    }

    public void OnWatchVideoClicked()
    {
        // While watching is still locked, the popup refresh restarts at once and then repeats
        // every second instead of starting a video; the cancel first stops repeated clicks from
        // stacking schedules.
        if (!Singleton<VideoRewards2Manager>.Instance.VideoWatchingUnlocked)
        {
            this.CancelInvoke(ShowOrUpdateVideoUnlockPopup);
            this.InvokeRepeating(ShowOrUpdateVideoUnlockPopup, 0f, 1f);
            return;
        }

        ((HUDState)this.State).WatchVideo();
    }

    private void OnDailyQuestClicked()
    {
        ((HUDState)this.State).OpenDailyQuest();
    }
    #endregion

    #region Starter Deals

    public void SetStarterDealsTimer(bool visible)
    {
        // The starter deal, cash sale and gold sale timers are separate HUDTimer widgets driven
        // only through these setters.
        _starterDealsHUDTimer.UpdateState(visible);
    }

    public void SetStarterDealsEndDateTime(DateTime endDateTime)
    {
        _starterDealsHUDTimer.SetEndDateTime(endDateTime);
    }
    #endregion

    #region Sales

    public void SetCashSaleTimer(bool visible)
    {
        _cashSaleHUDTimer.UpdateState(visible);
    }

    public void SetCashSaleEndDateTime(DateTime endDateTime)
    {
        _cashSaleHUDTimer.SetEndDateTime(endDateTime);
    }

    public void SetGoldSaleTimer(bool visible)
    {
        _goldSaleHUDTimer.UpdateState(visible);
    }

    public void SetGoldSaleEndDateTime(DateTime endDateTime)
    {
        _goldSaleHUDTimer.SetEndDateTime(endDateTime);
    }

    public void SetCashBarSale(bool active)
    {
        if (active)
        {
            _cashBar.EnableSale();
        }
        else
        {
            _cashBar.DisableSale();
        }
    }

    public void SetGoldBarSale(bool active)
    {
        if (active)
        {
            _goldBar.EnableSale();
        }
        else
        {
            _goldBar.DisableSale();
        }
    }

    #endregion

    /// <summary>
    /// Returns null when the type has no mapped button, for example any AdEffect other than the two
    /// registered in Awake.
    /// </summary>
    public AdEffectButton TryGetAdEffectButton(Type type)
    {
        AdEffectButton button;
        this._adEffectButtons.TryGetValue(type, out button);
        return button;
    }

    public void SetWatchVideoButtonVisible(bool visible)
    {
        // Any earlier countdown is cancelled first, so repeated calls never leave more than one
        // repeating update.
        this.CancelInvoke(UpdateVideoUnlockTime);
        this._watchVideoButton.SetActive(visible);
        // The unlock countdown is shown only when the button is visible, videos exist on this
        // platform and watching is still locked; in every other case the group is hidden.
        if (visible && Singleton<VideoRewards2Manager>.Instance.IsAvailableOnPlatform && !Singleton<VideoRewards2Manager>.Instance.VideoWatchingUnlocked)
        {
            _watchVideoUnlockGroup.SetActive(true);
            // Filled at once so the label is correct before the first repeat, which comes one
            // second later.
            UpdateVideoUnlockTime();

            // The repeating update is scheduled only while this object is active in the hierarchy.
            if (this.gameObject.activeInHierarchy)
            {
                this.InvokeRepeating(UpdateVideoUnlockTime, 1f, 1f);
            }
        }
        else
        {
            _watchVideoUnlockGroup.SetActive(false);
        }
    }

    public void SetViewState(HUDViewState viewState)
    {
        ViewState = viewState;
    }

    public void ShowWorldMapExclamationMark()
    {
        _worldMapExclamationMark.gameObject.SetActive(true);
    }

    public void UpdateHappiness(float progress, int happiness, int housing)
    {
        // Happiness as a share of housing, floored at 0 but not capped: 30 of 40 gives 0.75, 50 of
        // 40 gives 1.25, and zero housing shows 100%. The progress argument drives the slider
        // separately.
        float happinessPercent = housing != 0 ? (Mathf.Max(0, (float)happiness / housing)) : 1f;
        _happinessLabel.LocalizedString = Localization.Percentage(happinessPercent);
        _happinessProgressBar.value = progress;
    }

    public void UpdatePopulation(float progress, int population, int housing)
    {
        // Shown as "population/housing", such as "120/150"; the slider uses the progress value
        // supplied by the caller.
        _populationLabel.LocalizedString = Localization.Concat(Localization.Integer(population),
                                                               Localization.Literal("/"),
                                                               Localization.Integer(housing));
        _populationProgressBar.value = progress;
    }

    public void UpdateEmployees(float progress, int employees, int jobs)
    {
        _jobsLabel.LocalizedString = Localization.Concat(Localization.Integer(employees),
                                                         Localization.Literal("/"),
                                                         Localization.Integer(jobs));
        _jobsProgressBar.value = progress;
    }

    public void UpdateDailyQuestButtons()
    {
        // Example: with 2 active quests and 3 buttons, buttons 0 and 1 are shown and bound to
        // quests 0 and 1, and button 2 is hidden.
        int active = SingletonMonobehaviour<CIGDailyQuestManager>.Instance.ActiveQuestsAmount;

        for (int i = 0, len = _dailyQuestButtons.Length; i < len; i++)
        {
            DailyQuestButton button = _dailyQuestButtons[i];
            if (i < active)
            {
                Dependency quest = SingletonMonobehaviour<CIGDailyQuestManager>.Instance.GetActiveQuestAt(i);
                // Every button uses the same handler, which opens the daily quest screen whichever
                // quest was clicked.
                UnityEngine.Events.UnityAction click = () => OnDailyQuestClicked();
                button.gameObject.SetActive(true);
                button.Init(click, quest);
            }
            else
            {
                button.gameObject.SetActive(false);
            }
        }
    }

    public void ShowArrowAboveButtonIndex(int index, int duration)
    {
        // An out-of-range index logs a warning and hides any arrow that is showing instead of
        // throwing.
        if (index < 0 || index >= _tutorialButtons.Length)
        {
            Debug.LogWarning(string.Format("ShowArrowAboveButtonIndex: incorrect index {0}", index));
            HideArrow();
            return;
        }

        _attentionArrow.gameObject.SetActive(true);
        _attentionArrow.transform.position = _tutorialButtons[index].transform.position;

        // Duration is in seconds; zero or less leaves the arrow up until HideArrow is called.
        if (duration > 0)
        {
            Invoke("HideArrow", duration);
        }
    }

    public void HideArrow()
    {
        _attentionArrow.gameObject.SetActive(false);
    }

    public void SetTutorialButton(bool state)
    {
        _quitTutorialButton.SetActive(state);
    }

    public void UpdateSpeedupCost(string cost)
    {
        // The active check avoids calling SetActive when the button is already shown; the cost
        // text is updated either way.
        if (!_speedupButton.activeSelf)
        {
            _speedupButton.SetActive(true);
        }
        _speedupCostLabel.text = cost;
    }

    public void HideSpeedupButton()
    {
        if (_speedupButton.activeSelf)
        {
            _speedupButton.SetActive(false);
        }
    }

    public void SetRewardBadge(int num)
    {
        // A count of zero or less hides the badge; positive counts are shown as the number.
        if (num > 0)
        {
            _rewardBadge.SetActive(true);
            _rewardBadgeLabel.LocalizedString = Localization.Integer(num);
        }
        else
        {
            _rewardBadge.SetActive(false);
        }
    }

    public void SetBulldozerBadge(int num)
    {
        if (num > 0)
        {
            _bulldozerBadge.gameObject.SetActive(true);
            _bulldozerBadgeLabel.LocalizedString = Localization.Integer(num);
        }
        else
        {
            _bulldozerBadge.gameObject.SetActive(false);
        }
    }

    public void SetVisitingInfo(string playername, int score1, int score2, int score3, int score4)
    {
        // The view is closed before the visiting bar is filled and the like button is refreshed.
        Close();
        _visitingHUDBar.SetData(playername, score1, score2, score3, score4);
        SetLikeButton();
    }

    public void SetSettingsAttention(bool visible)
    {
        _settingsAttentionParent.SetActive(visible);
    }

    public void UpdateDropChestButton(CIGDropChestManager manager)
    {
        _dropChestButton.Init(manager);
    }

    public void SetLikeButton()
    {
        bool isLoggedIn = false;
        // A null value from InstanceIfAvailable counts as not logged in.
        var quanoTroServices = SingletonMonobehaviour<CIGQuanoTroServices>.InstanceIfAvailable;
        if (quanoTroServices != null)
        {
            isLoggedIn = quanoTroServices.IsLogedInAndLinked();
        }
        // When not logged in, the login balloon shows, the votes label is cleared and liking is
        // disabled.
        if (!isLoggedIn)
        {
            _votesLoginBalloon.SetActive(true);
            _visitingVotesLeftLabel.LocalizedString = Localization.EmptyLocalizedString;
            _likeButton.interactable = false;
            return;
        }
        else
        {
            _votesLoginBalloon.SetActive(false);
        }
        // Without a world map controller, the method logs an error and leaves the button and vote
        // count as they were.
        if (!SingletonMonobehaviour<WorldMapController>.IsAvailable)
        {
            Debug.LogError("No world map controller available");
            return;
        }
        _visitingVotesLeftLabel.LocalizedString = Localization.Integer(LikeRegistrar.VotesLeft);
        // The like button is enabled only if the visited player has not already received a vote
        // and at least one vote remains.
        if (LikeRegistrar.HaveVotedFor(SingletonMonobehaviour<WorldMapController>.Instance.VisitingPlayer.InstallUuid))
        {
            _likeButton.interactable = false;
        }
        else
        {
            if (LikeRegistrar.VotesLeft > 0)
            {
                _likeButton.interactable = true;
            }
            else
            {
                _likeButton.interactable = false;
            }
        }
    }

    private void OnAdEffectButtonPressed<T>() where T : AdEffect, new()
    {
        ((HUDState)this.State).OnAdEffectButtonPressed<T>();
    }

    private void UpdateVideoUnlockTime()
    {
        // Reads the remaining unlock seconds each time, so every repeat shows the current
        // countdown.
        _watchVideoUnlockRemainingTimeLabel.LocalizedString = Localization.TimeSpan(TimeSpan.FromSeconds(Singleton<VideoRewards2Manager>.Instance.RemainingVideoUnlockSeconds), false);
    }

    private void ShowOrUpdateVideoUnlockPopup()
    {}

    private void VideoUnlockPopupClosed()
    {
        // Stops the once-per-second popup refresh that OnWatchVideoClicked started.
        this.CancelInvoke(ShowOrUpdateVideoUnlockPopup);
    }
}
