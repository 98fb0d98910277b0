/*
 * Drives the road tool, bridges, demolition queue and bulldozer popup through GameHost commands on
 * grid cells (u, v), then checks sprite names, the tile lines in the shown screen and the saved
 * stats. The helpers tap cells given as coordinate pairs, buy and place buildings at once for
 * gold, and read a private row field by reflection to find a building's cancel button. Each test
 * enters the island through EnterIsland, so the world map has gone before the first tap.
 */
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Roads, bridges and demolition (issue 5).</summary>
    public class RoadTests
    {
        #region Jobs

        [Fact]
        public void RoadToolBuildsJoinsBridgesRemovesAndEndsRoadMode()
        {
            using (GameHost game = new GameHost())
            {
                EnterIsland(game);
                game.Run("click RoadsButton");
                string screen = game.Show();
                Assert.Contains("popup RoadSelectionPopupState", screen);
                Assert.Contains("RoadSelectionPopup/Window/RoadButton/Selected: *", screen);

                // Three roads in a row, then river over (13,11) and over the road at (13,12),
                // which turns that road cell into a bridge.
                Tap(game, 12, 12, 13, 12, 14, 12);
                game.Run("click RiverButton");
                Tap(game, 13, 11, 13, 12);
                Assert.Equal("Road_2", SpriteAt(12, 12));
                Assert.Equal("BridgeRoadRiver_11", SpriteAt(13, 12));
                Assert.Equal("River_4", SpriteAt(13, 11));

                game.Run("click DemolishButton");
                // Removing the east road changes the bridge's sprite, because road sprites follow
                // their neighbours.
                Tap(game, 14, 12);
                Assert.Null(RoadAt(14, 12));
                Assert.Equal("BridgeRoadRiver_9", SpriteAt(13, 12));

                game.Run("click ConfirmButton");
                screen = game.Show();
                Assert.DoesNotContain("RoadSelectionPopup", screen);
                Assert.DoesNotContain("road mode", screen);
                // After Confirm the road mode has ended, so a tap on an empty cell builds nothing.
                Tap(game, 16, 16);
                Assert.Null(RoadAt(16, 16));

                // After a restart the tiles come back from storage and the bridge gets the same
                // sprite again.
                game.Restart();
                EnterIsland(game);
                screen = game.Show();
                Assert.Contains("tile Road at (12,12)", screen);
                Assert.Contains("tile BridgeRoadRiver at (13,12)", screen);
                Assert.Contains("tile River at (13,11)", screen);
                Assert.Equal("BridgeRoadRiver_9", SpriteAt(13, 12));
            }
        }

        [Fact]
        public void BuildingKnowsItsRoadAndCommunityHappinessFollows()
        {
            using (GameHost game = new GameHost())
            {
                EnterIsland(game);
                // The park is 2x2 and anchored at (15,15), so it covers (14,14)-(15,15); the road
                // at (16,15) is next to it.
                CIGBuilding park = (CIGBuilding)Place(game, "CommunityTabButton", "Park", 15, 15);
                Assert.Contains("tile Park at (15,15) cells (14,14)-(15,15) size 2x2 level 0 ready no road", game.Show());
                Assert.False(park.HasRoad);
                Assert.Equal(0, Island.Happiness);

                game.Run("click RoadsButton");
                Tap(game, 16, 15);
                Assert.True(park.CheckForRoad());
                Assert.True(park.HasRoad);
                // Once the park has a road, the island's happiness equals the park's and is above
                // 0; removing the road brings it back to 0.
                Assert.Equal(park.Happiness, Island.Happiness);
                Assert.True(Island.Happiness > 0);

                game.Run("click DemolishButton");
                Tap(game, 16, 15);
                Assert.False(park.HasRoad);
                Assert.Equal(0, Island.Happiness);
            }
        }

        [Fact]
        public void DemolishQueuesBuildingsOneAtATimeAndCountsThem()
        {
            using (GameHost game = new GameHost())
            {
                EnterIsland(game);
                Building first = PlaceHouse(game, 12, 12);
                Building second = PlaceHouse(game, 15, 12);
                // Two-second demolitions keep the test short; only the first queued house
                // demolishes, while the second waits.
                first.demolishTime = 2;
                second.demolishTime = 2;

                Demolish(game, 12, 12);
                Demolish(game, 15, 12);
                string screen = game.Show();
                Assert.Contains("BulldozerButton/Badge/Count: 2", screen);
                Assert.Contains("tile House at (12,12) cells (11,11)-(12,12) size 2x2 level 0 demolishing", screen);
                Assert.Contains("tile House at (15,12) cells (14,11)-(15,12) size 2x2 level 0 waiting for demolition", screen);

                // After 2 s the first house is gone and the badge drops to 1; after 2 more s both
                // cells are empty and the stat counts 2.
                game.Run("wait 2");
                screen = game.Show();
                Assert.Contains("BulldozerButton/Badge/Count: 1", screen);
                Assert.DoesNotContain("House at (12,12)", screen);
                Assert.Contains("House at (15,12) cells (14,11)-(15,12) size 2x2 level 0 demolishing", screen);

                game.Run("wait 2");
                screen = game.Show();
                Assert.DoesNotContain("Badge", screen);
                Assert.DoesNotContain("tile House", screen);
                Assert.Null(Grid[11, 11].Tile);
                Assert.Null(Grid[15, 12].Tile);
                Assert.Equal(2, Demolished);
            }
        }

        [Fact]
        public void BulldozerPopupListsTheQueueAndSpeedsItAllUpForCash()
        {
            using (GameHost game = new GameHost())
            {
                EnterIsland(game);
                PlaceHouse(game, 12, 12);
                PlaceHouse(game, 15, 12);
                PlaceHouse(game, 18, 12);
                Demolish(game, 12, 12);
                Demolish(game, 15, 12);
                Demolish(game, 18, 12);
                decimal cash = GameSteps.GameState.Balance.GetValue("Cash");

                game.Run("click BulldozerButton");
                string screen = game.Show();
                Assert.Contains("popup BulldozerQueuePopupState", screen);
                // Each queued house gets one row with a cancel button and a time left.
                Assert.Equal(3, Count(screen, "BuildDemolishItem:House/CancelButton"));
                Assert.Equal(3, Count(screen, "BuildDemolishItem:House/TimeLeft: "));

                game.Run("click SpeedupButton");
                // The speed-up asks 750 cash for the whole queue; confirming removes all three
                // houses, ends the destroyer's work and records the 750 in the bulldozer stat.
                Assert.Contains("text Canvas/GenericPopup/Window/Body: Speed up for 750 cash?", game.Show());
                game.Run("click GenericPopup/Window/GreenButton");

                screen = game.Show();
                Assert.DoesNotContain("tile House", screen);
                Assert.DoesNotContain("Badge", screen);
                Assert.DoesNotContain("popup BulldozerQueuePopupState", screen);
                Assert.False(IsometricIsland.Current.destroyer.IsDestroying);
                Assert.Equal(cash - 750, GameSteps.GameState.Balance.GetValue("Cash"));
                Assert.Equal(3, Demolished);
                Assert.Equal(750, Stats.GetValue<int>(CIGGameStats.CashSpentBulldozerQueueKey, 0));
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void RoadSpritesJoinOnlyNeighboursOfTheirKind()
        {
            using (GameHost game = new GameHost())
            {
                EnterIsland(game);
                game.Run("click RoadsButton");
                // Roads in a plus around (13,12), then a walkway at (11,12) next to the west arm.
                Tap(game, 13, 12, 13, 11, 14, 12, 13, 13, 12, 12);
                game.Run("click WalkwayButton");
                Tap(game, 11, 12);

                Assert.Equal("Road_15", SpriteAt(13, 12));
                Assert.Equal("Road_4", SpriteAt(13, 11));
                Assert.Equal("Road_8", SpriteAt(14, 12));
                Assert.Equal("Road_1", SpriteAt(13, 13));
                // (12,12) shows the same sprite as in the first test, where its only neighbour was
                // the road to its east, so the walkway at (11,12) does not count as a neighbour.
                Assert.Equal("Road_2", SpriteAt(12, 12));
                Assert.Equal("Walkway_0", SpriteAt(11, 12));

                game.Run("click DemolishButton");
                Tap(game, 13, 12);
                // Once the centre is gone the arms have no road neighbours and switch to the _0
                // sprite.
                Assert.Equal("Road_0", SpriteAt(13, 11));
                Assert.Equal("Road_0", SpriteAt(12, 12));
            }
        }

        [Fact]
        public void BridgesReplaceOnlyPlainRoadsOfAnotherKind()
        {
            using (GameHost game = new GameHost())
            {
                EnterIsland(game);
                game.Run("click RoadsButton");
                Tap(game, 12, 12, 13, 12);
                Road road = RoadAt(13, 12);
                // Tapping an existing road with the road tool keeps the same Road object.
                Tap(game, 13, 12);
                Assert.Same(road, RoadAt(13, 12));

                game.Run("click WalkwayButton");
                Tap(game, 12, 12);
                game.Run("click RiverButton");
                // River over the road (13,12) makes a bridge; river on (12,12), already a
                // road-walkway bridge, leaves it as it is; river on the empty (14,12) makes plain
                // river, which the walkway then bridges.
                Tap(game, 13, 12, 12, 12, 14, 12);
                game.Run("click WalkwayButton");
                Tap(game, 14, 12);

                Assert.Equal("BridgeRoadWalkway", RoadAt(12, 12).name);
                Assert.Equal("BridgeRoadRiver", RoadAt(13, 12).name);
                Assert.Equal("BridgeWalkwayRiver", RoadAt(14, 12).name);
                Assert.Equal(5, RoadAt(13, 12).type);
                // The road-river bridge also has a foreground child, named after its coordinates,
                // with its own sprite.
                Assert.Equal("BridgeRoadRiverWalkers_10", RoadAt(13, 12).transform.Find("RoadForeground13.12").GetComponent<SpriteRenderer>().sprite.name);

                game.Run("click DemolishButton");
                // Demolishing a bridge clears the whole tile, river included.
                Tap(game, 13, 12);
                Assert.Null(Grid[13, 12].Tile);

                game.Run("click RoadButton");
                // A tap at (8,12) gives no output and places no road.
                Assert.Equal("", game.Run("tap 8 12"));
                Assert.Null(RoadAt(8, 12));
            }
        }

        [Fact]
        public void QueueGoesInOrderAndCancelTakesABuildingBack()
        {
            using (GameHost game = new GameHost())
            {
                EnterIsland(game);
                Building a = PlaceHouse(game, 12, 12);
                Building b = PlaceHouse(game, 15, 12);
                Building c = PlaceHouse(game, 18, 12);
                Demolish(game, 12, 12);
                Demolish(game, 15, 12);
                Demolish(game, 18, 12);
                Destroyer destroyer = IsometricIsland.Current.destroyer;
                // Queue spots start at 1 in demolish order.
                Assert.Equal(new[] { 1, 2, 3 }, new[] { a.SpotInDestroyQueue, b.SpotInDestroyQueue, c.SpotInDestroyQueue });
                // With 10 s per demolition, c ends after a's remaining time plus b's 10 plus its
                // own 10, so + 20.
                Assert.Equal(a.DemolishTimeLeft + 20, destroyer.GetTimeTillDestroyed(c), 0.1);

                game.Run("click BulldozerButton");
                CancelRow(game, b);
                Assert.Equal(BuildingState.Normal, b.State);
                Assert.Equal(BuildingState.Demolishing, a.State);
                // With b cancelled, only c's own 10 s comes after a's remaining time.
                Assert.Equal(a.DemolishTimeLeft + 10, destroyer.GetTimeTillDestroyed(c), 0.1);
                Assert.Contains("BulldozerButton/Badge/Count: 2", game.Show());

                CancelRow(game, a);
                Assert.Equal(BuildingState.Normal, a.State);
                Assert.Equal(BuildingState.Demolishing, c.State);
                // Cancelling a, which is demolishing, starts c at once with about its full 10 s.
                Assert.Equal(10, c.DemolishTimeLeft, 0.5);
                // The two cancelled houses are back to normal and show as ready with no road.
                Assert.Equal(2, Count(game.Show(), "ready no road"));
            }
        }

        [Fact]
        public void QueueIsTakenUpAfterARestartAndCatchesUpOnTimeAway()
        {
            using (GameHost game = new GameHost())
            {
                EnterIsland(game);
                PlaceHouse(game, 12, 12);
                PlaceHouse(game, 15, 12);
                Demolish(game, 12, 12);
                Demolish(game, 15, 12);

                game.Restart();
                EnterIsland(game);
                string screen = game.Show();
                Assert.Contains("BulldozerButton/Badge/Count: 2", screen);
                Assert.Contains("House at (12,12) cells (11,11)-(12,12) size 2x2 level 0 demolishing", screen);
                Assert.Contains("House at (15,12) cells (14,11)-(15,12) size 2x2 level 0 waiting for demolition", screen);

                // Its end moved 45 s back: the first ended while the game was closed, the second
                // started backdated to then and ended while it was closed too.
                game.Restart();
                Dictionary<string, object> first = Storage.Get(StorageLifecycle.Game).GetDictionary("GoneGreenlandsGrid_Tile(12,12)");
                // demolishEnd is stored as a double per tile key, so 45 is taken off the first
                // house's end time directly in storage.
                first["demolishEnd"] = (double)first["demolishEnd"] - 45;
                EnterIsland(game);
                screen = game.Show();
                Assert.DoesNotContain("tile House", screen);
                Assert.DoesNotContain("Badge", screen);
                // Both houses are counted as demolished once the time away is caught up.
                Assert.Equal(2, Demolished);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Read anew from IsometricIsland.Current on each access, so the grid always belongs to the
        /// island loaded now.
        /// </summary>
        private static Grid Grid
        {
            get { return IsometricIsland.Current.grid; }
        }

        private static IslandState Island
        {
            get { return IsometricIsland.Current.GetComponent<IslandState>(); }
        }

        private static CIGGameStats Stats
        {
            get { return SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>(); }
        }

        private static int Demolished
        {
            // Reads the demolished-buildings stat, or 0 if it has never been set.
            get { return Stats.GetValue<int>(CIGGameStats.BuildingsDemolishedKey, 0); }
        }

        /// <summary>The home island, once the world map has faded out (it takes a second).</summary>
        private static void EnterIsland(GameHost game)
        {
            GameSteps.EnterGame(game);
            game.Run("wait 1");
        }

        /// <summary>
        /// Cells come as (u, v) pairs, and each pair becomes one tap command, in order.
        /// </summary>
        private static void Tap(GameHost game, params int[] cells)
        {
            for (int i = 0; i < cells.Length; i += 2)
            {
                game.Run("tap " + cells[i] + " " + cells[i + 1]);
            }
        }

        private static Road RoadAt(int u, int v)
        {
            // Returns null for an empty cell and for a tile that has no Road component.
            GridTile tile = Grid[u, v].Tile;
            return tile != null ? tile.GetComponent<Road>() : null;
        }

        private static string SpriteAt(int u, int v)
        {
            // Throws NullReferenceException when the cell holds no road.
            return RoadAt(u, v).GetComponent<SpriteRenderer>().sprite.name;
        }

        /// <summary>Buys the building in the shop, drags it to the cell and builds it at once for gold.</summary>
        private static Building Place(GameHost game, string tab, string name, int u, int v)
        {
            // Shop, tab, item, confirm, drag to the cell, then the immediate button; the building
            // is read back from the tile at the drop cell.
            game.Run("click ShopButton");
            game.Run("click " + tab);
            game.Run("click BuildingShopItem:" + name);
            game.Run("click GreenButton");
            game.Run("drag " + u + " " + v);
            game.Run("click ImmediateButton");
            return Grid[u, v].Tile.GetComponent<Building>();
        }

        private static Building PlaceHouse(GameHost game, int u, int v)
        {
            return Place(game, "ResidentialTabButton", "House", u, v);
        }

        /// <summary>The building's overlay demolish button.</summary>
        private static void Demolish(GameHost game, int u, int v)
        {
            // The tap selects the building so its overlay with the demolish button appears.
            game.Run("tap " + u + " " + v);
            game.Run("click OverlayButtons(Clone)/DemolishButton");
        }

        /// <summary>The cancel button of the building's row in the bulldozer popup.</summary>
        private static void CancelRow(GameHost game, Building building)
        {
            foreach (BuildDemolishItem item in Object.FindObjectsOfType<BuildDemolishItem>())
            {
                // Rows are matched by reference on their private _building field; the name of the
                // matching row goes into the click path.
                if (ReferenceEquals(SceneField(item, "_building"), building))
                {
                    game.Run("click " + item.name + "/CancelButton");
                    return;
                }
            }
            // Reaching this line means no open row holds the building, so the test fails.
            Assert.Fail("no row for " + building.name);
        }

        private static object SceneField(object target, string field)
        {
            // Reads a private instance field by name; if no such field exists, GetField returns
            // null and the call throws.
            return target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
        }

        private static int Count(string text, string part)
        {
            int count = 0;
            // Counts occurrences that do not overlap, moving past each match by part.Length; e.g.
            // "aaaa" with "aa" counts 2.
            for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + part.Length))
            {
                count++;
            }
            return count;
        }

        #endregion
    }
}
