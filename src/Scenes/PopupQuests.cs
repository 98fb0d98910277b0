/*
 * Builds the quest popup: a daily and an ongoing header, a vertically stacked Items list and a
 * QuestItem row template, all handed to the view. QuestItemPrefab assembles one row through
 * EngineLoop.BuildPrefab. Each row has a type icon and a done icon, a description, a progress
 * slider, a reward amount with gold, XP and cash icons, a claim button wrapped in an
 * InteractableButton, and a banner with its own tweeners and particles. Every part of a row is
 * stored on the QuestItem itself. The view keeps only the headers, the list transform and the
 * template.
 */
using CIG;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The quest popup (daily or ongoing quests) and its QuestItem rows.
    /// </summary>
    internal static class PopupQuests
    {
        public static void Build(GameSceneContext context)
        {
            QuestPopupView view = PopupParts.View<QuestPopupView>(context, "QuestPopup");
            PopupParts.State<QuestPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            GameObject dailyHeader = PopupParts.Container(window, "DailyQuestsHeader");
            PopupParts.Label(dailyHeader, "Text", "daily_quests");
            SceneBuilder.SetField(view, "_dailyQuestsHeader", dailyHeader);
            // The ongoing header gets a false argument where the daily one uses the default. The
            // view holds both header objects.
            GameObject ongoingHeader = PopupParts.Container(window, "OngoingQuestsHeader", false);
            PopupParts.Label(ongoingHeader, "Text", "quests");
            SceneBuilder.SetField(view, "_ongoingQuestsHeader", ongoingHeader);

            GameObject items = PopupParts.Container(window, "Items");
            items.AddComponent<VerticalLayoutGroup>();
            SceneBuilder.SetField(view, "_itemsContainer", items.transform);
            SceneBuilder.SetField(view, "_questItemPrefab", QuestItemPrefab());
            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// A quest row. QuestItem looks up "Description" beside its claim button, and the claim
        /// button's "Text" label in the copy it makes for the doubled reward.
        /// </summary>
        private static QuestItem QuestItemPrefab()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                QuestItem item = PopupParts.PrefabRoot<QuestItem>("QuestItem");
                GameObject root = item.gameObject;

                // The row also gets a CurrencyAnimationSource on its own root, and the item is
                // given that component.
                SceneBuilder.SetField(item, "_currencyAnimationSource", root.AddComponent<CurrencyAnimationSource>());
                SceneBuilder.SetField(item, "_questTypeIcon", PopupParts.Image(root, "QuestTypeIcon"));
                Image doneIcon = PopupParts.Image(root, "QuestDoneIcon");
                // Disabling the Image hides the done icon while its GameObject stays active.
                doneIcon.enabled = false;
                SceneBuilder.SetField(item, "_questDoneIcon", doneIcon);
                SceneBuilder.SetField(item, "_description", PopupParts.Label(root, "Description"));

                GameObject bar = PopupParts.Container(root, "ProgressBar");
                Slider slider = bar.AddComponent<Slider>();
                SceneBuilder.SetField(item, "_progressBar", slider);
                // The fill image goes to the item directly as _progressBarFill; it is not linked
                // to the slider here.
                SceneBuilder.SetField(item, "_progressBarFill", PopupParts.Image(bar, "Fill"));
                SceneBuilder.SetField(item, "_progressLabel", SceneBuilder.Text(bar, "Progress"));

                GameObject reward = PopupParts.Container(root, "Reward");
                SceneBuilder.SetField(item, "_rewardContainer", reward);
                SceneBuilder.SetField(item, "_rewardLabel", PopupParts.Label(reward, "Amount"));
                SceneBuilder.SetField(item, "_goldIcon", PopupParts.Image(reward, "GoldIcon"));
                SceneBuilder.SetField(item, "_xpIcon", PopupParts.Image(reward, "XPIcon"));
                SceneBuilder.SetField(item, "_cashIcon", PopupParts.Image(reward, "CashIcon"));

                Button claim = SceneBuilder.Button(root, "ClaimRewardButton", item.OnClaimRewardClicked);
                LocalizedText claimText = PopupParts.Label(claim.gameObject, "Text", "rewards.collect");
                // The InteractableButton is given the claim button, its image, its label, both
                // sprites and both text colours, and starts interactable. Enabled, it uses the
                // green sprite with white text; disabled, the grey sprite with grey text.
                InteractableButton interactable = claim.gameObject.AddComponent<InteractableButton>();
                SceneBuilder.SetField(interactable, "_image", claim.GetComponent<Image>());
                SceneBuilder.SetField(interactable, "_button", claim);
                SceneBuilder.SetField(interactable, "_text", claimText);
                SceneBuilder.SetField(interactable, "_interactable", true);
                SceneBuilder.SetField(interactable, "_interactableButtonSprite", SceneBuilder.Sprite("button_green"));
                SceneBuilder.SetField(interactable, "_nonInteractableButtonSprite", SceneBuilder.Sprite("button_grey"));
                SceneBuilder.SetField(interactable, "_interactableTextColor", Color.white);
                SceneBuilder.SetField(interactable, "_nonInteractableTextColor", Color.grey);
                SceneBuilder.SetField(item, "_claimRewardButton", interactable);
                SceneBuilder.SetField(item, "_claimRewardButtonText", claimText);
                // The claim button starts inactive. The item reaches it through the
                // InteractableButton, not the Button.
                claim.gameObject.SetActive(false);

                Image banner = PopupParts.Image(root, "ClaimRewardBanner");
                SceneBuilder.SetField(item, "_claimRewardBanner", banner);
                SceneBuilder.SetField(item, "_bannerTweener", PopupParts.Tweener(banner.gameObject, 0.2f));
                Text bannerText = SceneBuilder.Text(banner.gameObject, "BannerText");
                SceneBuilder.SetField(item, "_claimRewardBannerText", bannerText);
                SceneBuilder.SetField(item, "_textTweener", PopupParts.Tweener(bannerText.gameObject, 0.2f));
                GameObject particles = PopupParts.Container(banner.gameObject, "Particles");
                ParticleSystem bannerParticles = particles.AddComponent<ParticleSystem>();
                // ParticleSystem.MainModule is a struct, but it writes through to the system, so
                // setting duration and startLifetime on this copy changes the banner particles.
                ParticleSystem.MainModule main = bannerParticles.main;
                main.duration = 0.3f;
                main.startLifetime = 0.2f;
                SceneBuilder.SetField(item, "_bannerParticles", bannerParticles);
                // The banner starts inactive, and its text, tweeners and particles are hidden with
                // it because they sit under it.
                banner.gameObject.SetActive(false);
                return root;
            });
            // The item field takes the QuestItem component at the template's root.
            return prefab.GetComponent<QuestItem>();
        }
    }
}
