/*
 * Builds the shop popup and the starter deals popup in code. Each popup gets its view and state
 * from PopupParts and a window, then child objects whose parts are handed to the view or to item
 * components through SceneBuilder.SetField, under the field name given as a string. In the shop,
 * one tab button per TabNames entry feeds a TabView. An IAP row takes the currency and crane item
 * prefabs. A sideways-scrolling building grid is filled by a RecyclerGridLayoutGroup from its own
 * item prefab. Item prefabs come from EngineLoop.BuildPrefab, and ShopItemParts lays out the parts
 * the IAP and crane items share.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The shop (currency packs, cranes and buildings, one tab each) and the starter deals.
    /// </summary>
    internal static class PopupShop
    {
        /// <summary>
        /// The tab buttons in the order of CIGEnums.ShopMenuTabs, whose values are the tab indices.
        /// </summary>
        private static readonly string[] TabNames = { "Cash", "Gold", "Cranes", "Residential", "Commercial", "Community", "Decoration" };

        public static void Build(GameSceneContext context)
        {
            // The two popups are built independently; neither uses an object made for the other.
            BuildShop(context);
            BuildStarterDeals(context);
        }

        private static void BuildShop(GameSceneContext context)
        {
            ShopPopupView view = PopupParts.View<ShopPopupView>(context, "ShopPopup");
            PopupParts.State<ShopPopupState>(context, view);
            GameObject window = PopupParts.Window(view);
            SceneBuilder.SetField(view, "_windowContainerTransform", window.GetComponent<RectTransform>());

            GameObject tabs = PopupParts.Container(window, "Tabs");
            tabs.AddComponent<HorizontalLayoutGroup>();
            TabView tabView = tabs.AddComponent<TabView>();
            // One "Selected" marker per tab, stored at the same index that the tab's button passes
            // to OnTabClicked.
            GameObject[] selectedTabs = new GameObject[TabNames.Length];
            for (int i = 0; i < TabNames.Length; i++)
            {
                Button tab = SceneBuilder.Button(tabs, TabNames[i] + "TabButton", null);
                // The index is stored with the listener as its argument, so each button sends its
                // own position: Gold sends 1 and Decoration sends 6. Reordering TabNames changes
                // the number each button sends.
                tab.onClick.AddPersistentListener<int>(tabView.OnTabClicked, i);
                // The label key is "shop_tab_" plus the lower-case tab name, e.g. "Residential"
                // gives "shop_tab_residential".
                PopupParts.Label(tab.gameObject, "Text", "shop_tab_" + TabNames[i].ToLower());
                selectedTabs[i] = PopupParts.Mark(tab.gameObject, "Selected", false);
                // Only the Cash and Gold tabs get a sale icon, and the view has a field for just
                // these two.
                if (TabNames[i] == "Cash")
                {
                    SceneBuilder.SetField(view, "_cashSaleIcon", SaleIcon(tab.gameObject));
                }
                else if (TabNames[i] == "Gold")
                {
                    SceneBuilder.SetField(view, "_goldSaleIcon", SaleIcon(tab.gameObject));
                }
            }
            SceneBuilder.SetField(tabView, "_selectedTabs", selectedTabs);
            SceneBuilder.SetField(view, "_tabView", tabView);

            GameObject iapItems = PopupParts.Container(window, "IAPItems");
            iapItems.AddComponent<HorizontalLayoutGroup>();
            SceneBuilder.SetField(view, "_iapItemsContainer", iapItems.transform);
            // The view gets only this one container for both the currency pack prefab and the
            // crane prefab.
            SceneBuilder.SetField(view, "_iapPrefab", IAPShopItemPrefab());
            SceneBuilder.SetField(view, "_cranePrefab", CraneShopItemPrefab());

            GameObject buildings = PopupParts.Container(window, "Buildings");
            SceneBuilder.SetField(view, "_buildingItemsContainter", buildings);
            ScrollRect scrollRect = PopupParts.Container(buildings, "ScrollRect").AddComponent<ScrollRect>();
            // Vertical scrolling is off, so the grid only scrolls sideways, matching the
            // horizontal scrollbar attached below.
            scrollRect.vertical = false;
            GameObject grid = PopupParts.Container(scrollRect.gameObject, "Grid");
            RectTransform gridRect = grid.GetComponent<RectTransform>();
            // The content is sized 1600 by 600 units; the ScrollRect scrolls over whatever of it
            // lies outside the view.
            gridRect.sizeDelta = new Vector2(1600f, 600f);
            scrollRect.content = gridRect;
            grid.AddComponent<GridLayoutGroup>();
            RecyclerGridLayoutGroup recycler = grid.AddComponent<RecyclerGridLayoutGroup>();
            // The building item prefab goes to the recycler, not the view; the view only receives
            // the recycler and the scroll rect.
            SceneBuilder.SetField(recycler, "_itemPrefab", BuildingShopItemPrefab());
            SceneBuilder.SetField(view, "_recyclerView", recycler);
            SceneBuilder.SetField(view, "_scrollRect", scrollRect);

            GameObject scrollbarContainer = PopupParts.Container(window, "ScrollbarContainer");
            Scrollbar scrollbar = PopupParts.Container(scrollbarContainer, "Scrollbar").AddComponent<Scrollbar>();
            // The scrollbar lives in its own container outside the ScrollRect, and the view keeps
            // that container rather than the bar.
            scrollRect.horizontalScrollbar = scrollbar;
            SceneBuilder.SetField(view, "_scrollbarContainer", scrollbarContainer);

            PopupParts.CloseButton(window, view);
        }

        private static GameObject SaleIcon(GameObject tab)
        {
            GameObject icon = PopupParts.Image(tab, "SaleIcon").gameObject;
            // Built hidden; the view receives the icon's object, not its Image.
            icon.SetActive(false);
            return icon;
        }

        /// <summary>
        /// The parts every shop item shows; the click goes through its "Button" child.
        /// </summary>
        private static T ShopItemParts<T>(string name) where T : ShopItem
        {
            T item = PopupParts.PrefabRoot<T>(name);
            GameObject root = item.gameObject;
            SceneBuilder.SetField(item, "_windowBackground", PopupParts.Image(root, "WindowBackground"));
            SceneBuilder.SetField(item, "_panel", PopupParts.Image(root, "Panel"));
            SceneBuilder.SetField(item, "_image", PopupParts.Image(root, "Image"));
            SceneBuilder.SetField(item, "_descriptionLabel", PopupParts.Label(root, "Description"));
            // The button is named "Button", which CraneShopItemPrefab looks up by that name; its
            // click calls OnItemClicked of this same item.
            Button button = SceneBuilder.Button(root, "Button", item.OnItemClicked);
            // Unlike the other parts, which sit on the item root, the price label is made under
            // the button.
            SceneBuilder.SetField(item, "_priceLabel", PopupParts.Label(button.gameObject, "Price"));
            return item;
        }

        private static IAPShopItem IAPShopItemPrefab()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                IAPShopItem item = ShopItemParts<IAPShopItem>("IAPShopItem");
                GameObject saleBadge = PopupParts.Image(item.gameObject, "SaleBadge").gameObject;
                // Both badges start hidden; the discount label is a child of the discount badge,
                // so it is hidden along with it.
                saleBadge.SetActive(false);
                SceneBuilder.SetField(item, "_saleBadge", saleBadge);
                GameObject discountBadge = PopupParts.Image(item.gameObject, "DiscountBadge").gameObject;
                discountBadge.SetActive(false);
                SceneBuilder.SetField(item, "_discountBadge", discountBadge);
                SceneBuilder.SetField(item, "_discountLabel", PopupParts.Label(discountBadge, "Discount"));
                return item.gameObject;
            });
            return prefab.GetComponent<IAPShopItem>();
        }

        /// <summary>
        /// The gold icon on its button, at "Button/CurrencyIcon", which the shop also copies onto
        /// the cash packs' buttons.
        /// </summary>
        private static CraneShopItem CraneShopItemPrefab()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                CraneShopItem item = ShopItemParts<CraneShopItem>("CraneShopItem");
                // Transform.Find relies on ShopItemParts naming its button "Button"; with any
                // other name, Find returns null and this line throws.
                Image currencyIcon = PopupParts.Image(item.transform.Find("Button").gameObject, "CurrencyIcon");
                SceneBuilder.SetField(item, "_goldCurrencyIcon", currencyIcon);
                return item.gameObject;
            });
            return prefab.GetComponent<CraneShopItem>();
        }

        private static GameObject BuildingShopItemPrefab()
        {
            // Unlike the other prefab builders, this returns the GameObject itself, which is what
            // the recycler is given.
            return EngineLoop.BuildPrefab(() =>
            {
                BuildingShopItem item = PopupParts.PrefabRoot<BuildingShopItem>("BuildingShopItem");
                GameObject root = item.gameObject;
                // The whole item root is the button, calling OnClicked, rather than a "Button"
                // child as in ShopItemParts.
                PopupParts.MakeButton(root, item.OnClicked);
                SceneBuilder.SetField(item, "_image", PopupParts.Image(root, "Image"));
                SceneBuilder.SetField(item, "_nameLabel", PopupParts.Label(root, "Name"));
                SceneBuilder.SetField(item, "_priceLabel", PopupParts.Label(root, "Price"));
                GameObject locked = PopupParts.Container(root, "Locked", false);
                SceneBuilder.SetField(item, "_lockedContainer", locked);
                // The unlock level label sits inside the locked container, so it shows and hides
                // with it.
                SceneBuilder.SetField(item, "_unlockLevelLabel", PopupParts.Label(locked, "UnlockLevel"));
                return root;
            });
        }

        /// <summary>
        /// The cash deal and the gold deal, each a panel whose background and buy button both buy.
        /// </summary>
        private static void BuildStarterDeals(GameSceneContext context)
        {
            StarterDealsPopupView view = PopupParts.View<StarterDealsPopupView>(context, "StarterDealsPopup");
            PopupParts.State<StarterDealsPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "starter_deals");
            SceneBuilder.SetField(view, "_timerLabel", PopupParts.Label(window, "Timer"));
            // The cash and gold deals are built alike; only their names and the view handler
            // differ.
            SceneBuilder.SetField(view, "_cashItem", StarterDeal(window, "CashDeal", "CashIAPButton", view.OnCashIAPClicked));
            SceneBuilder.SetField(view, "_goldItem", StarterDeal(window, "GoldDeal", "GoldIAPButton", view.OnGoldIAPClicked));
            PopupParts.CloseButton(window, view);
        }

        private static StarterDealItem StarterDeal(GameObject window, string name, string buttonName, UnityEngine.Events.UnityAction onClick)
        {
            GameObject root = PopupParts.Container(window, name);
            StarterDealItem item = root.AddComponent<StarterDealItem>();
            Button background = PopupParts.MakeButton(root, onClick);
            Image panel = PopupParts.Image(root, "Panel");
            SceneBuilder.SetField(item, "_backgroundButton", background);
            // _renderers lists the root's Image first and the panel second, both held as Graphic.
            SceneBuilder.SetField(item, "_renderers", new Graphic[] { root.GetComponent<Image>(), panel });
            SceneBuilder.SetField(item, "_amountLabel", PopupParts.Label(root, "Amount"));
            SceneBuilder.SetField(item, "_bonusAmountLabel", PopupParts.Label(root, "BonusAmount"));
            SceneBuilder.SetField(item, "_bonusTextLabel", PopupParts.Label(root, "BonusText"));
            Button buy = SceneBuilder.Button(root, buttonName, onClick);
            // The item keeps the buy button as a GameObject, while the background is kept as a
            // Button.
            SceneBuilder.SetField(item, "_button", buy.gameObject);
            SceneBuilder.SetField(item, "_priceLabel", PopupParts.Label(buy.gameObject, "Price"));
            return item;
        }
    }
}
