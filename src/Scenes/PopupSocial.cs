using IXBERO.Promo;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The social (QuanoTro) menu and its sub-popups, the other games, the cross-promotion and the
    /// leaderboards.
    /// </summary>
    internal static class PopupSocial
    {
        public static void Build(GameSceneContext context)
        {
            // The promo list the promo and other-games popups read.
            GameObject gamesObject = new GameObject("QuanoTroGames");
            gamesObject.transform.SetParent(context.Managers.transform, false);
            QuanoTroGames games = gamesObject.AddComponent<QuanoTroGames>();

            // The sub-popups open on top of the menu, the account creation on top of the login.
            PopupParts.State<SSPCreatePopupState>(context, PopupParts.TextPopup(context, "SSPCreatePopup", "SSP_MENU_YOU", "quanotro.coming"));
            BuildSSPLogin(context);
            PopupParts.State<SSPNewsletterPopupState>(context, PopupParts.TextPopup(context, "SSPNewsletterPopup", "newsletter", "quanotro.coming"));
            PopupParts.State<GiftsPopupState>(context, PopupParts.TextPopup(context, "GiftsPopup", "gifts", "quanotro.coming"));
            BuildOtherGames(context, games);
            BuildQuanoTroMenu(context);
            BuildPromo(context, games);
            BuildLeaderboards(context);
        }

        private static void BuildQuanoTroMenu(GameSceneContext context)
        {
            QuanoTroMenuPopupView view = PopupParts.View<QuanoTroMenuPopupView>(context, "QuanoTroMenuPopup");
            PopupParts.State<QuanoTroMenuPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            SceneBuilder.SetField(view, "_friendLabel", PopupParts.Label(window, "FriendCode"));
            PopupParts.Button(window, "YouButton", view.OnYouClicked, "SSP_MENU_YOU");
            Button gifts = PopupParts.Button(window, "GiftsButton", view.OnGiftsClicked, "gifts");
            SceneBuilder.SetField(view, "_giftsButton", gifts.gameObject);
            PopupParts.Button(window, "MoreGamesButton", view.OnMoreGamesClicked, "MORE_GAMES_BUTTON_LABEL");
            PopupParts.Button(window, "NewsletterButton", view.OnNewsletterClicked, "newsletter");
            PopupParts.Button(window, "FAQButton", view.OnFAQClicked, "faq");
            PopupParts.CloseButton(window, view);
        }

        private static void BuildSSPLogin(GameSceneContext context)
        {
            SSPLoginPopupView view = PopupParts.View<SSPLoginPopupView>(context, "SSPLoginPopup");
            PopupParts.State<SSPLoginPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "SSP_MENU_YOU");
            PopupParts.Button(window, "CreateAccountButton", view.OnCreateAccountClicked, "create_account");
            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// OtherGamesPopupState.Init does not initialise its view, so the view is built closed.
        /// </summary>
        private static void BuildOtherGames(GameSceneContext context, QuanoTroGames games)
        {
            OtherGamesPopupView view = PopupParts.View<OtherGamesPopupView>(context, "OtherGamesPopup");
            OtherGamesPopupState state = PopupParts.State<OtherGamesPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "MORE_GAMES_BUTTON_LABEL");
            ScrollRect scrollRect = PopupParts.Container(window, "ScrollRect").AddComponent<ScrollRect>();
            scrollRect.horizontal = false;
            GameObject grid = PopupParts.Container(scrollRect.gameObject, "Grid");
            grid.AddComponent<GridLayoutGroup>();
            scrollRect.content = grid.GetComponent<RectTransform>();
            scrollRect.verticalScrollbar = PopupParts.Container(window, "Scrollbar").AddComponent<Scrollbar>();
            SceneBuilder.SetField(view, "_scrollRect", scrollRect);
            PopupParts.CloseButton(window, view);

            SceneBuilder.SetField(state, "_quanoTroGamesInstance", games);
            SceneBuilder.SetField(state, "_otherGameItemPrefab", OtherGameItemPrefab());
            SceneBuilder.SetField(state, "_scrollRectTransform", grid.transform);

            view.gameObject.SetActive(false);
        }

        private static OtherGameItem OtherGameItemPrefab()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                OtherGameItem item = PopupParts.PrefabRoot<OtherGameItem>("OtherGameItem");
                item.gameObject.AddComponent<RawImage>();
                return item.gameObject;
            });
            return prefab.GetComponent<OtherGameItem>();
        }

        private static void BuildPromo(GameSceneContext context, QuanoTroGames games)
        {
            PromoPopupView view = PopupParts.View<PromoPopupView>(context, "PromoPopup");
            PromoPopupState state = PopupParts.State<PromoPopupState>(context, view);
            SceneBuilder.SetField(state, "ssGames", games);
            GameObject window = PopupParts.Window(view);

            SceneBuilder.SetField(view, "_appIcon", PopupParts.Container(window, "AppIcon").AddComponent<RawImage>());
            PopupParts.Button(window, "OpenInStoreButton", view.OnOpenInStoreClicked, "play");
            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// The global and country tabs, one row per player and a text for an empty board.
        /// </summary>
        private static void BuildLeaderboards(GameSceneContext context)
        {
            LeaderboardsPopupView view = PopupParts.View<LeaderboardsPopupView>(context, "LeaderboardsPopup");
            PopupParts.State<LeaderboardsPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            Button global = PopupParts.Button(window, "GlobalButton", view.OnGlobalClicked, "leaderboard_global");
            SceneBuilder.SetField(view, "_globalTabSelected", PopupParts.Mark(global.gameObject, "Selected", false));
            Button country = PopupParts.Button(window, "CountryButton", view.OnCountryClicked, "leaderboard_country");
            SceneBuilder.SetField(view, "_countryTabSelected", PopupParts.Mark(country.gameObject, "Selected", false));

            GameObject items = PopupParts.Container(window, "Items");
            items.AddComponent<VerticalLayoutGroup>();
            SceneBuilder.SetField(view, "_itemsContainer", items.transform);
            SceneBuilder.SetField(view, "_itemPrefab", LeaderboardItemPrefab());

            GameObject empty = PopupParts.Container(window, "Empty", false);
            PopupParts.Label(empty, "Text", "leaderboard_empty");
            SceneBuilder.SetField(view, "_emptyContainer", empty);
            PopupParts.CloseButton(window, view);
        }

        private static LeaderboardItem LeaderboardItemPrefab()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                LeaderboardItem item = PopupParts.PrefabRoot<LeaderboardItem>("LeaderboardItem");
                SceneBuilder.SetField(item, "_rankLabel", PopupParts.Label(item.gameObject, "Rank"));
                SceneBuilder.SetField(item, "_nameLabel", PopupParts.Label(item.gameObject, "Name"));
                SceneBuilder.SetField(item, "_scoreLabel", PopupParts.Label(item.gameObject, "Score"));
                Button visit = PopupParts.Button(item.gameObject, "VisitButton", item.OnVisitClicked, "visit");
                SceneBuilder.SetField(item, "_visitButton", visit.gameObject);
                return item.gameObject;
            });
            return prefab.GetComponent<LeaderboardItem>();
        }
    }
}
