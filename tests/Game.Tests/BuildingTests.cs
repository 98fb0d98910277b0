/*
 * Drives the game through a `GameHost` with text commands to check how buildings are bought,
 * placed, built, upgraded, moved, hidden, counted, paid and saved. `game.Run` sends clicks, taps,
 * drags and waits, and `game.Show` returns a text dump of the screen and island that the tests
 * search for expected lines. The helpers at the end build up the command sequences: `Choose` opens
 * the shop item and its preview, `Place` then drags and confirms, and `Road` lays connecting
 * cells. `Advance` moves the stored game clock and runs a short wait so timers fire without real
 * delay. Every test enters the island through `Enter`, so each starts with the tutorial quit and
 * the same starting balance.
 */
using System;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using Xunit;

namespace Game.Tests
{
    /// <summary>Buildings: shop, placing, cranes, popup, upgrades, values, moving, balloons, saving (issue 4).</summary>
    public class BuildingTests
    {
        /// <summary>
        /// Screen path prefix of the shop's item grid; shop items appear in the dump as
        /// "BuildingShopItem:" plus the building name under this path.
        /// </summary>
        private const string ShopGrid = "Canvas/ShopPopup/Window/Buildings/ScrollRect/Grid/";

        #region Jobs

        /// <summary>
        /// The Residential tab opens first. House is buyable for 100 cash, Villa shows locked until
        /// level 6, and Shop belongs only to Commercial. After one TownHall is placed, the
        /// Community tab no longer lists it, so a kind that has reached its maximum count is
        /// dropped from the shop.
        /// </summary>
        [Fact]
        public void ShopTabsListEachKindWithLockedOnesAndWithoutThoseAtTheirStrictMaximum()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                game.Run("click ShopButton");
                string screen = game.Show();
                Assert.Contains("ResidentialTabButton/Selected: *", screen);
                Assert.Contains("button " + ShopGrid + "BuildingShopItem:House\n", screen);
                Assert.Contains(ShopGrid + "BuildingShopItem:House/Price: 100 cash", screen);
                Assert.Contains(ShopGrid + "BuildingShopItem:Villa/Locked/UnlockLevel: 6", screen);
                Assert.DoesNotContain("BuildingShopItem:Shop", screen);

                Assert.Contains(ShopGrid + "BuildingShopItem:Shop/", ShowTab(game, "Commercial"));
                Assert.Contains(ShopGrid + "BuildingShopItem:Hedge/", ShowTab(game, "Decoration"));
                screen = ShowTab(game, "Community");
                Assert.Contains(ShopGrid + "BuildingShopItem:TownHall/", screen);
                Assert.DoesNotContain("BuildingShopItem:House", screen);

                // A locked item does nothing when clicked: no preview popup opens.
                game.Run("click BuildingShopItem:Villa");
                Assert.DoesNotContain("BuildingPopup", game.Show());
                game.Run("click CloseButton");

