/*
 * Builds the Game scene's HUD in code and binds every widget into its owning component by field
 * name, chiefly into one HUDView whose click handlers the buttons call. Build runs the sections in
 * a fixed order. The HUDState is made and set as the machine's start first. The menu buttons
 * return the rect list the tutorial arrow later receives, and the visiting bar comes last with the
 * same view. Badges, timers, the arrow and the quest buttons start inactive and are shown by their
 * components at run time. Field names are plain strings, so the compiler does not catch a rename
 * on the component side.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The Game scene's HUD: the HUD view with its bars, stats and buttons, the bar shown while
    /// visiting, the HUDState (the machine's initial state) and the tutorial's UI.
    /// </summary>
    public static class HudBuilder
    {
        /// <summary>
        /// Daily quests shown at once (CIGDailyQuestManager's default count).
        /// </summary>
        private const int DailyQuestButtonCount = 3;

        public static void Build(GameSceneContext context)
        {
            GameObject hud = SceneBuilder.Child(context.Canvas, "HUD");
            HUDView view = hud.AddComponent<HUDView>();

            GameObject stateObject = SceneBuilder.Child(context.Machine.gameObject, "HUDState");
            HUDState state = stateObject.AddComponent<HUDState>();
            // The state is given the very HUDView this method goes on to fill, so the state and
            // every widget below share one view instance.
            SceneBuilder.SetField(state, "_view", view);
            SceneBuilder.SetField(context.Machine, "_initialState", state);

            BuildTopBar(hud, view);
            BuildStats(hud, view);
            // The returned rects are held here and given to the view together with the attention
            // arrow further down.
            RectTransform[] tutorialButtons = BuildButtons(hud, view);
            BuildSideItems(hud, view);

            // The quit-tutorial button is made hidden and only the view keeps a reference to it.
            GameObject quitTutorialButton = SceneBuilder.Button(hud, "QuitTutorialButton", view.OnQuitTutorialClicked).gameObject;
            quitTutorialButton.SetActive(false);
            SceneBuilder.SetField(view, "_quitTutorialButton", quitTutorialButton);

            // The attention arrow is an Image with the hud_arrow sprite and a child text showing
            // v, hidden at build time; the view keeps its RectTransform rather than the
            // GameObject.
            GameObject arrow = SceneBuilder.Child(hud, "Arrow");
            arrow.AddComponent<Image>().sprite = SceneBuilder.Sprite("hud_arrow");
            SceneBuilder.Text(arrow, "Sign").text = "v";
            arrow.SetActive(false);
            SceneBuilder.SetField(view, "_attentionArrow", arrow.GetComponent<RectTransform>());
            SceneBuilder.SetField(view, "_tutorialButtons", tutorialButtons);

            // The visiting bar is built with the same view because its home, world map and like
            // buttons call HUDView handlers and the view keeps its like and vote widgets.
            VisitingIslandHUDBar visitingBar = BuildVisitingBar(context.Canvas, view);
            // Needs both the bar and the HUDState made above; the link is skipped when no
            // WorldMapController exists.
            ConnectWorldMapController(context, visitingBar, state);

            // Built last, once the HUDState exists, since the tutorial builder receives it.
            HudTutorialBuilder.Build(context, state);
        }

        /// <summary>
        /// Level and XP, cash and gold with their shop buttons and sale icons, and the cranes.
        /// </summary>
        private static void BuildTopBar(GameObject hud, HUDView view)
        {
            GameObject topBar = SceneBuilder.Child(hud, "TopBar");

            // The HudLevelBar gets its level label, an XP slider on its own child and an XP label;
            // the view itself keeps no reference to the level bar.
            GameObject levelBar = SceneBuilder.Child(topBar, "LevelBar");
            HudLevelBar level = levelBar.AddComponent<HudLevelBar>();
            SceneBuilder.SetField(level, "_levelLabel", SceneBuilder.Label(levelBar, "Level"));
            SceneBuilder.SetField(level, "_xpProgressBar", SceneBuilder.Child(levelBar, "XPProgress").AddComponent<Slider>());
            SceneBuilder.SetField(level, "_xpLabel", SceneBuilder.Label(levelBar, "XP"));

            // Cash and gold share one shape, differing only in object names, the CIGGameState
            // currency constant the bar keeps and the view's add handler its button calls.
            SceneBuilder.SetField(view, "_cashBar", CurrencyBar(topBar, "CashBar", CIGGameState.CashCurrency, "CashButton", view.OnAddCashClicked));
            SceneBuilder.SetField(view, "_goldBar", CurrencyBar(topBar, "GoldBar", CIGGameState.GoldCurrency, "GoldButton", view.OnAddGoldClicked));

            // HudCraneBar refreshes its own count label from the builder manager, so only the
            // label is bound; the crane button's click goes to the view.
            GameObject craneBar = SceneBuilder.Child(topBar, "CraneBar");
            HudCraneBar cranes = craneBar.AddComponent<HudCraneBar>();
            SceneBuilder.SetField(cranes, "_craneCountLabel", SceneBuilder.Label(craneBar, "CraneCount"));
            SceneBuilder.Button(craneBar, "CraneButton", view.OnAddCraneClicked);

            // Both sale timers start with their buttons hidden, as TimerButton deactivates them.
            SceneBuilder.SetField(view, "_cashSaleHUDTimer", TimerButton(topBar, "CashSaleButton", view.OnCashSaleClicked));
            SceneBuilder.SetField(view, "_goldSaleHUDTimer", TimerButton(topBar, "GoldSaleButton", view.OnGoldSaleClicked));
        }

        /// <summary>
        /// Happiness, population over housing and employees over jobs, each a slider with its value.
        /// </summary>
        private static void BuildStats(GameObject hud, HUDView view)
        {
            GameObject stats = SceneBuilder.Child(hud, "Stats");
            // Each row adds a Slider to a child named for the stat and binds it and a Value label
            // into the two view fields named here; the Employees row fills the _jobs fields.
            Stat(stats, view, "Happiness", "_happinessProgressBar", "_happinessLabel");
            Stat(stats, view, "Population", "_populationProgressBar", "_populationLabel");
            Stat(stats, view, "Employees", "_jobsProgressBar", "_jobsLabel");
        }

        /// <summary>
        /// The menu buttons. Returns the buttons the tutorial's arrow points at, by index: 0 the
        /// shop (build steps), 2 the roads (road step), 7 the cranes (crane popup).
        /// </summary>
        private static RectTransform[] BuildButtons(GameObject hud, HUDView view)
        {
            GameObject buttons = SceneBuilder.Child(hud, "Buttons");

            Button shop = SceneBuilder.Button(buttons, "ShopButton", view.OnShopClicked);

            // The CraneQueue child sits inside the cranes button with its own CraneQueueButtonHUD
            // and count label; HUDView holds no field for it.
            Button cranes = SceneBuilder.Button(buttons, "CranesButton", view.OnCranesClicked);
            GameObject craneQueue = SceneBuilder.Child(cranes.gameObject, "CraneQueue");
            craneQueue.AddComponent<Image>();
            SceneBuilder.SetField(craneQueue.AddComponent<CraneQueueButtonHUD>(), "_craneCountLabel", SceneBuilder.Label(craneQueue, "Count"));

            Button bulldozer = SceneBuilder.Button(buttons, "BulldozerButton", view.OnBulldozerClicked);
            // Badge adds a hidden Badge child with a Count label and binds both into the view
            // under the field names given.
            Badge(bulldozer.gameObject, view, "_bulldozerBadge", "_bulldozerBadgeLabel");

            Button roads = SceneBuilder.Button(buttons, "RoadsButton", view.OnRoadsClicked);

            Button rewards = SceneBuilder.Button(buttons, "RewardsButton", view.OnRewardsClicked);
            Badge(rewards.gameObject, view, "_rewardBadge", "_rewardBadgeLabel");

            Button settings = SceneBuilder.Button(buttons, "SettingsButton", view.OnSettingsClicked);
            // The settings attention mark starts hidden, and the view keeps the object itself.
            GameObject attention = SceneBuilder.Child(settings.gameObject, "Attention");
            attention.AddComponent<Image>();
            attention.SetActive(false);
            SceneBuilder.SetField(view, "_settingsAttentionParent", attention);

            Button leaderboards = SceneBuilder.Button(buttons, "LeaderboardsButton", view.OnLeaderboardsClicked);
            SceneBuilder.SetField(view, "_leaderboardsButton", leaderboards.gameObject);

            // The world map exclamation mark starts hidden and the view keeps its RectTransform.
            Button worldMap = SceneBuilder.Button(buttons, "WorldMapButton", view.OnWorldMapClicked);
            GameObject exclamationMark = SceneBuilder.Child(worldMap.gameObject, "ExclamationMark");
            exclamationMark.AddComponent<Image>();
            exclamationMark.SetActive(false);
            SceneBuilder.SetField(view, "_worldMapExclamationMark", exclamationMark.GetComponent<RectTransform>());

            Button social = SceneBuilder.Button(buttons, "SocialButton", view.OnSocialClicked);
            // These buttons are bound to view handlers only; no field keeps them.
            SceneBuilder.Button(buttons, "CityAdvisorButton", view.OnCityAdvisorClicked);
            SceneBuilder.Button(buttons, "EyeButton", view.OnEyeClicked);
            SceneBuilder.Button(buttons, "UpgradeLevelButton", view.OnShowUpgradesClicked);
            SceneBuilder.Button(buttons, "FacebookButton", view.OnFacebookClicked);
            SceneBuilder.Button(buttons, "GameFacebookButton", view.OnGameFacebookClicked);
            SceneBuilder.Button(buttons, "TelegramButton", view.OnTelegramClicked);

            // No handler in the view invites; the button stays hidden.
            GameObject invite = SceneBuilder.Button(buttons, "InviteButton", null).gameObject;
            invite.SetActive(false);
            SceneBuilder.SetField(view, "_inviteButton", invite);

            // Order is the index contract with the tutorial: bulldozer 1, rewards 3, world map 4,
            // social 5 and settings 6 fill the slots between, so inserting or moving an entry
            // shifts every later index and points the arrow at a different button.
            return new RectTransform[]
            {
                Rect(shop), Rect(bulldozer), Rect(roads), Rect(rewards),
                Rect(worldMap), Rect(social), Rect(settings), Rect(cranes)
            };
        }

        /// <summary>
        /// The daily quests, speed-up, video, starter deals, ad effects and drop chest.
        /// </summary>
        private static void BuildSideItems(GameObject hud, HUDView view)
        {
            GameObject dailyQuests = SceneBuilder.Child(hud, "DailyQuests");
            // One slot per daily quest; each DailyQuest call adds a hidden button in array order,
            // and that order is the slot order the view receives.
            DailyQuestButton[] questButtons = new DailyQuestButton[DailyQuestButtonCount];
            for (int i = 0; i < questButtons.Length; i++)
            {
                questButtons[i] = DailyQuest(dailyQuests);
            }
            SceneBuilder.SetField(view, "_dailyQuestButtons", questButtons);

            // The speed-up button starts hidden and its cost text sits on the button itself, so
            // hiding the button hides the cost too.
            GameObject speedup = SceneBuilder.Button(hud, "SpeedupButton", view.OnSpeedUpTimeClicked).gameObject;
            SceneBuilder.SetField(view, "_speedupCostLabel", SceneBuilder.Text(speedup, "Cost"));
            speedup.SetActive(false);
            SceneBuilder.SetField(view, "_speedupButton", speedup);

            // The watch-video button stays active, but its UnlockGroup with the remaining-time
            // label starts hidden; the view keeps the button, the group and the label separately.
            GameObject watchVideo = SceneBuilder.Button(hud, "WatchVideoButton", view.OnWatchVideoClicked).gameObject;
            GameObject unlockGroup = SceneBuilder.Child(watchVideo, "UnlockGroup");
            SceneBuilder.SetField(view, "_watchVideoUnlockRemainingTimeLabel", SceneBuilder.Label(unlockGroup, "RemainingTime"));
            unlockGroup.SetActive(false);
            SceneBuilder.SetField(view, "_watchVideoButton", watchVideo);
            SceneBuilder.SetField(view, "_watchVideoUnlockGroup", unlockGroup);

            // Same TimerButton shape as the sale timers, so the starter deals button also starts
            // hidden.
            SceneBuilder.SetField(view, "_starterDealsHUDTimer", TimerButton(hud, "StarterDealsButton", view.OnStarterDealsClicked));

            GameObject adEffects = SceneBuilder.Child(hud, "AdEffects");
            SceneBuilder.SetField(view, "_extraCollectEffectButton", AdEffect(adEffects, "ExtraCollectEffect", "ExtraCollectButton"));
            SceneBuilder.SetField(view, "_timeEffectButton", AdEffect(adEffects, "TimeEffect", "TimeEffectButton"));

            // Built by hand rather than through SceneBuilder.Button: the click goes to the
            // DropChestHUDButton on this same object, so that component is added before the Button
            // is wired, and its handler is registered as a persistent listener.
            GameObject dropChest = SceneBuilder.Child(hud, "DropChestButton");
            dropChest.AddComponent<Image>();
            DropChestHUDButton dropChestButton = dropChest.AddComponent<DropChestHUDButton>();
            dropChest.AddComponent<Button>().onClick.AddPersistentListener(dropChestButton.OnHUDButtonClick);
            GameObject dropChestTimer = SceneBuilder.Child(dropChest, "Timer");
            dropChestTimer.AddComponent<Image>();
            GameObject dropChestCheck = SceneBuilder.Child(dropChest, "Check");
            dropChestCheck.AddComponent<Image>();
            // The time label is a child of Timer, so deactivating Timer also hides the time text.
            SceneBuilder.SetField(dropChestButton, "_dropChestTimer", dropChestTimer);
            SceneBuilder.SetField(dropChestButton, "_dropChestCheck", dropChestCheck);
            SceneBuilder.SetField(dropChestButton, "_dropChestTimeLabel", SceneBuilder.Label(dropChestTimer, "Time"));
            SceneBuilder.SetField(view, "_dropChestButton", dropChestButton);
        }

        /// <summary>
        /// The bar over another player's island: their name and scores, home, the world map, like and
        /// the votes. It sits beside the HUD view, which is closed while visiting.
        /// </summary>
        private static VisitingIslandHUDBar BuildVisitingBar(GameObject canvas, HUDView view)
        {
            GameObject barObject = SceneBuilder.Child(canvas, "VisitingBar");
            VisitingIslandHUDBar bar = barObject.AddComponent<VisitingIslandHUDBar>();
            SceneBuilder.SetField(bar, "_nameLabel", SceneBuilder.Label(barObject, "PlayerName"));
            GameObject scores = SceneBuilder.Child(barObject, "Scores");
            // Four score labels named Score1 to Score4: i + 1 makes the names one-based while the
            // array stays zero-based, so _scoreLabels[0] is Score1.
            LocalizedText[] scoreLabels = new LocalizedText[4];
            for (int i = 0; i < scoreLabels.Length; i++)
            {
                scoreLabels[i] = SceneBuilder.Label(scores, "Score" + (i + 1));
            }
            SceneBuilder.SetField(bar, "_scoreLabels", scoreLabels);

            // Home and world map call the HUDView's handlers, not the bar's, so these clicks reach
            // the view while the bar is shown.
            SceneBuilder.Button(barObject, "HomeButton", view.OnHomeClicked);
            SceneBuilder.Button(barObject, "WorldMapButton", view.OnWorldMapClicked);
            Button like = SceneBuilder.Button(barObject, "LikeButton", view.OnLikeClicked);
            // The like button, its Image and the votes-left label go to the view rather than to
            // the bar.
            SceneBuilder.SetField(view, "_likeButton", like);
            SceneBuilder.SetField(view, "_likeButtonImage", like.GetComponent<Image>());
            SceneBuilder.SetField(view, "_visitingVotesLeftLabel", SceneBuilder.Label(like.gameObject, "VotesLeft"));

            GameObject loginBalloon = SceneBuilder.Child(barObject, "VotesLoginBalloon");
            loginBalloon.AddComponent<Image>();
            loginBalloon.SetActive(false);
            SceneBuilder.SetField(view, "_votesLoginBalloon", loginBalloon);

            // The whole bar starts inactive and is returned so the world map controller can be
            // linked to it.
            barObject.SetActive(false);
            SceneBuilder.SetField(view, "_visitingHUDBar", bar);
            return bar;
        }

        /// <summary>
        /// The world map shows and hides the visiting bar and reopens the HUD after a visit; its
        /// references are set here when another part of the scene has not set them.
        /// </summary>
        private static void ConnectWorldMapController(GameSceneContext context, VisitingIslandHUDBar visitingBar, HUDState state)
        {
            // Looked up in three steps: Managers, then World, both including inactive children,
            // and last a scene-wide FindObjectOfType, which returns only an active controller.
            WorldMapController worldMap = context.Managers.GetComponentInChildren<WorldMapController>(true);
            if (worldMap == null)
            {
                worldMap = context.World.GetComponentInChildren<WorldMapController>(true);
            }
            if (worldMap == null)
            {
                worldMap = Object.FindObjectOfType<WorldMapController>();
            }
            if (worldMap == null)
            {
                // With no controller found nothing is linked and no error is raised.
                return;
            }
            // SetIfUnset keeps any reference the controller already has, so a value set elsewhere
            // in the scene wins over these.
            SetIfUnset(worldMap, "_visitingHUDBarInstance", visitingBar);
            SetIfUnset(worldMap, "_hudStateInstance", state);
        }

        private static void SetIfUnset(object target, string fieldName, Object value)
        {
            // Looks up an instance field, public or not, on the target's runtime type; a private
            // field declared only in a base class is not found this way, and then nothing is set.
            FieldInfo field = target.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // The cast makes the null test use UnityEngine.Object's equality, so a destroyed
            // object counts as unset; for example a field holding a destroyed bar is overwritten
            // with the new one.
            if (field != null && (Object)field.GetValue(target) == null)
            {
                field.SetValue(target, value);
            }
        }

        private static CurrencyBarHUD CurrencyBar(GameObject parent, string name, string currency, string buttonName, UnityEngine.Events.UnityAction onAddClicked)
        {
            GameObject barObject = SceneBuilder.Child(parent, name);
            CurrencyBarHUD bar = barObject.AddComponent<CurrencyBarHUD>();
            // The currency string comes from the caller, a CIGGameState constant, and is stored in
            // the bar as is.
            SceneBuilder.SetField(bar, "_currency", currency);
            SceneBuilder.SetField(bar, "_amountLabel", SceneBuilder.Label(barObject, "Amount"));
            // The sale badge starts hidden, and the bar, not the view, keeps it.
            GameObject saleBadge = SceneBuilder.Child(barObject, "SaleBadge");
            saleBadge.AddComponent<Image>();
            saleBadge.SetActive(false);
            SceneBuilder.SetField(bar, "_saleBadge", saleBadge);
            SceneBuilder.Button(barObject, buttonName, onAddClicked);
            return bar;
        }

        /// <summary>
        /// A button with a countdown; HUDTimer.UpdateState shows or hides the whole button.
        /// </summary>
        private static HUDTimer TimerButton(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            GameObject button = SceneBuilder.Button(parent, name, onClick).gameObject;
            LocalizedText label = SceneBuilder.Label(button, "Timer");
            // The HUDTimer goes on the label's object, not the button's, and is the one value
            // returned; the button itself starts inactive.
            HUDTimer timer = label.gameObject.AddComponent<HUDTimer>();
            SceneBuilder.SetField(timer, "_timeLabel", label);
            button.SetActive(false);
            return timer;
        }

        private static void Stat(GameObject parent, HUDView view, string name, string sliderField, string labelField)
        {
            GameObject stat = SceneBuilder.Child(parent, name);
            SceneBuilder.SetField(view, sliderField, stat.AddComponent<Slider>());
            SceneBuilder.SetField(view, labelField, SceneBuilder.Label(stat, "Value"));
        }

        private static void Badge(GameObject button, HUDView view, string badgeField, string labelField)
        {
            GameObject badge = SceneBuilder.Child(button, "Badge");
            badge.AddComponent<Image>();
            SceneBuilder.SetField(view, labelField, SceneBuilder.Label(badge, "Count"));
            badge.SetActive(false);
            SceneBuilder.SetField(view, badgeField, badge);
        }

        /// <summary>
        /// A daily quest button; HUDView.UpdateDailyQuestButtons gives it its click and quest.
        /// </summary>
        private static DailyQuestButton DailyQuest(GameObject parent)
        {
            Button button = SceneBuilder.Button(parent, "DailyQuestButton", null);
            DailyQuestButton questButton = button.gameObject.AddComponent<DailyQuestButton>();
            GameObject icon = SceneBuilder.Child(button.gameObject, "Icon");
            GameObject claimableBadge = SceneBuilder.Child(button.gameObject, "ClaimableBadge");
            claimableBadge.AddComponent<Image>();
            claimableBadge.SetActive(false);
            SceneBuilder.SetField(questButton, "_button", button);
            // The Icon child's Image is added in the same call that binds it into _icon.
            SceneBuilder.SetField(questButton, "_icon", icon.AddComponent<Image>());
            SceneBuilder.SetField(questButton, "_claimableBadge", claimableBadge);
            // The whole quest button starts hidden, so unused slots stay out of sight.
            button.gameObject.SetActive(false);
            return questButton;
        }

        /// <summary>
        /// An ad effect: its button (hidden by AdEffectButton), the remaining-time fill over it
        /// and a badge.
        /// </summary>
        private static AdEffectButton AdEffect(GameObject parent, string name, string buttonName)
        {
            // The name doubles as the sprite name: for TimeEffect the button shows the TimeEffect
            // sprite and _grayScaleSprite gets TimeEffect_gray.
            GameObject effectObject = SceneBuilder.Child(parent, name);
            AdEffectButton effect = effectObject.AddComponent<AdEffectButton>();
            Button button = SceneBuilder.Button(effectObject, buttonName, effect.OnPressed);
            Image image = button.GetComponent<Image>();
            image.sprite = SceneBuilder.Sprite(name);
            // A Filled image starting at fillAmount 0, so no time fill shows over the button until
            // the effect sets it; fillAmount runs from 0 to 1.
            Image overlay = SceneBuilder.Child(button.gameObject, "Overlay").AddComponent<Image>();
            overlay.type = Image.Type.Filled;
            overlay.fillAmount = 0f;
            GameObject badge = SceneBuilder.Child(button.gameObject, "Badge");
            badge.AddComponent<Image>();
            badge.SetActive(false);
            SceneBuilder.SetField(effect, "_grayScaleSprite", SceneBuilder.Sprite(name + "_gray"));
            SceneBuilder.SetField(effect, "_image", image);
            SceneBuilder.SetField(effect, "_overlay", overlay);
            SceneBuilder.SetField(effect, "_badge", badge);
            SceneBuilder.SetField(effect, "_button", button);
            return effect;
        }

        private static RectTransform Rect(Component component)
        {
            return component.GetComponent<RectTransform>();
        }
    }
}
