using System;
using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using LanvoRix.Ads;
using UnityEngine;

/// <summary>
/// The root state of the game screen. Its view is the HUD; its methods open the popups and tools
/// the HUD buttons lead to, and it keeps the HUD's sale, starter deal, tutorial, daily quest and
/// speed-up displays up to date.
/// </summary>
public class HUDState : State
{
    /// <summary>
    /// Reward node of the channel SDK for the HUD's watch-video button, and the gold it gives.
    /// </summary>
    private const int VideoRewardNode = 2;
    private const int VideoRewardGold = 50;

    /// <summary>
    /// How long an ad effect runs after its video has been watched.
    /// </summary>
    [SerializeField]
    private float _adEffectDurationSeconds = 1800f;

    private bool _buildingsHidden;

    private HUDView HudView
    {
        get { return (HUDView)View; }
    }

    public override void Init()
    {
        base.Init();

        SingletonMonobehaviour<CIGSaleManager>.Instance.SaleChanged += OnSaleChanged;
        SingletonMonobehaviour<CIGDailyQuestManager>.Instance.UpdatedEvent += OnDailyQuestsUpdated;
        if (StarterDealsManager.IsAvailable)
        {
            StarterDealsManager.Instance.StarterDealsAvailableChangedEvent += OnStarterDealsAvailableChanged;
        }
        if (SingletonMonobehaviour<CIGIslandsManager>.IsAvailable)
        {
            CIGIslandsManager islandsManager = SingletonMonobehaviour<CIGIslandsManager>.Instance;
            islandsManager.IslandChangedEvent += OnIslandChanged;
            OnIslandChanged(islandsManager.CurrentIsland, islandsManager.VisitingIslandLoaded);
        }

        InvokeRepeating("UpdateHUD", 1f, 1f);
    }

    private void OnDestroy()
    {
        if (SingletonMonobehaviour<CIGSaleManager>.IsAvailable)
        {
            SingletonMonobehaviour<CIGSaleManager>.Instance.SaleChanged -= OnSaleChanged;
        }
        if (SingletonMonobehaviour<CIGDailyQuestManager>.IsAvailable)
        {
            SingletonMonobehaviour<CIGDailyQuestManager>.Instance.UpdatedEvent -= OnDailyQuestsUpdated;
        }
        if (StarterDealsManager.IsAvailable)
        {
            StarterDealsManager.Instance.StarterDealsAvailableChangedEvent -= OnStarterDealsAvailableChanged;
        }
        if (SingletonMonobehaviour<CIGIslandsManager>.IsAvailable)
        {
            SingletonMonobehaviour<CIGIslandsManager>.Instance.IslandChangedEvent -= OnIslandChanged;
        }
    }

    public override void Enter(State oldState, bool openView)
    {
        base.Enter(oldState, openView);

        CheckTutorialButton();
        HudView.UpdateDailyQuestButtons();
        UpdateSales(SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale);
        UpdateStarterDeals();
        HudView.SetWatchVideoButtonVisible(Singleton<VideoRewards2Manager>.Instance.IsAvailableOnPlatform);
        UpdateHUD();
    }

    #region Popups

    public void OpenCashPopup()
    {
        OpenShop(CIGEnums.ShopMenuTabs.Cash);
    }

    public void OpenGoldPopup()
    {
        OpenShop(CIGEnums.ShopMenuTabs.Gold);
    }

    public void OpenCraneShopPopup()
    {
        OpenShop(CIGEnums.ShopMenuTabs.Cranes);
    }

    public void OpenShopPopup()
    {
        OpenShop(CIGEnums.ShopMenuTabs.Residential);
    }

    public void OpenSettingsPopup()
    {
        RequestPopup(new SettingsPopupRequest());
    }

    public void OpenLeaderboardsPopup()
    {
        RequestPopup(new LeaderboardsPopupRequest());
    }

    public void OpenStarterDealsPopup()
    {
        RequestPopup(new StarterDealsPopupRequest());
    }

    public void OpenCranesPopup()
    {
        RequestPopup(new CraneQueuePopupRequest());
    }

    public void OpenBulldozerPopup()
    {
        RequestPopup(new BulldozerQueuePopupRequest());
    }

    public void OpenRoadSelectionPopup()
    {
        RequestPopup(new RoadSelectionPopupRequest());
    }

    /// <summary>
    /// The rewards button lists the ongoing quests; the daily quest buttons list the daily ones.
    /// </summary>
    public void OpenRewardsPopup()
    {
        RequestPopup(new QuestPopupRequest(false));
    }

    public void OpenDailyQuest()
    {
        RequestPopup(new QuestPopupRequest(true));
    }

    public void OpenCityAdvisorPopup()
    {
        CIGCityAdvisor.Instance.Show();
    }

    public void OpenSocialPopup()
    {
        RequestPopup(new QuanoTroMenuPopupRequest());
    }

