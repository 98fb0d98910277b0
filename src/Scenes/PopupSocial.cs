/*
 * Builds the social popups: the QuanoTro menu, login and account creation, newsletter, gifts,
 * other games, promo and leaderboards. Each gets a view and a state from PopupParts and a window
 * of labels, buttons and fields, handed over through SceneBuilder.SetField. Build makes the single
 * QuanoTroGames object first, since two of the builders take it as an argument. Shared helpers
 * build the account form, the input fields and the titled lists. The row prefabs for gifts,
 * players, other games and leaderboard entries are made through EngineLoop.BuildPrefab and given
 * to the popup or state that uses them.
 */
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
            // With worldPositionStays false, the object keeps its local position under the
            // managers' transform rather than its world position.
            gamesObject.transform.SetParent(context.Managers.transform, false);
            QuanoTroGames games = gamesObject.AddComponent<QuanoTroGames>();

            // The sub-popups open on top of the menu, the account creation on top of the login.
            BuildSSPCreate(context);
            BuildSSPLogin(context);
            BuildNewsletter(context);
            BuildGifts(context);
            BuildOtherGames(context, games);
            BuildQuanoTroMenu(context);
            BuildPromo(context, games);
            BuildLeaderboards(context);
        }

        /// <summary>
        /// No MoreGamesButton: the code keeps other games off, so their popup never opens.
        /// </summary>
        private static void BuildQuanoTroMenu(GameSceneContext context)
        {
            QuanoTroMenuPopupView view = PopupParts.View<QuanoTroMenuPopupView>(context, "QuanoTroMenuPopup");
            PopupParts.State<QuanoTroMenuPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            // The view keeps only the friend code label and the gifts button's object; the You,
            // Newsletter and FAQ buttons are wired to their handlers and not stored.
            SceneBuilder.SetField(view, "_friendLabel", PopupParts.Label(window, "FriendCode"));
            // The You button uses "SSP_MENU_YOU", the same key the login popup uses as its title.
            PopupParts.Button(window, "YouButton", view.OnYouClicked, "SSP_MENU_YOU");
            Button gifts = PopupParts.Button(window, "GiftsButton", view.OnGiftsClicked, "gifts");
            SceneBuilder.SetField(view, "_giftsButton", gifts.gameObject);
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
            // The login button is built as the argument, so it is created before the username and
            // password fields; AccountForm then stores it as the view's submit button.
            AccountForm(window, view, PopupParts.Button(window, "LoginButton", view.OnLoginClicked, "login"));
            // The create-account button sits outside the form and is not stored on the view.
            PopupParts.Button(window, "CreateAccountButton", view.OnCreateAccountClicked, "create_account");
            PopupParts.CloseButton(window, view);
        }

        private static void BuildSSPCreate(GameSceneContext context)
        {
            SSPCreatePopupView view = PopupParts.View<SSPCreatePopupView>(context, "SSPCreatePopup");
            PopupParts.State<SSPCreatePopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "create_account");
            // The submit button here carries the same "create_account" key as this popup's title
            // and the login popup's create button.
            AccountForm(window, view, PopupParts.Button(window, "CreateButton", view.OnCreateClicked, "create_account"));
            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// The name and password fields and the message of an account popup.
        /// </summary>
        private static void AccountForm(GameObject window, SSPAccountPopupView view, Button submit)
        {
            // The login and create views both come in through the SSPAccountPopupView parameter,
            // so the same four fields are set on each.
            SceneBuilder.SetField(view, "_usernameField", Field(window, "UsernameField", InputField.ContentType.Name));
            // ContentType.Password makes the field mask what is typed, while the username uses
            // ContentType.Name.
            SceneBuilder.SetField(view, "_passwordField", Field(window, "PasswordField", InputField.ContentType.Password));
            SceneBuilder.SetField(view, "_submitButton", submit);
            SceneBuilder.SetField(view, "_messageLabel", PopupParts.Label(window, "Message"));
        }

        private static void BuildNewsletter(GameSceneContext context)
        {
            SSPNewsletterPopupView view = PopupParts.View<SSPNewsletterPopupView>(context, "SSPNewsletterPopup");
            PopupParts.State<SSPNewsletterPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "newsletter");
            PopupParts.Label(window, "Body", "newsletter_body");
            // The email field uses ContentType.EmailAddress; the subscribe button is stored as a
            // Button, not as its object.
            SceneBuilder.SetField(view, "_emailField", Field(window, "EmailField", InputField.ContentType.EmailAddress));
            SceneBuilder.SetField(view, "_subscribeButton", PopupParts.Button(window, "SubscribeButton", view.OnSubscribeClicked, "newsletter_subscribe"));
            SceneBuilder.SetField(view, "_messageLabel", PopupParts.Label(window, "Message"));
            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// The message, then the gifts, friends, requests and blocked players (one row prefab for
        /// the players), the invite field and a refresh button.
        /// </summary>
        private static void BuildGifts(GameSceneContext context)
        {
            GiftsPopupView view = PopupParts.View<GiftsPopupView>(context, "GiftsPopup");
            PopupParts.State<GiftsPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "gifts");
            SceneBuilder.SetField(view, "_messageLabel", PopupParts.Label(window, "Message"));
            GameObject content = PopupParts.Container(window, "Content");
            // All four lists, the invite field and both buttons sit under Content, which the view
            // also receives as a whole.
            SceneBuilder.SetField(view, "_content", content);
            // Each container the view receives is a list's Items child, not the list itself, so
            // rows land below that list's title.
            SceneBuilder.SetField(view, "_giftsContainer", List(content, "Gifts", "gifts"));
            SceneBuilder.SetField(view, "_friendsContainer", List(content, "Friends", "friends"));
            SceneBuilder.SetField(view, "_requestsContainer", List(content, "Requests", "friend_requests"));
            SceneBuilder.SetField(view, "_blockedContainer", List(content, "Blocked", "friends_blocked"));
            // The invite field uses the name content type, like the account username.
            SceneBuilder.SetField(view, "_inviteField", Field(content, "InviteField", InputField.ContentType.Name));
            PopupParts.Button(content, "InviteButton", view.OnInviteClicked, "friend_invite");
            // The invite and refresh buttons are wired to the view's handlers but not stored.
            PopupParts.Button(content, "RefreshButton", view.OnRefreshClicked, "refresh");
            SceneBuilder.SetField(view, "_giftItemPrefab", GiftItemPrefab());
            SceneBuilder.SetField(view, "_friendItemPrefab", FriendItemPrefab());
            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// A titled list whose rows go under its "Items" child.
        /// </summary>
        private static Transform List(GameObject parent, string name, string titleKey)
        {
            GameObject list = PopupParts.Container(parent, name);
            PopupParts.Label(list, "Title", titleKey);
            GameObject items = PopupParts.Container(list, "Items");
            // Only Items gets the VerticalLayoutGroup, so rows stack inside it while the title
            // stays out of that layout.
            items.AddComponent<VerticalLayoutGroup>();
            // Returns Items, not the list object, so callers place rows there and never beside the
            // title.
            return items.transform;
        }

        private static InputField Field(GameObject parent, string name, InputField.ContentType contentType)
        {
            GameObject go = SceneBuilder.Child(parent, name);
            // The background Image, with the "input_field" sprite, goes on the object first, then
            // the InputField on the same object.
            go.AddComponent<Image>().sprite = SceneBuilder.Sprite("input_field");
            InputField field = go.AddComponent<InputField>();
            // The content type decides what the field accepts and how it shows it, e.g. Password
            // hides the characters.
            field.contentType = contentType;
            return field;
        }

        private static GiftItem GiftItemPrefab()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GiftItem item = PopupParts.PrefabRoot<GiftItem>("GiftItem");
                // The gift text is the only stored part; the claim button calls OnClaimClicked of
                // the same item and is not stored.
                SceneBuilder.SetField(item, "_label", PopupParts.Label(item.gameObject, "Text"));
                PopupParts.Button(item.gameObject, "ClaimButton", item.OnClaimClicked, "gift_claim");
                return item.gameObject;
            });
            return prefab.GetComponent<GiftItem>();
        }

        private static FriendItem FriendItemPrefab()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                FriendItem item = PopupParts.PrefabRoot<FriendItem>("FriendItem");
                SceneBuilder.SetField(item, "_nameLabel", PopupParts.Label(item.gameObject, "Name"));
                SceneBuilder.SetField(item, "_sendGiftButton", PopupParts.Button(item.gameObject, "SendGiftButton", item.OnSendGiftClicked, "gift_send"));
                // Accept, block and unblock are kept as GameObjects while send-gift is kept as a
                // Button; all four are built on every row, whichever list it joins.
                SceneBuilder.SetField(item, "_acceptButton", PopupParts.Button(item.gameObject, "AcceptButton", item.OnAcceptClicked, "friend_accept").gameObject);
                SceneBuilder.SetField(item, "_blockButton", PopupParts.Button(item.gameObject, "BlockButton", item.OnBlockClicked, "friend_block").gameObject);
                SceneBuilder.SetField(item, "_unblockButton", PopupParts.Button(item.gameObject, "UnblockButton", item.OnUnblockClicked, "friend_unblock").gameObject);
                return item.gameObject;
            });
            return prefab.GetComponent<FriendItem>();
        }

        /// <summary>
        /// OtherGamesPopupState.Init does not initialise its view, so the view is built closed.
        /// </summary>
        private static void BuildOtherGames(GameSceneContext context, QuanoTroGames games)
        {
            OtherGamesPopupView view = PopupParts.View<OtherGamesPopupView>(context, "OtherGamesPopup");
            // This builder keeps the state because the games, the row prefab and the grid go to
            // the state rather than the view.
            OtherGamesPopupState state = PopupParts.State<OtherGamesPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "MORE_GAMES_BUTTON_LABEL");
            ScrollRect scrollRect = PopupParts.Container(window, "ScrollRect").AddComponent<ScrollRect>();
            // Horizontal scrolling is off, the opposite of the shop grid, so the scrollbar set
            // here is the vertical one.
            scrollRect.horizontal = false;
            GameObject grid = PopupParts.Container(scrollRect.gameObject, "Grid");
            grid.AddComponent<GridLayoutGroup>();
            scrollRect.content = grid.GetComponent<RectTransform>();
            // The scrollbar is a sibling of the ScrollRect under the window, not inside it.
            scrollRect.verticalScrollbar = PopupParts.Container(window, "Scrollbar").AddComponent<Scrollbar>();
            SceneBuilder.SetField(view, "_scrollRect", scrollRect);
            PopupParts.CloseButton(window, view);

            SceneBuilder.SetField(state, "_quanoTroGamesInstance", games);
            SceneBuilder.SetField(state, "_otherGameItemPrefab", OtherGameItemPrefab());
            // The state receives the grid, which is the ScrollRect's content, under
            // _scrollRectTransform.
            SceneBuilder.SetField(state, "_scrollRectTransform", grid.transform);

            view.gameObject.SetActive(false);
        }

        private static OtherGameItem OtherGameItemPrefab()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                OtherGameItem item = PopupParts.PrefabRoot<OtherGameItem>("OtherGameItem");
                // A row is just the OtherGameItem component and a RawImage, with no button or
                // label built here.
                item.gameObject.AddComponent<RawImage>();
                return item.gameObject;
            });
            return prefab.GetComponent<OtherGameItem>();
        }

        private static void BuildPromo(GameSceneContext context, QuanoTroGames games)
        {
            PromoPopupView view = PopupParts.View<PromoPopupView>(context, "PromoPopup");
            PromoPopupState state = PopupParts.State<PromoPopupState>(context, view);
            // The promo state takes the games under "ssGames", set before its window is made.
            SceneBuilder.SetField(state, "ssGames", games);
            GameObject window = PopupParts.Window(view);

            // The app icon is a RawImage, like the other-game rows.
            SceneBuilder.SetField(view, "_appIcon", PopupParts.Container(window, "AppIcon").AddComponent<RawImage>());
            // The store button is labelled with the "play" key and calls OnOpenInStoreClicked.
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
            // Each tab button gets its own "Selected" marker, made with false like the shop's tab
            // markers, and the view keeps both markers.
            SceneBuilder.SetField(view, "_globalTabSelected", PopupParts.Mark(global.gameObject, "Selected", false));
            Button country = PopupParts.Button(window, "CountryButton", view.OnCountryClicked, "leaderboard_country");
            SceneBuilder.SetField(view, "_countryTabSelected", PopupParts.Mark(country.gameObject, "Selected", false));

            GameObject items = PopupParts.Container(window, "Items");
            // Items stacks rows vertically and is given to the view alongside the row prefab.
            items.AddComponent<VerticalLayoutGroup>();
            SceneBuilder.SetField(view, "_itemsContainer", items.transform);
            SceneBuilder.SetField(view, "_itemPrefab", LeaderboardItemPrefab());

            // The empty container is made with false, holds only the empty-board text, and is kept
            // by the view.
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
                // Rank, name and score are stored labels; the visit button's object is kept, and
                // its click calls OnVisitClicked of the row.
                Button visit = PopupParts.Button(item.gameObject, "VisitButton", item.OnVisitClicked, "visit");
                SceneBuilder.SetField(item, "_visitButton", visit.gameObject);
                return item.gameObject;
            });
            return prefab.GetComponent<LeaderboardItem>();
        }
    }
}