                Place(game, "Community", "TownHall", 14, 14, "ImmediateButton");
                game.Run("click ShopButton");
                Assert.DoesNotContain("BuildingShopItem:TownHall", ShowTab(game, "Community"));
            }
        }

        /// <summary>
        /// Choosing Hedge closes the shop and leaves it in placing mode. There it can be dragged,
        /// flipped, moved by a flick, cancelled, or confirmed with Finish (starts construction) or
        /// Immediate (pays gold to skip it).
        /// </summary>
        [Fact]
        public void BuyingStartsPlacingThatDragFlipCancelFinishAndImmediateEnd()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                Choose(game, "Decoration", "Hedge");
                Assert.DoesNotContain("ShopPopup", game.Show());
                game.Run("drag 17 12");
                game.Run("click FlipButton");
                // Flipped, the hedge becomes a 1x2 footprint running from (17,11) to (17,12), so
                // its anchor is the higher cell.
                Assert.Contains("placing Hedge at (17,12) cells (17,11)-(17,12) size 1x2 mirrored not placed: can build here", game.Show());
                // The camera position is saved so the test can show that a flick starting on the
                // placing tile moves the tile rather than panning the view.
                UnityEngine.Vector3 view = Island.islandCamera.transform.position;
                Flick(game, Island.grid.GetWorldPositionForGridPoint(new GridPoint(17.5f, 12.5f)), new UnityEngine.Vector2(-300f, 0f));
                Assert.NotEqual(17, Island.Builder.CurrentTile.index.u);
                Assert.Equal(view, Island.islandCamera.transform.position);
                game.Run("click CancelButton");
                string screen = game.Show();
                Assert.DoesNotContain("Hedge", screen);
                // Cancel leaves no tile on the grid, so nothing was bought.
                Assert.Null(Island.grid[17, 12].Tile);

                Place(game, "Residential", "House", 12, 12, "FinishButton");
                // With a starting balance of 2000 cash, the 100-cash House leaves 1900, and Finish
                // leaves it constructing for 30s.
                Assert.Equal(1900m, Cash);
                Assert.Contains("tile House at (12,12) cells (11,11)-(12,12) size 2x2 level 0 constructing 30s", game.Show());

                decimal gold = Gold;
                // The Shop costs 150 cash (1900 to 1750). Immediate also charges exactly the gold
                // speedup price for its 30s construction time and makes it ready at once.
                Place(game, "Commercial", "Shop", 15, 12, "ImmediateButton");
                Assert.Equal(1750m, Cash);
                Assert.Equal(gold - GoldCostUtility.GetSpeedupCostGoldForSeconds(30), Gold);
                Assert.Contains("tile Shop at (15,12) cells (14,11)-(15,12) size 2x2 level 0 ready", game.Show());
            }
        }

        /// <summary>
        /// Placing is refused when a cell is taken or locked and when cash is short. Neither
        /// refusal changes the balance.
        /// </summary>
        [Fact]
        public void PlacingIsRefusedWhereItDoesNotFitAndWhenThePlayerCannotPay()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                Place(game, "Residential", "House", 12, 12, "ImmediateButton");
                Choose(game, "Residential", "House");
                game.Run("drag 13 13");
                // The House footprint covers (u-1,v-1) to (u,v), so at (13,13) it overlaps cell
                // (12,12) of the first House.
                Assert.Contains("placing House at (13,13) cells (12,12)-(13,13) size 2x2 level 0 not placed: cannot build here: (12,12) taken by House", game.Show());
                game.Run("drag 10 12");
                Assert.Contains("cannot build here: (9,11) locked, (9,12) locked", game.Show());
                decimal cash = Cash;
                // Finish on an invalid spot only opens BuildConfirmPopupState; the cash check
                // afterwards proves nothing was charged.
                game.Run("click FinishButton");
                Assert.Equal(cash, Cash);
                Assert.Contains("popup BuildConfirmPopupState", game.Show());
                game.Run("click CancelButton");

                // Spends all but 50 cash. The next 100-cash House then cannot be paid, opens the
                // currency popup, and leaves 50 untouched.
                GameSteps.GameState.SpendCurrencies(GameSteps.Cash(Cash - 50m), null);
                Place(game, "Residential", "House", 15, 12, "FinishButton");
                string screen = game.Show();
                Assert.Contains("popup MoreCashGoldPopupState", screen);
                Assert.Contains("BodyText: Not enough currency", screen);
                Assert.DoesNotContain("tile House at (15,12)", screen);
                Assert.Equal(50m, Cash);
            }
        }

        /// <summary>
        /// The island has two cranes. Each construction holds one for its build time, and a third
        /// placement is refused until one is freed.
        /// </summary>
        [Fact]
        public void ConstructionTakesACraneForItsTimeAndWaitsForAFreeOne()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                Building first = Place(game, "Residential", "House", 12, 12, "FinishButton");
                string screen = game.Show();
                Assert.Contains("CraneBar/CraneCount: 1/2", screen);
                Assert.Contains("CranesButton/CraneQueue/Count: 1", screen);
                Assert.Contains("OverlayProgress(Clone)/TimeLeft: 30s", screen);

                // The second House takes the last crane, which triggers the all-busy message.
                Place(game, "Residential", "House", 15, 12, "FinishButton");
                Assert.Contains("Body: All 2 of your cranes are busy.", game.Show());
                game.Run("click GenericPopup/Window/GreenButton");
                Choose(game, "Residential", "House");
                game.Run("drag 18 12");
                Assert.Contains("placing House at (18,12) cells (17,11)-(18,12) size 2x2 level 0 not placed: cannot build here: no free crane", game.Show());
                // With no free crane, Finish builds nothing, so the build count stays at 2 and the
                // placing stays active for the later retry.
                game.Run("click FinishButton");
                Assert.Equal(2, SingletonMonobehaviour<CIGBuilderManager>.Instance.CurrentBuildCount);

                // 20s into a 30s build the first House is still constructing. After 11s more (31s
                // in total) it is Normal and has paid 10 XP. Both houses started at about the same
                // time, so the crane queue count disappears.
                Advance(game, 20);
                Assert.Equal(BuildingState.Constructing, first.State);
                decimal xp = GameSteps.GameState.Balance.GetValue("XP");
                Advance(game, 11);
                Assert.Equal(BuildingState.Normal, first.State);
                Assert.Equal(xp + 10m, GameSteps.GameState.Balance.GetValue("XP"));
                Assert.DoesNotContain("CraneQueue/Count", game.Show());

                // The refused placement at (18,12) is still pending, so Finish now succeeds on a
                // freed crane.
                game.Run("click FinishButton");
                Assert.Contains("tile House at (18,12) cells (17,11)-(18,12) size 2x2 level 0 constructing 30s", game.Show());
            }
        }

        /// <summary>
        /// Two constructions started 10s apart are listed in the crane queue with their time left.
        /// One gold speedup finishes both.
        /// </summary>
        [Fact]
        public void CraneQueueListsTheConstructionsAndSpeedsThemAllUpForGold()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                // Extra gold so the combined speedup is affordable whatever the starting gold.
                GameSteps.GameState.EarnCurrencies(GameSteps.Gold(100m), null);
                Place(game, "Residential", "House", 12, 12, "FinishButton");
                Advance(game, 10);
                Place(game, "Commercial", "Shop", 15, 12, "FinishButton");
                game.Run("click GenericPopup/Window/GreenButton");

                game.Run("click CranesButton");
                string screen = game.Show();
                Assert.Contains("popup CraneQueuePopupState", screen);
                // The House has about 20s left (30s minus the 10s advanced), and the Shop has 20
                // to 30-odd seconds, hence the digit patterns rather than exact times.
                Assert.Matches("BuildDemolishItem:House/TimeLeft: 1[0-9]s", screen);
                Assert.Matches("BuildDemolishItem:Shop/TimeLeft: [23][0-9]s", screen);
                // One total cost of 40 gold covers both entries. After paying, both tiles are
                // ready and no crane is in use.
                Assert.Contains("Speedup/SpeedupButton/Cost: 40", screen);

                decimal gold = Gold;
                game.Run("click Speedup/SpeedupButton");
                Assert.Contains("Body: Speed up for 40 gold?", game.Show());
                game.Run("click GenericPopup/Window/GreenButton");
                screen = game.Show();
                Assert.Equal(gold - 40m, Gold);
                Assert.Contains("tile House at (12,12) cells (11,11)-(12,12) size 2x2 level 0 ready", screen);
                Assert.Contains("tile Shop at (15,12) cells (14,11)-(15,12) size 2x2 level 0 ready", screen);
                Assert.Equal(0, SingletonMonobehaviour<CIGBuilderManager>.Instance.CurrentBuildCount);
            }
        }

        /// <summary>
        /// A tap shows the building's overlay, and its Info button opens the details popup. For the
        /// Shop these are 10 employees, 20 profit and 1 XP per collection.
        /// </summary>
        [Fact]
        public void TappingAFinishedBuildingOpensItsPopupAndItsUpgradeButtonSaysWhyNot()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                Place(game, "Commercial", "Shop", 12, 12, "ImmediateButton");
                // The road next to the Shop is what makes its employees and profit count.
                Road(game, 13, 11, 13, 12);
                game.Run("tap 12 12");
                Assert.Contains("OverlayTitle(Clone)/Title: Shop", game.Show());
                game.Run("click InfoButton");
                string screen = game.Show();
                Assert.Contains("popup BuildingPopupState", screen);
                Assert.Contains("InfoLines/Employees/Value: 10 (100%)", screen);
                Assert.Contains("InfoLines/Profit/Value: 20", screen);
                Assert.Contains("InfoLines/ProfitXp/Value: 1", screen);
                Assert.Matches("InfoLines/TimeUntilProfit/Value: [0-9]+s", screen);
                game.Run("click BuildingPopup/Window/CloseButton");

                CIGBuilding house = (CIGBuilding)Place(game, "Residential", "House", 15, 12, "ImmediateButton");
                // Upgrades immediately until the call returns false, which leaves the House at its
                // top level, 5. Asking for one more upgrade through the UI then only shows the
                // maximum-level message.
                while (house.UpgradeImmediately())
                {
                }
                game.Run("tap 15 12");
                game.Run("click UpgradeButton");
                game.Run("click BuildingPopup/Window/GreenButton");
                screen = game.Show();
                Assert.Contains("Body: This building has reached its maximum level.", screen);
                Assert.Equal(5, house.CurrentLevel);
            }
        }

        /// <summary>
        /// An upgrade costs cash, holds a crane for its time, and can be finished early with gold
        /// in proportion to the time left.
        /// </summary>
        [Fact]
        public void UpgradePaysTakesItsTimeWithACraneAndSpeedupFinishesItForGold()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                CIGResidentialBuilding house = (CIGResidentialBuilding)Place(game, "Residential", "House", 12, 12, "ImmediateButton");
                Road(game, 13, 11, 13, 12);
                game.Run("tap 12 12");
                game.Run("click UpgradeButton");
                string screen = game.Show();
                // The popup previews the next level: +2 people for 50 cash.
                Assert.Contains("Subtitle: Upgrade to level 1", screen);
                Assert.Contains("InfoLines/People/Bonus: +2", screen);
                Assert.Contains("GreenButton/Cost: 50 cash", screen);

                decimal cash = Cash;
                game.Run("click BuildingPopup/Window/GreenButton");
                screen = game.Show();
                Assert.Equal(cash - 50m, Cash);
                // The level stays 0 while upgrading. 180s is shown on the overlay rounded as "3m".
                Assert.Contains("tile House at (12,12) cells (11,11)-(12,12) size 2x2 level 0 upgrading 180s", screen);
                Assert.Contains("OverlayProgress(Clone)/TimeLeft: 3m", screen);
                Assert.Equal(1, SingletonMonobehaviour<CIGBuilderManager>.Instance.CurrentBuildCount);

                // Balloons must be off before time moves, or one could appear over the House and
                // catch the tap meant to open the speedup popup.
                StopBalloons();
                // 100s into a 180s upgrade, 80s remain, which the speedup prices at 1 gold.
                Advance(game, 100);
                Assert.Equal(0, house.CurrentLevel);
                decimal gold = Gold;
                game.Run("tap 12 12");
                screen = game.Show();
                Assert.Contains("popup BuildingSpeedupPopupState", screen);
                Assert.Contains("ConfirmButton/Cost: 1 gold", screen);
                game.Run("click ConfirmButton");
                Assert.Equal(gold - 1m, Gold);
                Assert.Equal(1, house.CurrentLevel);
                // Level 1 raises the House from 10 to 12 people, and island housing follows. The
                // crane is released.
                Assert.Equal(12, house.MaxPeople);
                Assert.Equal(12, State.Housing);
                Assert.Equal(0, SingletonMonobehaviour<CIGBuilderManager>.Instance.CurrentBuildCount);
            }
        }

        /// <summary>
        /// The level button toggles level icons on every building, including ones already on the
        /// island, and the eye button hides buildings and shows them again.
        /// </summary>
        [Fact]
        public void HudTogglesShowEveryLevelIconAndHideTheBuildings()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                Place(game, "Residential", "House", 12, 12, "ImmediateButton");
                game.Run("click UpgradeLevelButton");
                string screen = game.Show();
                Assert.Contains("Grid/House/LevelIcon(Clone)/Level: 0", screen);
                Assert.Contains("Grid/HarbourToBountyBreeze/LevelIcon(Clone)/Level: 0", screen);
                game.Run("click UpgradeLevelButton");
                Assert.DoesNotContain("LevelIcon", game.Show());

                game.Run("click EyeButton");
                Assert.Contains("tile House at (12,12) cells (11,11)-(12,12) size 2x2 hidden", game.Show());
                game.Run("click EyeButton");
                Assert.DoesNotContain("hidden", game.Show());
            }
        }

        /// <summary>
        /// Housing and jobs are counted as soon as buildings stand, but population and employees
        /// stay 0 until a road connects them. The HUD shows both after about a second.
        /// </summary>
        [Fact]
        public void HomesAndJobsCountOnceConnectedAndTheHudFollows()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                Place(game, "Residential", "House", 12, 12, "ImmediateButton");
                Place(game, "Commercial", "Shop", 12, 15, "ImmediateButton");
                Assert.Equal(10, State.Housing);
                Assert.Equal(0, State.Population);
                Assert.Equal(10, State.Jobs);
                Assert.Equal(0, State.Employees);

                Road(game, 13, 11, 13, 12, 13, 13, 13, 14, 13, 15);
                // Waits just over one second so the periodic stats update runs before the HUD is
                // read.
                game.Run("wait 1.1");
                string screen = game.Show();
                Assert.Contains("Stats/Population/Value: 10/10", screen);
                Assert.Contains("Stats/Employees/Value: 10/10", screen);
                Assert.Equal(10, State.Population);
                Assert.Equal(10, State.Employees);
            }
        }

        /// <summary>
        /// A Shop shows a profit timer only once it is connected. When the timer runs out, a tap
        /// collects 20 cash and 1 XP, shows a cash pling and restarts the timer at 1m.
        /// </summary>
        [Fact]
        public void CommercialProfitIsReadyAfterItsTimeAndATapCollectsItWithAPling()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                Place(game, "Commercial", "Shop", 12, 12, "ImmediateButton");
                // No profit timer exists before the road is laid.
                Assert.DoesNotContain("profit", game.Show());
                Road(game, 13, 11, 13, 12);
                Assert.Matches("tile Shop at \\(12,12\\) cells \\(11,11\\)-\\(12,12\\) size 2x2 level 0 ready profit [0-9]+s", game.Show());
                StopBalloons();

                // 61s is enough for the profit timer to run out, so the tile reads "Ready to
                // collect".
                Advance(game, 61);
                Assert.Contains("ready profit Ready to collect", game.Show());
                decimal cash = Cash;
                decimal xp = GameSteps.GameState.Balance.GetValue("XP");
                game.Run("tap 12 12");
                string screen = game.Show();
                Assert.Equal(cash + 20m, Cash);
                Assert.Equal(xp + 1m, GameSteps.GameState.Balance.GetValue("XP"));
                Assert.Contains("PlingCash(Clone)/Label: 20", screen);
                Assert.Contains("ready profit 1m", screen);
                // The tap collects instead of opening the overlay, so no overlay buttons appear.
                Assert.DoesNotContain("OverlayButtons", screen);
            }
        }

        /// <summary>
        /// A connected Park gives 15 happiness. Tree and Hedge add 5 between them with no road.
        /// Demolishing the road takes away only the Park's share and leaves 5.
        /// </summary>
        [Fact]
        public void CommunityHappinessNeedsARoadAndDecorationsAddTheirs()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                Place(game, "Community", "Park", 12, 12, "ImmediateButton");
                Assert.Equal(0, State.Happiness);
                Road(game, 13, 11, 13, 12);
                Assert.Equal(15, State.Happiness);

                // Decorations are placed with Finish yet count at once, which shows they need no
                // construction time.
                Place(game, "Decoration", "Tree", 16, 16, "FinishButton");
                Place(game, "Decoration", "Hedge", 18, 16, "FinishButton");
                Assert.Equal(20, State.Happiness);

                game.Run("click RoadsButton");
                // Demolish mode: both road cells are tapped and then confirmed together.
                game.Run("click DemolishButton");
                game.Run("tap 13 12");
                game.Run("tap 13 11");
                game.Run("click ConfirmButton");
                Assert.Equal(5, State.Happiness);
            }
        }

        /// <summary>
        /// Move returns a placed building to placing mode with its level and state kept. Finish
        /// then frees the old cells, fills the new ones and moves its saved entry to the new key.
        /// </summary>
        [Fact]
        public void MovePutsABuildingBackIntoPlacingAndFinishKeepsItsState()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                CIGBuilding house = (CIGBuilding)Place(game, "Residential", "House", 12, 12, "ImmediateButton");
                house.UpgradeImmediately();
                game.Run("tap 12 12");
                game.Run("click MoveButton");
                // The placing line shows "no road" because the move detaches the House from its
                // earlier cells.
                Assert.Contains("placing House at (12,12) cells (11,11)-(12,12) size 2x2 level 1 ready no road: can build here", game.Show());
                game.Run("drag 16 16");
                game.Run("click FinishButton");

                string screen = game.Show();
                Assert.Contains("tile House at (16,16) cells (15,15)-(16,16) size 2x2 level 1 ready", screen);
                Assert.Null(Island.grid[11, 11].Tile);
                Assert.Same(house.tile, Island.grid[15, 15].Tile);
                // Saved tiles are keyed by their anchor cell, so the old (12,12) key must be gone
                // and the new (16,16) entry must hold level 1.
                Dictionary<string, object> root = Storage.Get(StorageLifecycle.Game).Root;
                Assert.False(root.ContainsKey("GoneGreenlandsGrid_Tile(12,12)"));
                Assert.Equal(1, ((Dictionary<string, object>)root["GoneGreenlandsGrid_Tile(16,16)"])["level"]);
            }
        }

        /// <summary>
        /// With a fixed random seed, time advances in 31s steps until all six balloon kinds have
        /// appeared over the connected House. Each balloon is clicked, which removes it and then
        /// pays or shows advice.
        /// </summary>
        [Fact]
        public void BalloonsAppearOverBuildingsWhileTheirConditionHoldsAndPayOrAdvise()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                // The fixed seed makes the balloon order repeatable, so the test reaches all six
                // kinds within the 40-step limit.
                UnityEngine.Random.seed = 4;
                Place(game, "Residential", "House", 12, 12, "ImmediateButton");
                Road(game, 13, 11, 13, 12);
                // Population exceeds jobs by 10 and housing exceeds happiness by 10, which sets up
                // the unemployed and unhappy conditions the balloons react to.
                Assert.Equal(10, State.Population - State.Jobs);
                Assert.Equal(10, State.Housing - State.Happiness);

                HashSet<string> seen = new HashSet<string>();
                // Stops after 40 steps (1240s of game time) or as soon as six distinct kinds are
                // seen, whichever comes first.
                for (int i = 0; i < 40 && seen.Count < 6; i++)
                {
                    Advance(game, 31);
                    foreach (BalloonView balloon in UnityEngine.Object.FindObjectsOfType<BalloonView>())
                    {
                        // The balloon's object name carries a "(Clone)" suffix, and stripping it
                        // gives the kind compared below.
                        string kind = balloon.name.Replace("(Clone)", "");
                        Assert.Contains("balloon " + balloon.name + " over House at (12,12)", game.Show());
                        seen.Add(kind);
                        decimal cash = Cash;
                        game.Run("click " + balloon.name);
                        string screen = game.Show();
                        Assert.DoesNotContain("balloon " + balloon.name, screen);
                        if (kind == "CashBalloon")
                        {
                            // A cash balloon pays at least 20; the exact amount is not fixed here.
                            Assert.True(Cash >= cash + 20m);
                        }
                        else if (kind == "UnemployedBalloon")
                        {
                            // The unemployed balloon's advice popup leads into the shop on the
                            // Commercial tab, which is then closed so later clicks reach the
                            // island.
                            Assert.Contains("Body: Your citizens need jobs. Build commercial buildings!", screen);
                            game.Run("click GenericPopup/Window/GreenButton");
                            Assert.Contains("CommercialTabButton/Selected: *", game.Show());
                            game.Run("click ShopPopup/Window/CloseButton");
                        }
                        else if (screen.Contains("popup GenericPopupState"))
                        {
                            game.Run("click GenericPopup/Window/CloseButton");
                        }
                    }
                }
                Assert.Equal(new HashSet<string> { "AdvisorBalloon", "CashBalloon", "CommunityBalloon", "UnemployedBalloon", "UpgradeBalloon", "XPBalloon" }, seen);

                // With housing still above happiness, the city advisor gives the unhappy-citizens
                // advice.
                game.Run("click CityAdvisorButton");
                Assert.Contains("Body: Your citizens are unhappy. Build community buildings and decorations.", game.Show());
            }
        }

        /// <summary>
        /// Levels, running timers, mirroring and grid cells are saved and restored across a
        /// restart.
        /// </summary>
        [Fact]
        public void BuildingsLevelsTimersAndTheGridSurviveARestart()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                CIGBuilding house = (CIGBuilding)Place(game, "Residential", "House", 12, 12, "ImmediateButton");
                // Level 1 comes at once. The upgrade started next is toward level 2 at 240s, so
                // 10s later the timer shows 220 to 229s after restart.
                house.UpgradeImmediately();
                game.Run("tap 12 12");
                game.Run("click UpgradeButton");
                game.Run("click BuildingPopup/Window/GreenButton");
                // The Shop takes the second crane, and its 30s build shows 10 to 19s left after
                // the 10s advance.
                Place(game, "Commercial", "Shop", 15, 12, "FinishButton");
                game.Run("click GenericPopup/Window/GreenButton");
                Place(game, "Decoration", "Hedge", 17, 16, "FinishButton", true);
                Advance(game, 10);

                game.Restart();
                GameSteps.EnterGame(game);
                string screen = game.Show();
                Assert.Matches("tile House at \\(12,12\\) cells \\(11,11\\)-\\(12,12\\) size 2x2 level 1 upgrading 2[0-2][0-9]s", screen);
                Assert.Matches("tile Shop at \\(15,12\\) cells \\(14,11\\)-\\(15,12\\) size 2x2 level 0 constructing 1[0-9]s", screen);
                Assert.Contains("tile Hedge at (17,16) cells (17,15)-(17,16) size 1x2 mirrored ready", screen);
                Assert.Same(Island.grid[17, 16].Tile, Island.grid[17, 15].Tile);
                Assert.Null(Island.grid[16, 16].Tile);
                Assert.Equal(2, SingletonMonobehaviour<CIGBuilderManager>.Instance.CurrentBuildCount);

                // The grid dictionary maps each anchor "u,v" to a building name. The mirrored
                // hedge is stored with a leading "!", and the Shop still under construction has
                // its own tile entry.
                Dictionary<string, object> grid = Storage.Get(StorageLifecycle.Game).GetDictionary("GoneGreenlandsGrid");
                Assert.Equal("House", grid["12,12"]);
                Assert.Equal("!Hedge", grid["17,16"]);
                Assert.True(Storage.Get(StorageLifecycle.Game).Root.ContainsKey("GoneGreenlandsGrid_Tile(15,12)"));
            }
        }

        #endregion

        #region Rules

        /// <summary>
        /// A mirrored 1x2 hedge occupies the two cells in a column. Moving it frees exactly those
        /// cells. Flipping while moving makes it unmirrored, so its footprint lies along a row
        /// ending at the anchor.
        /// </summary>
        [Fact]
        public void MovingAMirroredNonSquareBuildingFreesTheCellsItTookAndFlippingWhileMovingTurnsItsCells()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                Building hedge = Place(game, "Decoration", "Hedge", 17, 12, "FinishButton", true);
                Assert.Equal(new GridSize(1, 2), hedge.tile.currentSize);
                // The sorting order follows 10 * (u + v - 1) + 1; for the anchor (17,12) that is
                // 10 * 28 + 1 = 281.
                Assert.Equal(10 * (17 + 12 - 1) + 1, hedge.tile.spriteRenderer.sortingOrder);
                Assert.Same(hedge.tile, Island.grid[17, 11].Tile);
                Assert.Null(Island.grid[16, 12].Tile);

                game.Run("tap 17 12");
                game.Run("click MoveButton");
                game.Run("drag 17 16");
                game.Run("click FinishButton");
                // After the move the old cells (17,11) and (17,12) are empty, and (16,16) beside
                // the new footprint is untouched.
                AssertCells(hedge.tile, new[] { 17, 15, 17, 16 }, new[] { 17, 11, 17, 12, 16, 16 });

                game.Run("tap 17 16");
                game.Run("click MoveButton");
                game.Run("click FlipButton");
                game.Run("drag 15 18");
                game.Run("click FinishButton");
                Assert.False(hedge.tile.mirrored);
                // Unmirrored at (15,18) the hedge takes (14,18) and (15,18). The cells of the
                // previous spot and the column cell (15,17) stay empty.
                AssertCells(hedge.tile, new[] { 14, 18, 15, 18 }, new[] { 17, 15, 17, 16, 15, 17 });
                // Unmirrored, the hedge is saved without the "!" prefix, and the key of its
                // previous anchor is removed.
                Assert.Equal("Hedge", Storage.Get(StorageLifecycle.Game).GetDictionary("GoneGreenlandsGrid")["15,18"]);
                Assert.False(Storage.Get(StorageLifecycle.Game).Root.ContainsKey("GoneGreenlandsGrid_Tile(17,16)"));
            }
        }

        /// <summary>
        /// A started upgrade finishes by itself after its time, raises the level, frees the crane
        /// and sets the next upgrade time.
        /// </summary>
        [Fact]
        public void UpgradeEndsByItselfAfterItsTimeAndFreesItsCrane()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                CIGBuilding house = (CIGBuilding)Place(game, "Residential", "House", 12, 12, "ImmediateButton");
                // 180s is the time of the first upgrade. After reaching level 1 the next upgrade
                // takes 240s.
                Assert.Equal(180, house.UpgradeTime);
                Assert.True(house.StartUpgrade());
                Assert.True(house.IsUpgrading);

                // 170s is still short of 180, so the level is 0 and the crane is held. 11s more
                // passes the end.
                Advance(game, 170);
                Assert.Equal(0, house.CurrentLevel);
                Assert.Equal(1, SingletonMonobehaviour<CIGBuilderManager>.Instance.CurrentBuildCount);
                Advance(game, 11);
                Assert.False(house.IsUpgrading);
                Assert.Equal(1, house.CurrentLevel);
                Assert.Equal(0, SingletonMonobehaviour<CIGBuilderManager>.Instance.CurrentBuildCount);
                Assert.Equal(240, house.UpgradeTime);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Read on every access, so it stays correct after `game.Restart` replaces the island.
        /// </summary>
        private static IsometricIsland Island
        {
            get { return IsometricIsland.Current; }
        }

        /// <summary>
        /// The island's stats component: housing, population, jobs, employees and happiness.
        /// </summary>
        private static IslandState State
        {
            get { return Island.GetComponent<IslandState>(); }
        }

        private static decimal Cash
        {
            get { return GameSteps.GameState.Balance.GetValue("Cash"); }
        }

        private static decimal Gold
        {
            get { return GameSteps.GameState.Balance.GetValue("Gold"); }
        }

        /// <summary>Into the home island, with the tutorial quit so that it changes nothing.</summary>
        private static void Enter(GameHost game)
        {
            GameSteps.EnterGame(game);
            game.Run("click QuitTutorialButton");
        }

        /// <summary>Balloons that would come with the time a test moves on would stand over the building it taps.</summary>
        private static void StopBalloons()
        {
            Island.GetComponentInChildren<CIGBalloonManager>().enabled = false;
        }

        /// <summary>
        /// Switches the open shop to the tab and returns the resulting screen dump.
        /// </summary>
        private static string ShowTab(GameHost game, string tab)
        {
            game.Run("click " + tab + "TabButton");
            return game.Show();
        }

        /// <summary>The shop's item of the tab, then its preview's green button, which starts placing it.</summary>
        private static void Choose(GameHost game, string tab, string building)
        {
            game.Run("click ShopButton");
            game.Run("click " + tab + "TabButton");
            game.Run("click BuildingShopItem:" + building);
            game.Run("click BuildingPopup/Window/GreenButton");
        }

        /// <summary>
        /// Places the building with the given button and returns the `Building` on the cell (u,v)
        /// afterwards. It returns null when the placement was refused or no tile ended up on that
        /// cell, such as for a building whose footprint anchor differs from the dragged cell.
        /// </summary>
        private static Building Place(GameHost game, string tab, string building, int u, int v, string button, bool flip = false)
        {
            Choose(game, tab, building);
            if (flip)
            {
                game.Run("click FlipButton");
            }
            // The drag target is the anchor cell; footprints extend toward lower u and v.
            game.Run("drag " + u + " " + v);
            game.Run("click " + button);
            GridTile tile = Island.grid[u, v].Tile;
            return tile != null ? tile.GetComponent<Building>() : null;
        }

        /// <summary>
        /// Cells come as flat (u, v) pairs, so the array must have even length. They are tapped in
        /// order and the whole road is confirmed at once.
        /// </summary>
        private static void Road(GameHost game, params int[] cells)
        {
            game.Run("click RoadsButton");
            game.Run("click RoadButton");
            for (int i = 0; i < cells.Length; i += 2)
            {
                game.Run("tap " + cells[i] + " " + cells[i + 1]);
            }
            game.Run("click ConfirmButton");
        }

        /// <summary>Moves the game clock (Timing.time) on, then runs a few frames.</summary>
        private static void Advance(GameHost game, double seconds)
        {
            // BaseTime counts 100-nanosecond ticks, so the step is seconds * 1e7; for example, 31s
            // adds 310,000,000. A missing BaseTime is treated as 0.
            Dictionary<string, object> timing = Storage.Get(StorageLifecycle.Game).GetDictionary("Timing");
            object baseTime;
            timing["BaseTime"] = (timing.TryGetValue("BaseTime", out baseTime) ? Convert.ToInt64(baseTime) : 0L) + (long)(seconds * 1e7);
            // The short wait runs frames so the game reads the shifted clock and fires any timers
            // now past their end.
            game.Run("wait 0.1");
        }

        /// <summary>A finger pressed on the island point, moved off quickly and lifted without holding still.</summary>
        private static void Flick(GameHost game, UnityEngine.Vector3 from, UnityEngine.Vector2 by)
        {
            // The island point is turned into screen space once; every queued touch is relative to
            // this press position.
            UnityEngine.Vector2 press = Island.islandCamera.WorldToScreenPoint(from);
            // Seven frames: i = 0 begins, 1 to 5 move, and 6 ends. The position goes from the
            // press to press + by in sixths, so with by = (-300, 0) frame 3 is 150 pixels left.
            for (int i = 0; i <= 6; i++)
            {
                UnityEngine.TouchPhase phase = i == 0 ? UnityEngine.TouchPhase.Began : i < 6 ? UnityEngine.TouchPhase.Moved : UnityEngine.TouchPhase.Ended;
                UnityEngine.Touch touch = new UnityEngine.Touch { position = press + by * (i / 6f), phase = phase };
                UnityEngine.Input.Queue(new UnityEngine.Input.FrameInput { MousePosition = touch.position, Touches = new[] { touch } });
            }
            // All queued frames are processed together, so the gesture arrives without a pause
            // long enough to count as holding still.
            game.Session.Settle();
        }

        /// <summary>
        /// Both arrays are flat (u, v) pairs. Every taken cell must point at this tile and every
        /// free cell must have no tile.
        /// </summary>
        private static void AssertCells(GridTile tile, int[] taken, int[] free)
        {
            for (int i = 0; i < taken.Length; i += 2)
            {
                Assert.Same(tile, Island.grid[taken[i], taken[i + 1]].Tile);
            }
            for (int i = 0; i < free.Length; i += 2)
            {
                Assert.Null(Island.grid[free[i], free[i + 1]].Tile);
            }
        }

        #endregion
    }
}