    public void SpeedUpTime()
    {
        RequestPopup(new SpeedupPopupRequest());
    }

    #endregion

    #region Links and world map

    public void OpenWorldMap()
    {
        SingletonMonobehaviour<WorldMapController>.Instance.ToggleWorldMap(SingletonMonobehaviour<CIGIslandsManager>.Instance.CurrentIsland, true);
    }

    /// <summary>
    /// The studio's Facebook page, as on the loading screen.
    /// </summary>
    public void OpenFacebook()
    {
        Application.OpenURL(CIGGameConstants.SSFacebookUrl);
    }

    /// <summary>
    /// The Facebook page of the studio's city building games.
    /// </summary>
    public void OpenGameFacebook()
    {
        Application.OpenURL(CIGGameConstants.FacebookUrl);
    }

    public void OpenTelegram()
    {
        Application.OpenURL(CIGGameConstants.TelegramUrl);
    }

    #endregion

    #region City view toggles

    /// <summary>
    /// Hides every building tile that may be hidden, or shows them all again.
    /// </summary>
    public void ToggleBuildingsHidden()
    {
        _buildingsHidden = !_buildingsHidden;

        IsometricIsland island = IsometricIsland.Current;
        if (island == null || island.grid == null)
        {
            return;
        }

        foreach (GridTile tile in island.grid.Tiles)
        {
            if (tile.GetComponent<Building>() != null)
            {
                tile.hidden = _buildingsHidden;
            }
        }
    }

    public void ToggleUpgradeLevelView()
    {
        IsometricIsland island = IsometricIsland.Current;
        UpgradableBuilding.SetLevelIconsHidden(!UpgradableBuilding.LevelIconsHidden, island != null ? island.grid : null);
    }

    #endregion

    #region Tutorial

    public void QuitTutorial()
    {
        SingletonMonobehaviour<CIGTutorialManager>.Instance.QuitTutorial();
        // The advisor's bubble is found only while it shows.
        TutorialDialog dialog = FindObjectOfType<TutorialDialog>();
        if (dialog != null)
        {
            dialog.Hide();
        }
        HudView.HideArrow();
        CheckTutorialButton();
    }

    /// <summary>
    /// The quit-tutorial button shows while the tutorial runs.
    /// </summary>
    public void CheckTutorialButton()
    {
        bool running = SingletonMonobehaviour<CIGTutorialManager>.IsAvailable && !SingletonMonobehaviour<CIGTutorialManager>.Instance.IsFinished;
        HudView.SetTutorialButton(running);
    }

    public void ShowArrowAboveButtonIndex(int index, int duration)
    {
        HudView.ShowArrowAboveButtonIndex(index, duration);
    }

    #endregion

    #region Visiting

    public void StartVisiting(string playername, int score1, int score2, int score3, int score4)
    {
        HudView.SetVisitingInfo(playername, score1, score2, score3, score4);
        HudView.VisitIslandHUDBarInstance.Show();
        HudView.SetViewState(HUDViewState.Visiting);
    }

    public void StopVisiting()
    {
        HudView.SetViewState(HUDViewState.Normal);
        SingletonMonobehaviour<WorldMapController>.Instance.SetWorldMapInNormalMode();
    }

    /// <summary>
    /// Records a like for the player being visited, locally and on the leaderboard server.
    /// </summary>
    public void Like()
    {
        WorldMapController worldMap = SingletonMonobehaviour<WorldMapController>.InstanceIfAvailable;
        if (worldMap == null || worldMap.VisitingPlayer == null)
        {
            return;
        }

        string installUuid = worldMap.VisitingPlayer.InstallUuid;
        if (LikeRegistrar.VotesLeft <= 0 || LikeRegistrar.HaveVotedFor(installUuid))
        {
            return;
        }

        LikeRegistrar.SaveVoteFor(installUuid);
        CIGQuanoTroServices services = SingletonMonobehaviour<CIGQuanoTroServices>.InstanceIfAvailable;
        if (services != null)
        {
            services.VoteForPlayer(installUuid);
        }
    }

    #endregion

    #region Videos and ad effects

    /// <summary>
    /// Plays a rewarded video; once it has been watched the player gets gold, shown in the
    /// receive-reward popup.
    /// </summary>
    public void WatchVideo()
    {
        if (!Singleton<VideoRewards2Manager>.Instance.CanGetVideoRewardNow())
        {
            return;
        }

        YcoolSDKManager.instance.WatchVideoSuccess(OnRewardVideoWatched, VideoRewardNode);
    }

    /// <summary>
    /// Plays a rewarded video and then starts the ad effect T for _adEffectDurationSeconds, with
    /// its HUD button showing the time left.
    /// </summary>
    public void OnAdEffectButtonPressed<T>() where T : AdEffect, new()
    {
        YcoolSDKManager.instance.WatchVideoSuccess(StartAdEffect<T>, VideoRewardNode);
    }

