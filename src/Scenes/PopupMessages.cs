/*
 * Builds the message and reward popups of the game scene. Every builder starts the same way: it
 * creates the view, attaches its state, takes the window, then adds labels, buttons and containers
 * under that window and stores them in the view's named fields. Build runs the seven builders in a
 * fixed order, so popups that must stack above others are created first. Row and card templates
 * (payment buttons, level-up building cards) are made through EngineLoop.BuildPrefab and handed to
 * the views as field values.
 */
using Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// Messages and rewards: the generic message, the speed-ups, money received, not enough
    /// currency, level up and the daily reward.
    /// </summary>
    internal static class PopupMessages
    {
        /// <summary>
        /// Length of the daily streak. It sizes the three per-day arrays and sets how many Day
        /// slots are built, so the view always gets exactly seven labels, seven today marks and
        /// seven collected marks.
        /// </summary>
        private const int DailyRewardDays = 7;

        /// <summary>
        /// The generic popup opens on top of any other, and the not-enough-currency popup on top
        /// of the popups that buy, so they come first.
        /// </summary>
        public static void Build(GameSceneContext context)
        {
            BuildGeneric(context);
            BuildMoreCashGold(context);
            BuildSpeedup(context);
            BuildBuildingSpeedup(context);
            BuildReceiveReward(context);
            BuildLevelUp(context);
            BuildDailyReward(context);
        }

        /// <summary>
        /// Title, body, icon, the green and red buttons with their labels and the close button.
        /// </summary>
        private static void BuildGeneric(GameSceneContext context)
        {
            // The same three calls open every builder: the view, then the state bound to that
            // view, then the window that every later part is parented to.
            GenericPopupView view = PopupParts.View<GenericPopupView>(context, "GenericPopup");
            PopupParts.State<GenericPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            // Title and body are given no localization key, unlike the fixed titles of the other
            // popups. Their text comes from the view through the stored labels.
            Image icon = PopupParts.Image(window, "Icon");
            SceneBuilder.SetField(view, "_icon", icon);
            SceneBuilder.SetField(view, "_titleLabel", PopupParts.Label(window, "Title"));
            SceneBuilder.SetField(view, "_bodyLabel", PopupParts.Label(window, "Body"));

            // A null key leaves the button's caption to the view through _greenLabel. That label
            // is found as the button's "Text" child, so if PopupParts.Button named it otherwise,
            // Find would return null and GetComponent would throw.
            Button green = PopupParts.Button(window, "GreenButton", view.OnGreenClicked, null);
            SceneBuilder.SetField(view, "_greenButton", green.gameObject);
            SceneBuilder.SetField(view, "_greenLabel", green.transform.Find("Text").GetComponent<LocalizedText>());

            // Built the same way as the green button, but wired to OnRedClicked, with its caption
            // also left to the view.
            Button red = PopupParts.Button(window, "RedButton", view.OnRedClicked, null);
            SceneBuilder.SetField(view, "_redButton", red.gameObject);
            SceneBuilder.SetField(view, "_redLabel", red.transform.Find("Text").GetComponent<LocalizedText>());

            // The view receives the close button's GameObject rather than the Button component, as
            // it does for the green and red buttons.
            SceneBuilder.SetField(view, "_closeButton", PopupParts.CloseButton(window, view).gameObject);
        }

        /// <summary>
        /// A fixed "speedup" title, a confirm button keyed "ok" and a "not_now" cancel. No close
        /// button is added, so these two buttons are the only controls built here.
        /// </summary>
        private static void BuildSpeedup(GameSceneContext context)
        {
            SpeedupPopupView view = PopupParts.View<SpeedupPopupView>(context, "SpeedupPopup");
            PopupParts.State<SpeedupPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "speedup");
            Button confirm = PopupParts.Button(window, "ConfirmButton", view.OnConfirmClicked, "ok");
            // The cost is a plain Text placed inside the confirm button. BuildBuildingSpeedup
            // fills a field of the same name with a LocalizedText instead.
            SceneBuilder.SetField(view, "_costLabel", SceneBuilder.Text(confirm.gameObject, "Cost"));
            PopupParts.Button(window, "CancelButton", view.OnCancelClicked, "not_now");
        }

        /// <summary>
        /// Like BuildSpeedup, except that the title comes from the view, the confirm button has no
        /// caption key so it shows only its cost, and a close button is added.
        /// </summary>
        private static void BuildBuildingSpeedup(GameSceneContext context)
        {
            BuildingSpeedupPopupView view = PopupParts.View<BuildingSpeedupPopupView>(context, "BuildingSpeedupPopup");
            PopupParts.State<BuildingSpeedupPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            SceneBuilder.SetField(view, "_titleLabel", PopupParts.Label(window, "Title"));
            PopupParts.Label(window, "Speedup", "speedup");
            Button confirm = PopupParts.Button(window, "ConfirmButton", view.OnConfirmClicked, null);
            SceneBuilder.SetField(view, "_costLabel", PopupParts.Label(confirm.gameObject, "Cost"));
            PopupParts.Button(window, "CancelButton", view.OnCancelClicked, "not_now");
            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// The Cash and Gold received; its overlay does nothing, so only the close button closes it.
        /// </summary>
        private static void BuildReceiveReward(GameSceneContext context)
        {
            ReceiveRewardPopupView view = PopupParts.View<ReceiveRewardPopupView>(context, "ReceiveRewardPopup");
            PopupParts.State<ReceiveRewardPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "reward_congratulations");
            // Cash and gold are built the same way. Each gets a group container, a fixed icon and
            // an amount label. The view keeps the group and the label, but not the icon.
            GameObject cash = PopupParts.Container(window, "CashReward");
            PopupParts.Image(cash, "CashIcon");
            SceneBuilder.SetField(view, "_cashRewardGroup", cash);
            SceneBuilder.SetField(view, "_cashAmount", PopupParts.Label(cash, "Amount"));

            GameObject gold = PopupParts.Container(window, "GoldReward");
            PopupParts.Image(gold, "GoldIcon");
            SceneBuilder.SetField(view, "_goldRewardGroup", gold);
            SceneBuilder.SetField(view, "_goldAmount", PopupParts.Label(gold, "Amount"));

            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// The body sits in Window/Content and the bank button in Window/Buttons, the path the
        /// view's three-argument UpdateInfo looks up from the body's grandparent.
        /// </summary>
        private static void BuildMoreCashGold(GameSceneContext context)
        {
            MoreCashGoldPopupView view = PopupParts.View<MoreCashGoldPopupView>(context, "MoreCashGoldPopup");
            PopupParts.State<MoreCashGoldPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            // BodyText must stay a direct child of Content, and Content a direct child of the
            // window, with Buttons beside it. Adding a level in between would change the body's
            // grandparent and break the lookup the summary describes.
            GameObject content = PopupParts.Container(window, "Content");
            SceneBuilder.SetField(view, "_bodyText", PopupParts.Label(content, "BodyText"));
            // Options sits inside Content with a vertical layout. The view is given its transform
            // together with the payment-button template, so the options it adds there stack top to
            // bottom.
            GameObject options = PopupParts.Container(content, "Options");
            options.AddComponent<VerticalLayoutGroup>();
            SceneBuilder.SetField(view, "_buttonsContainerTransform", options.transform);
            SceneBuilder.SetField(view, "_paymentButtonPrefab", BuyMoreCurrencyButtonPrefab());

            GameObject buttons = PopupParts.Container(window, "Buttons");
            // The bank button is built with SceneBuilder.Button and a separate BankText label. Its
            // caption is therefore not the "Text" child that PopupParts.Button gives the other
            // buttons.
            Button bank = SceneBuilder.Button(buttons, "BankButton", view.OnGoToBankClicked);
            PopupParts.Label(bank.gameObject, "BankText", "shop");
            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// Template for one payment option. The root BuyMoreCurrencyButton is itself the clickable
        /// button, wired to its own OnClicked, and carries a Text label the item fills in.
        /// </summary>
        private static GameObject BuyMoreCurrencyButtonPrefab()
        {
            return EngineLoop.BuildPrefab(() =>
            {
                BuyMoreCurrencyButton item = PopupParts.PrefabRoot<BuyMoreCurrencyButton>("BuyMoreCurrencyButton");
                PopupParts.MakeButton(item.gameObject, item.OnClicked);
                SceneBuilder.SetField(item, "_label", PopupParts.Label(item.gameObject, "Text"));
                return item.gameObject;
            });
        }

        /// <summary>
        /// The continue button closes the popup (LevelUpPopupState relabels it and clones it into
        /// the 30x reward button and the hidden button its ActivationEvent clicks); the close button
        /// goes through ShowFullVideo, which offers the 30x reward before closing.
        /// </summary>
        private static void BuildLevelUp(GameSceneContext context)
        {
            LevelUpPopupView view = PopupParts.View<LevelUpPopupView>(context, "LevelUpPopup");
            // Only here is the state kept in a local. The close button below calls its
            // ShowFullVideo directly instead of a view handler.
            LevelUpPopupState state = PopupParts.State<LevelUpPopupState>(context, view);
            GameObject window = PopupParts.Window(view);
            // The window opens and closes in 0.3 s.
            SceneBuilder.SetField(window.GetComponent<Tweener>(), "_animationTime", 0.3f);

            LocalizedText congratulations = PopupParts.Label(window, "Congratulations");
            SceneBuilder.SetField(view, "_congratulationsLevelReachedLabel", congratulations);
            Tweener titleTweener = PopupParts.Tweener(congratulations.gameObject, 0.1f);
            // Only the title tweener goes into _openTweeners. The rewards tweener is kept apart in
            // _rewardsTweener, so the view can drive the two separately.
            SceneBuilder.SetField(view, "_openTweeners", new[] { titleTweener });

            GameObject rewards = PopupParts.Container(window, "Rewards");
            SceneBuilder.SetField(view, "_rewardsTweener", PopupParts.Tweener(rewards, 0.1f));
            GameObject cash = PopupParts.Container(rewards, "CashReward");
            PopupParts.Image(cash, "CashIcon");
            SceneBuilder.SetField(view, "_cashRewardContainer", cash);
            SceneBuilder.SetField(view, "_cashRewardText", PopupParts.Label(cash, "Amount"));
            GameObject gold = PopupParts.Container(rewards, "GoldReward");
            PopupParts.Image(gold, "GoldIcon");
            SceneBuilder.SetField(view, "_goldRewardContainer", gold);
            SceneBuilder.SetField(view, "_goldRewardText", PopupParts.Label(gold, "Amount"));

            GameObject newBuildings = PopupParts.Container(window, "NewBuildings");
            SceneBuilder.SetField(view, "_newBuildingsContainer", newBuildings);
            GameObject scrollObject = PopupParts.Container(newBuildings, "ScrollRect");
            // The card strip scrolls only sideways: vertical is off and Content gets a horizontal
            // layout. The ScrollRect's content has to be Content's RectTransform, or the
            // ScrollRect has nothing to move.
            ScrollRect scrollRect = scrollObject.AddComponent<ScrollRect>();
            GameObject items = PopupParts.Container(scrollObject, "Content");
            scrollRect.content = items.GetComponent<RectTransform>();
            scrollRect.vertical = false;
            SceneBuilder.SetField(view, "_scrollRect", scrollRect);
            SceneBuilder.SetField(view, "_itemLayout", items.AddComponent<HorizontalLayoutGroup>());
            SceneBuilder.SetField(view, "_levelUpBuildingPrefab", LevelUpBuildingPrefab());

            // The card in the middle is shown full size, one 600 units away at 0.7.
            SceneBuilder.SetField(view, "_itemScaleCurve", AnimationCurve.Linear(0f, 1f, 600f, 0.7f));
            // Each snap curve eases from 0 to 1. The slide-in curve ends at time 0.1, half the 0.2
            // of the normal and back-to-centre snaps.
            SceneBuilder.SetField(view, "_snapAnimationCurve", AnimationCurve.EaseInOut(0f, 0f, 0.2f, 1f));
            SceneBuilder.SetField(view, "_slideInSnapAnimationCurve", AnimationCurve.EaseInOut(0f, 0f, 0.1f, 1f));
            SceneBuilder.SetField(view, "_backToCenterSnapAnimationCurve", AnimationCurve.EaseInOut(0f, 0f, 0.2f, 1f));
            SceneBuilder.SetField(view, "_startAnimationDelay", 0.05f);
            SceneBuilder.SetField(view, "_slideStartDelay", 0.05f);
            SceneBuilder.SetField(view, "_slideItemDelay", 0.02f);

            GameObject particles = PopupParts.Container(window, "Particles");
            // A ParticleSystem is added with its default settings; nothing is configured here.
            SceneBuilder.SetField(view, "_particleSystem", particles.AddComponent<ParticleSystem>());

            Button continueButton = PopupParts.Button(window, "ContinueButton", view.OnCloseClicked, "continue_message");
            SceneBuilder.SetField(view, "_continueButton", continueButton.gameObject);
            // The close button is built with SceneBuilder.Button and given the "close_button"
            // sprite by hand, rather than through PopupParts.CloseButton. This lets it call
            // ShowFullVideo on the state instead of closing the view.
            Button close = SceneBuilder.Button(window, "CloseButton", state.ShowFullVideo);
            close.GetComponent<Image>().sprite = SceneBuilder.Sprite("close_button");

            // In front of the window while the cards slide in; a tap skips the animation.
            Button animationOverlay = SceneBuilder.Button(view.gameObject, "AnimationOverlay", view.OnAnimationOverlayClicked);
            // Alpha 0 makes the overlay invisible while it still takes taps. It is created under
            // the view after the window, so it comes later in sibling order, which Unity UI draws
            // on top.
            animationOverlay.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            // It starts inactive and blocks nothing. Nothing here switches it on; the view
            // receives it through _animationOverlay.
            animationOverlay.gameObject.SetActive(false);
            SceneBuilder.SetField(view, "_animationOverlay", animationOverlay.gameObject);
        }

        /// <summary>
        /// Template for a level-up building card. The root carries its own slide-in tweener, the
        /// front image sits inside ImageContainer, and a NewMarker image and a name label sit
        /// beside it.
        /// </summary>
        private static LevelUpBuilding LevelUpBuildingPrefab()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                LevelUpBuilding card = PopupParts.PrefabRoot<LevelUpBuilding>("LevelUpBuilding");
                SceneBuilder.SetField(card, "_slideInTweener", PopupParts.Tweener(card.gameObject, 0.1f));
                GameObject imageContainer = PopupParts.Container(card.gameObject, "ImageContainer");
                SceneBuilder.SetField(card, "_imageContainer", imageContainer);
                SceneBuilder.SetField(card, "_frontImage", PopupParts.Image(imageContainer, "Image"));
                SceneBuilder.SetField(card, "_marker", PopupParts.Image(card.gameObject, "NewMarker"));
                SceneBuilder.SetField(card, "_name", PopupParts.Label(card.gameObject, "Name"));
                return card.gameObject;
            });
            // The template is built as a GameObject; the view's field takes the LevelUpBuilding
            // component at its root.
            return prefab.GetComponent<LevelUpBuilding>();
        }

        /// <summary>
        /// One slot per day of a week's streak: the reward, a mark for today and one for the days
        /// already collected.
        /// </summary>
        private static void BuildDailyReward(GameSceneContext context)
        {
            DailyRewardPopupView view = PopupParts.View<DailyRewardPopupView>(context, "DailyRewardPopup");
            PopupParts.State<DailyRewardPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "daily_reward");
            GameObject days = PopupParts.Container(window, "Days");
            days.AddComponent<HorizontalLayoutGroup>();
            LocalizedText[] rewardLabels = new LocalizedText[DailyRewardDays];
            GameObject[] todayMarks = new GameObject[DailyRewardDays];
            GameObject[] collectedMarks = new GameObject[DailyRewardDays];
            // Creates Day1 to Day7. Index i holds day i + 1, so the three arrays line up by index:
            // rewardLabels[0], todayMarks[0] and collectedMarks[0] all belong to Day1.
            for (int i = 0; i < DailyRewardDays; i++)
            {
                GameObject day = PopupParts.Container(days, "Day" + (i + 1));
                rewardLabels[i] = PopupParts.Label(day, "Reward");
                todayMarks[i] = PopupParts.Mark(day, "Today", false);
                collectedMarks[i] = PopupParts.Mark(day, "Collected", false);
            }
            SceneBuilder.SetField(view, "_dayRewardLabels", rewardLabels);
            SceneBuilder.SetField(view, "_dayTodayMarks", todayMarks);
            SceneBuilder.SetField(view, "_dayCollectedMarks", collectedMarks);

            // Neither button is stored in the view; both are wired straight to its handlers. No
            // close button is built for this popup, so these two are its only controls.
            PopupParts.Button(window, "CollectButton", view.OnCollectClicked, "rewards.collect");
            PopupParts.Button(window, "VideoButton", view.OnCollectDoubleClicked, "rewards.collect_double");
        }
    }
}
