/*
 * Builds the island's building-related popups in code, each the same way. PopupParts.View makes
 * the view, PopupParts.State pairs a state with it and PopupParts.Window gives the parent for its
 * widgets. Each widget is then bound into a view field by name while its buttons call the view's
 * handlers. The two queue popups both take a BuildDemolishPopupView, so their item list and
 * speed-up button come from the same helpers. Road selection also gives its state the road,
 * walkway and river prefabs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The island's popups: placing a building, a building's info, the demolition and
    /// construction queues, buying land, the road tool and the unlock buildings.
    /// </summary>
    internal static class PopupBuildings
    {
        /// <summary>
        /// Made before the shop, which opens the building popup (a preview) on top of it.
        /// </summary>
        public static void Build(GameSceneContext context)
        {
            BuildBuilding(context);
            BuildBuildConfirm(context);
            BuildBulldozerQueue(context);
            BuildCraneQueue(context);
            BuildBuyExpansion(context);
            BuildRoadSelection(context);
            BuildUnlockBuilding(context);
        }

        /// <summary>
        /// A bar without overlay, so the island stays usable while the building is dragged.
        /// </summary>
        private static void BuildBuildConfirm(GameSceneContext context)
        {
            // The false here is the difference from the other popups, which use View's default;
            // both bars made this way are the ones without overlay.
            BuildConfirmPopupView view = PopupParts.View<BuildConfirmPopupView>(context, "BuildConfirmPopup", false);
            PopupParts.State<BuildConfirmPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            // The hint label starts hidden and the view keeps it.
            LocalizedText hint = PopupParts.Label(window, "Hint");
            hint.gameObject.SetActive(false);
            SceneBuilder.SetField(view, "_hintLabel", hint);

            // The last string of each button (ok, back, flip) is a fixed text key, unlike labels
            // bound to the view for live text.
            PopupParts.Button(window, "FinishButton", view.OnFinishClicked, "ok");
            PopupParts.Button(window, "CancelButton", view.OnCancelClicked, "back");
            PopupParts.Button(window, "FlipButton", view.OnFlipClicked, "flip");

            // The instant-finish group sits in its own container the view keeps, so the gold
            // button and its cost can be hidden as one.
            GameObject immediate = PopupParts.Container(window, "Immediate");
            SceneBuilder.SetField(view, "_immediateContainer", immediate);
            Button immediateButton = SceneBuilder.Button(immediate, "ImmediateButton", view.OnImmediateClicked);
            PopupParts.Image(immediateButton.gameObject, "GoldIcon");
            SceneBuilder.SetField(view, "_immediateCostLabel", PopupParts.Label(immediateButton.gameObject, "Cost"));
        }

        /// <summary>
        /// Name, subtitle, picture, surface, one info line per property, the info text and the
        /// green upgrade/activate/buy button with its price.
        /// </summary>
        private static void BuildBuilding(GameSceneContext context)
        {
            BuildingPopupView view = PopupParts.View<BuildingPopupView>(context, "BuildingPopup");
            PopupParts.State<BuildingPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            SceneBuilder.SetField(view, "_titleLabel", PopupParts.Label(window, "Title"));
            SceneBuilder.SetField(view, "_subtitleLabel", PopupParts.Label(window, "Subtitle"));
            SceneBuilder.SetField(view, "_buildingImage", PopupParts.Image(window, "BuildingImage"));

            // The surface row starts hidden; the view holds both the container and its image.
            GameObject surface = PopupParts.Container(window, "SurfaceType", false);
            SceneBuilder.SetField(view, "_surfaceTypeContainer", surface);
            SceneBuilder.SetField(view, "_surfaceTypeImage", PopupParts.Image(surface, "Image"));

            GameObject lines = PopupParts.Container(window, "InfoLines");
            lines.AddComponent<VerticalLayoutGroup>();
            // One info row per entry, in this order, each under a child named by the enum's
            // ToString, such as People or TimeUntilProfit; adding a property here adds a row with
            // no other change.
            CIGEnums.BuildingProperty[] properties =
            {
                CIGEnums.BuildingProperty.People,
                CIGEnums.BuildingProperty.Employees,
                CIGEnums.BuildingProperty.Profit,
                CIGEnums.BuildingProperty.ProfitXp,
                CIGEnums.BuildingProperty.TimeUntilProfit,
                CIGEnums.BuildingProperty.Happiness,
                CIGEnums.BuildingProperty.ConstructionXp
            };
            List<BuildingPopupView.InfoLine> infoLines = new List<BuildingPopupView.InfoLine>();
            foreach (CIGEnums.BuildingProperty property in properties)
            {
                GameObject line = PopupParts.Container(lines, property.ToString());
                PopupParts.Image(line, "Icon");
                // Each InfoLine ties the property to its row root and its Value and Bonus labels.
                infoLines.Add(new BuildingPopupView.InfoLine
                {
                    Property = property,
                    Root = line,
                    ValueLabel = PopupParts.Label(line, "Value"),
                    BonusLabel = PopupParts.Label(line, "Bonus")
                });
            }
            // ToArray copies the rows into a fixed array for the view; the list itself is not
            // kept.
            SceneBuilder.SetField(view, "_infoLines", infoLines.ToArray());
            SceneBuilder.SetField(view, "_infoLabel", PopupParts.Label(window, "Info"));

            // The view keeps the green button's GameObject, not the Button, plus the cost label
            // under it.
            Button green = SceneBuilder.Button(window, "GreenButton", view.OnGreenButtonClicked);
            SceneBuilder.SetField(view, "_greenButton", green.gameObject);
            SceneBuilder.SetField(view, "_greenButtonCostLabel", PopupParts.Label(green.gameObject, "Cost"));
            PopupParts.CloseButton(window, view);
        }

        private static void BuildBulldozerQueue(GameSceneContext context)
        {
            BulldozerQueuePopupView view = PopupParts.View<BulldozerQueuePopupView>(context, "BulldozerQueuePopup");
            PopupParts.State<BulldozerQueuePopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            // The queue title and empty text are fixed keys; list and speed-up come from the
            // helpers shared with the crane queue.
            PopupParts.Label(window, "Title", "demolish_queue");
            BuildQueueList(window, view, "nothing_to_demolish");
            BuildSpeedupButton(window, view);
            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// With an empty queue the speed-up button gives way to a button to the shop.
        /// </summary>
        private static void BuildCraneQueue(GameSceneContext context)
        {
            CraneQueuePopupView view = PopupParts.View<CraneQueuePopupView>(context, "CraneQueuePopup");
            PopupParts.State<CraneQueuePopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "construction_queue");
            BuildQueueList(window, view, "nothing_under_construction");

            // The speed-up button sits inside a Speedup container and the go-to-shop button inside
            // a hidden Shop container; the view keeps both roots so one can be swapped for the
            // other.
            GameObject speedup = PopupParts.Container(window, "Speedup");
            SceneBuilder.SetField(view, "_speedupButtonRoot", speedup);
            BuildSpeedupButton(speedup, view);

            GameObject shop = PopupParts.Container(window, "Shop", false);
            SceneBuilder.SetField(view, "_shopButtonRoot", shop);
            PopupParts.Button(shop, "GoToShopButton", view.OnGoToShopClicked, "shop");
            PopupParts.CloseButton(window, view);
        }

        private static void BuildQueueList(GameObject window, BuildDemolishPopupView view, string nothingKey)
        {
            // Rows are made from _itemPrefab into a VerticalLayoutGroup that the view keeps; the
            // NothingHere container with its fixed text starts hidden.
            GameObject items = PopupParts.Container(window, "Items");
            SceneBuilder.SetField(view, "_itemLayoutGroup", items.AddComponent<VerticalLayoutGroup>());
            SceneBuilder.SetField(view, "_itemPrefab", BuildDemolishItemPrefab());

            GameObject nothingHere = PopupParts.Container(window, "NothingHere", false);
            PopupParts.Label(nothingHere, "Text", nothingKey);
            SceneBuilder.SetField(view, "_nothingHereContainer", nothingHere);
        }

        private static void BuildSpeedupButton(GameObject parent, BuildDemolishPopupView view)
        {
            // The CurrencyButton wraps the same Button it sits on; the view gets the
            // CurrencyButton and the Cost label under the button.
            Button button = PopupParts.Button(parent, "SpeedupButton", view.OnSpeedupClicked, "speedup");
            CurrencyButton currencyButton = button.gameObject.AddComponent<CurrencyButton>();
            SceneBuilder.SetField(currencyButton, "_button", button);
            SceneBuilder.SetField(view, "_speedupButton", currencyButton);
            SceneBuilder.SetField(view, "_speedupCostLabel", PopupParts.Label(button.gameObject, "Cost"));
        }

        /// <summary>
        /// A queue row: picture, name, time left and, on demolitions, a cancel button.
        /// </summary>
        private static BuildDemolishItem BuildDemolishItemPrefab()
        {
            // The row prefab is made through EngineLoop.BuildPrefab and the view receives its
            // BuildDemolishItem component rather than the GameObject; the cancel button is built
            // on every row.
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                BuildDemolishItem item = PopupParts.PrefabRoot<BuildDemolishItem>("BuildDemolishItem");
                SceneBuilder.SetField(item, "_frontImage", PopupParts.Image(item.gameObject, "Image"));
                SceneBuilder.SetField(item, "_name", PopupParts.Label(item.gameObject, "Name"));
                SceneBuilder.SetField(item, "_timeLeft", PopupParts.Label(item.gameObject, "TimeLeft"));
                SceneBuilder.SetField(item, "_cancelButton", SceneBuilder.Button(item.gameObject, "CancelButton", item.OnCancelClicked));
                return item.gameObject;
            });
            return prefab.GetComponent<BuildDemolishItem>();
        }

        private static void BuildBuyExpansion(GameSceneContext context)
        {
            BuyExpansionPopupView view = PopupParts.View<BuyExpansionPopupView>(context, "BuyExpansionPopup");
            PopupParts.State<BuyExpansionPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "buy_land");
            // Cash and gold buttons share one shape: an icon and a price label the view keeps; the
            // video button has only a fixed key and its handler.
            Button cash = SceneBuilder.Button(window, "BuyWithCashButton", view.OnBuyWithCashClicked);
            PopupParts.Image(cash.gameObject, "CashIcon");
            SceneBuilder.SetField(view, "_cashPriceLabel", PopupParts.Label(cash.gameObject, "Price"));
            Button gold = SceneBuilder.Button(window, "BuyWithGoldButton", view.OnBuyWithGoldClicked);
            PopupParts.Image(gold.gameObject, "GoldIcon");
            SceneBuilder.SetField(view, "_goldPriceLabel", PopupParts.Label(gold.gameObject, "Price"));
            PopupParts.Button(window, "VideoButton", view.OnBuyWithVideoClicked, "play");
            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// A bar without overlay, so the island can be tapped to lay roads. Each tool button has a
        /// "Selected" look.
        /// </summary>
        private static void BuildRoadSelection(GameSceneContext context)
        {
            RoadSelectionPopupView view = PopupParts.View<RoadSelectionPopupView>(context, "RoadSelectionPopup", false);
            // The state is kept here because the road prefabs go to it, not to the view.
            RoadSelectionPopupState state = PopupParts.State<RoadSelectionPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            // Each field receives the hidden Selected mark returned by ToolButton, not the button,
            // so the view holds one mark per tool.
            SceneBuilder.SetField(view, "_roadSelected", ToolButton(window, "RoadButton", view.OnRoadClicked));
            SceneBuilder.SetField(view, "_walkwaySelected", ToolButton(window, "WalkwayButton", view.OnWalkwayClicked));
            SceneBuilder.SetField(view, "_riverSelected", ToolButton(window, "RiverButton", view.OnRiverClicked));
            SceneBuilder.SetField(view, "_demolishSelected", ToolButton(window, "DemolishButton", view.OnDemolishClicked));
            PopupParts.Button(window, "ConfirmButton", view.OnConfirmClicked, "ok");

            // Three prefabs are looked up by name; the demolish tool gets none.
            SceneBuilder.SetField(state, "_roadPrefab", PopupRoads.Find("road"));
            SceneBuilder.SetField(state, "_walkwayPrefab", PopupRoads.Find("walkway"));
            SceneBuilder.SetField(state, "_riverPrefab", PopupRoads.Find("river"));
        }

        private static GameObject ToolButton(GameObject window, string name, UnityEngine.Events.UnityAction onClick)
        {
            Button button = SceneBuilder.Button(window, name, onClick);
            // The button's sprite is named after the button itself, such as RoadButton.
            button.GetComponent<Image>().sprite = SceneBuilder.Sprite(name);
            return PopupParts.Mark(button.gameObject, "Selected", false);
        }

        private static void BuildUnlockBuilding(GameSceneContext context)
        {
            UnlockBuildingPopupView view = PopupParts.View<UnlockBuildingPopupView>(context, "UnlockBuildingPopup");
            PopupParts.State<UnlockBuildingPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            SceneBuilder.SetField(view, "_titleLabel", PopupParts.Label(window, "Title"));
            SceneBuilder.SetField(view, "_infoLabel", PopupParts.Label(window, "Info"));

            // The two upgrade buttons share one container the view keeps, each with its own Cost
            // label.
            GameObject upgradeButtons = PopupParts.Container(window, "UpgradeButtons");
            SceneBuilder.SetField(view, "_upgradeButtons", upgradeButtons);
            Button upgrade = SceneBuilder.Button(upgradeButtons, "UpgradeButton", view.OnUpgradeClicked);
            SceneBuilder.SetField(view, "_upgradeCostLabel", PopupParts.Label(upgrade.gameObject, "Cost"));
            Button immediately = SceneBuilder.Button(upgradeButtons, "UpgradeImmediatelyButton", view.OnUpgradeImmediatelyClicked);
            SceneBuilder.SetField(view, "_immediateCostLabel", PopupParts.Label(immediately.gameObject, "Cost"));

            // The go-to-island button is kept as a GameObject apart from the upgrade group.
            Button goToIsland = PopupParts.Button(window, "GoToIslandButton", view.OnGoToIslandClicked, "go_to_island");
            SceneBuilder.SetField(view, "_goToIslandButton", goToIsland.gameObject);
            PopupParts.CloseButton(window, view);
        }
    }
}