    private void OnRewardVideoWatched()
    {
        Singleton<VideoRewards2Manager>.Instance.OnVideoWatched();

        Currencies reward = new Currencies("Gold", VideoRewardGold);
        SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().EarnCurrencies(reward, null);
        RequestPopup(new ReceiveRewardPopupRequest(reward));
    }

    private void StartAdEffect<T>() where T : AdEffect, new()
    {
        T effect = new T();
        DateTime start = DateTime.UtcNow;
        DateTime end = start.AddSeconds(_adEffectDurationSeconds);
        effect.SetStartAndEndTimes(start, end);

        AdEffectButton button = HudView.TryGetAdEffectButton(typeof(T));
        if (button != null)
        {
            button.StartFillRoutine(start, end, this);
            effect.OnEffectEnd += endedEffect => button.StopFillRoutine(this);
        }

        StartCoroutine(effect.RunEffect());
    }

    #endregion

    #region HUD displays

    public void HideSpeedupButton()
    {
        HudView.HideSpeedupButton();
    }

    public void SetBulldozerBadge(int num)
    {
        HudView.SetBulldozerBadge(num);
    }

    /// <summary>
    /// Refreshes the island's figures and the speed-up button. Runs every second.
    /// </summary>
    private void UpdateHUD()
    {
        if (CityIsland.Current == null)
        {
            return;
        }

        UpdateIslandStats(CityIsland.Current.GetComponentInChildren<IslandState>());
        UpdateSpeedupButton();
    }

    private void UpdateIslandStats(IslandState islandState)
    {
        if (islandState == null)
        {
            return;
        }

        HudView.UpdateHappiness(Fraction(islandState.Happiness, islandState.Housing), islandState.Happiness, islandState.Housing);
        HudView.UpdatePopulation(Fraction(islandState.Population, islandState.Housing), islandState.Population, islandState.Housing);
        HudView.UpdateEmployees(Fraction(islandState.Employees, islandState.Jobs), islandState.Employees, islandState.Jobs);
    }

    /// <summary>
    /// Shows the gold price of speeding up every building, or hides the button when nothing can be
    /// sped up.
    /// </summary>
    private void UpdateSpeedupButton()
    {
        Currencies cost = CityIsland.GetTotalSpeedupCost();
        if (cost.IsEmpty())
        {
            HudView.HideSpeedupButton();
        }
        else
        {
            HudView.UpdateSpeedupCost(Localization.Integer(cost.GetValue("Gold")).Translate());
        }
    }

    private void OnSaleChanged(CIGSaleManager.Sale oldSale, CIGSaleManager.Sale newSale)
    {
        UpdateSales(newSale);
    }

    private void UpdateSales(CIGSaleManager.Sale sale)
    {
        HudView.SetCashBarSale(sale.Cash);
        HudView.SetCashSaleTimer(sale.Cash);
        HudView.SetGoldBarSale(sale.Gold);
        HudView.SetGoldSaleTimer(sale.Gold);
        if (sale.Cash)
        {
            HudView.SetCashSaleEndDateTime(sale.Expiration);
        }
        if (sale.Gold)
        {
            HudView.SetGoldSaleEndDateTime(sale.Expiration);
        }
    }

    private void OnStarterDealsAvailableChanged(bool available)
    {
        UpdateStarterDeals();
    }

    private void UpdateStarterDeals()
    {
        bool available = StarterDealsManager.IsAvailable && StarterDealsManager.Instance.IsActiveAndAvailable;
        if (available)
        {
            HudView.SetStarterDealsEndDateTime(DateTime.UtcNow.AddSeconds(StarterDealsManager.Instance.TimeRemainingSeconds));
        }
        HudView.SetStarterDealsTimer(available);
    }

    /// <summary>
    /// The drop chest button follows the drop chest of the player's own island that is loaded.
    /// </summary>
    private void OnIslandChanged(Island island, bool visiting)
    {
        CIGDropChestManager dropChestManager = null;
        if (!visiting && CityIsland.Current != null)
        {
            dropChestManager = CityIsland.Current.GetComponentInChildren<CIGDropChestManager>(true);
        }
        HudView.UpdateDropChestButton(dropChestManager);
    }

    private void OnDailyQuestsUpdated()
    {
        HudView.UpdateDailyQuestButtons();
    }

    #endregion

    /// <summary>
    /// Part over whole, between 0 and 1; 1 when there is no whole.
    /// </summary>
    private static float Fraction(int part, int whole)
    {
        return whole > 0 ? Mathf.Clamp01((float)part / whole) : 1f;
    }

    private void OpenShop(CIGEnums.ShopMenuTabs tab)
    {
        RequestPopup(new ShopPopupRequest(tab, true));
    }

    private static void RequestPopup(PopupRequest request)
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(request);
    }
}
