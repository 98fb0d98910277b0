/*
 * Drives the island game through a GameHost to check land expansions, the island camera, buy-sign
 * chests, the drop chest and the wandering creatures, and then checks the visible result with
 * Show() and the saved state with GameSteps.GameState. Every test begins with Enter, and a test
 * that must see the state before a restart repeats Enter after game.Restart(). The input helpers
 * queue frames on Input and then let the session settle. MakeTheDropTimeRunOut edits the save
 * under IslandKey and restarts on it. AwayFromTheClockTick holds back tests whose gold assertions
 * would be upset if the buy-sign chest collected itself at a 15-second clock tick.
 */
using System;
using System.Threading.Tasks;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ExpansionTests
    {
        /// <summary>
        /// Key of the island's save dictionary; MakeTheDropTimeRunOut writes its "dropTime" entry.
        /// </summary>
        private const string IslandKey = "GoneGreenlandsIsland";

        #region Jobs

        [Fact]
        public void DragPansAndWheelAndPinchZoomTheIslandCamera()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                Camera camera = IsometricIsland.Current.islandCamera;
                Vector3 start = camera.transform.position;
                float size = camera.orthographicSize;

                // A positive wheel zooms in; the assertion pins half a wheel step to a 150-unit
                // drop in orthographic size.
                Scroll(game, 0.5f);
                Assert.Equal(size - 150f, camera.orthographicSize, 2);

                // Dragging the pointer left and down moves the camera right and up, so the island
                // follows the pointer.
                MouseDrag(game, new Vector2(1100f, 600f), new Vector2(900f, 500f));
                Assert.True(camera.transform.position.x > start.x && camera.transform.position.y > start.y);
                // The new position becomes the reference, so the touch drag back is measured
                // against where the mouse drag left the camera.
                start = camera.transform.position;

                Drag(game, new Vector2(900f, 500f), new Vector2(1100f, 600f));
                Assert.True(camera.transform.position.x < start.x && camera.transform.position.y < start.y);

                // Fingers closing from a 600 to a 400 pixel gap zoom out, so the size grows back
                // above the scrolled size.
                Pinch(game, 600f, 400f);
                Assert.True(camera.orthographicSize > size - 150f);
            }
        }

        [Fact]
        public void ViewCentresOnTheUnlockedLandAfterTheIslandLoads()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                // The view starts centred on (15,15); once block (1,0), cells (10,0)-(19,9), is
                // bought, the restart centres it on (15,10).
                Assert.Contains("view on (15,15)", game.Show());
                Buy(game, 15, 5, "BuyWithGoldButton");

                game.Restart();
                Enter(game);

                Assert.Contains("view on (15,10)", game.Show());
            }
        }

        [Fact]
        public void BuyingWithGoldUnlocksTheBlockAndItStaysUnlockedAfterARestart()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                // Without this wait, the tick could pay the chest's 5 gold between the tap and the
                // balance check and turn 19 into 24.
                AwayFromTheClockTick();
                game.Run("tap 15 5");
                string popup = game.Show();
                Assert.Contains("popup BuyExpansionPopupState", popup);
                Assert.Contains("text Canvas/BuyExpansionPopup/Window/Title: Buy Land", popup);
                Assert.Contains("text Canvas/BuyExpansionPopup/Window/BuyWithCashButton/Price: 12,500", popup);
                // The trailing newline makes the match end at the price, so a gold price of 10 or
                // 12 would not pass as 1.
                Assert.Contains("text Canvas/BuyExpansionPopup/Window/BuyWithGoldButton/Price: 1\n", popup);

                game.Run("click BuyWithGoldButton");

                // Gold starts at 20, so paying the one-gold price leaves 19.
                Assert.Equal(19m, GameSteps.GameState.Balance.GetValue("Gold"));
                Assert.Contains("expansion (1,0) cells (10,0)-(19,9) unlocked", game.Show());
                // Cell (12,3) lies inside the bought block's range (10,0)-(19,9).
                Assert.True(IsometricIsland.Current.grid[12, 3].Unlocked);

                game.Restart();
                Enter(game);

                Assert.Contains("expansion (1,0) cells (10,0)-(19,9) unlocked", game.Show());
                Assert.True(IsometricIsland.Current.grid[12, 3].Unlocked);
            }
        }

        [Fact]
        public void BuyingWithCashSpendsTenTimesTheBlocksCashPrice()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                // Cash starts at 2000, so this brings it to 22000 before the purchase.
                GameSteps.GameState.EarnCurrencies(GameSteps.Cash(20000m), null);

                Buy(game, 5, 15, "BuyWithCashButton");

                // 22000 minus the 12,500 price leaves 9500.
                Assert.Equal(22000m - 12500m, GameSteps.GameState.Balance.GetValue("Cash"));
                Assert.Contains("expansion (0,1) cells (0,10)-(9,19) unlocked", game.Show());
            }
        }

        [Fact]
        public void TheVideoChoiceUnlocksTheBlockAfterTheAdWithoutSpending()
        {
            using (GameHost game = new GameHost())
            using (ConsoleCapture console = new ConsoleCapture())
            {
                Enter(game);
                AwayFromTheClockTick();
                // The ad path unlocks block (2,1) with neither currency changing: cash stays at
                // 2000 and gold at 20.
                Buy(game, 25, 15, "VideoButton");

                // The captured console output is checked for this exact text.
                Assert.Contains("给奖励:5", console.Text);
                Assert.Equal(2000m, GameSteps.GameState.Balance.GetValue("Cash"));
                Assert.Equal(20m, GameSteps.GameState.Balance.GetValue("Gold"));
                Assert.Contains("expansion (2,1) cells (20,10)-(29,19) unlocked", game.Show());
            }
        }

        [Fact]
        public void TooLittleCashOpensTheNotEnoughCurrencyPopupAndKeepsTheBlockLocked()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);

                // Block (1,2) costs 12,500 cash and the player holds 2000, so the purchase is
                // refused.
                Buy(game, 15, 25, "BuyWithCashButton");

                string screen = game.Show();
                Assert.Contains("popup MoreCashGoldPopupState", screen);
                // The popup names the shortfall: 12,500 minus 2000 is 10,500.
                Assert.Contains("Text: 10,500 cash", screen);
                Assert.Contains("expansion (1,2) cells (10,20)-(19,29) for sale", screen);
                Assert.Equal(2000m, GameSteps.GameState.Balance.GetValue("Cash"));
            }
        }

        [Fact]
        public void TheBuySignChestPaysItsGoldWithAPlingWhenTapped()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                AwayFromTheClockTick();
                Buy(game, 15, 5, "BuyWithGoldButton");
                // Buying block (1,0) leaves a chest at the sign's old place, (14,4), holding 5
                // gold that is counted as unprocessed until collected.
                Assert.Contains("chest of a bought block, tap (14,4)", game.Show());
                Assert.Equal(5m, GameSteps.GameState.UnprocessedChestGold);

                game.Run("tap 14 4");

                Assert.Contains("text World/Overlay/PlingGold(Clone)/Label: 5", game.Show());
                Assert.Equal(19m + 5m, GameSteps.GameState.Balance.GetValue("Gold"));
                // Tapping moves the 5 from the unprocessed amount into the balance; the 4-second
                // wait lets the chest leave the screen.
                Assert.Equal(0m, GameSteps.GameState.UnprocessedChestGold);
                game.Run("wait 4");
                Assert.DoesNotContain("chest of a bought block", game.Show());
            }
        }

        [Fact]
        public void TheBuySignChestCollectsItselfAtTheNextClockTick()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                AwayFromTheClockTick();
                Buy(game, 15, 5, "BuyWithGoldButton");
                Assert.Equal(19m, GameSteps.GameState.Balance.GetValue("Gold"));

                // 15.5 seconds always contains one whole-15-second tick, which collects the chest
                // without a tap.
                game.Run("wait 15.5");

                Assert.Equal(19m + 5m, GameSteps.GameState.Balance.GetValue("Gold"));
                game.Run("wait 4");
                Assert.DoesNotContain("chest of a bought block", game.Show());
            }
        }

        [Fact]
        public void TheDropChestTimesDropsFromTheHudButtonAndPaysOnATap()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                string screen = game.Show();
                // Right after entering, the drop chest is counting down and the HUD button shows
                // its Timer part.
                Assert.Contains("drop chest in 863", screen);
                Assert.Contains("button Canvas/HUD/DropChestButton", screen);
                Assert.True(HudButtonPart("Timer").activeSelf);

                // Pushing the saved drop time into the past makes the button switch to its Check
                // part after the restart.
                MakeTheDropTimeRunOut(game);
                Assert.Contains("drop chest ready", game.Show());
                Assert.True(HudButtonPart("Check").activeSelf);

                game.Run("click DropChestButton");
                // The chest's cell is read from the scene, so the test follows wherever the drop
                // put it.
                GridTile chest = UnityEngine.Object.FindObjectOfType<DropChest>().GetComponent<GridTile>();
                screen = game.Show();
                Assert.Contains("drop chest dropped", screen);
                Assert.Contains(string.Format("tile DropChest at ({0},{1})", chest.index.u, chest.index.v), screen);
                Assert.DoesNotContain("DropChestButton", screen);

                // The chest's cell must be unlocked before a tap pays; the locked case is tested
                // in TheDropChestStateSurvivesRestartsAndALockedCellKeepsTheChest.
                BuyTheBlockOf(game, chest.index);
                decimal gold = GameSteps.GameState.Balance.GetValue("Gold");
                game.Run(string.Format("tap {0} {1}", chest.index.u, chest.index.v));
                // A tapped drop chest pays between 5 and 14 gold.
                Assert.InRange(GameSteps.GameState.Balance.GetValue("Gold") - gold, 5m, 14m);
                game.Run("wait 4");

                screen = game.Show();
                Assert.DoesNotContain("tile DropChest", screen);
                // Collecting clears the tile from its grid cell and starts a new countdown.
                Assert.Null(IsometricIsland.Current.grid[chest.index].Tile);
                Assert.Contains("drop chest in 863", screen);
            }
        }

        [Fact]
        public void CreaturesStandOnLockedLandAndRunFromATapNearThem()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                CIGMovingUnit[] creatures = UnityEngine.Object.FindObjectsOfType<CIGMovingUnit>();
                // Three creatures are expected, each on a locked, non-empty cell.
                Assert.Equal(3, creatures.Length);
                Grid grid = IsometricIsland.Current.grid;
                foreach (CIGMovingUnit creature in creatures)
                {
                    GridElement cell = grid[new GridIndex(creature.position)];
                    Assert.False(cell.Unlocked);
                    Assert.NotEqual(GridTypes.empty, cell.Type);
                    // The screen text shows the creature's cell, so the float position is
                    // truncated to whole numbers.
                    Assert.Contains(string.Format("creature at ({0},{1})", (int)creature.position.u, (int)creature.position.v), game.Show());
                }

                CIGMovingUnit scared = creatures[0];
                // Placing one creature at (5.5,5.5) puts it next to a known tap point.
                scared.SpawnAt(grid, new GridPoint(5.5f, 5.5f));
                game.Run("tap 6 5");
                game.Run("wait 3");

                // A tap at cell (6,5) drives the creature away from it, to u 2.5 within 3 seconds,
                // while v stays at 5.5.
                Assert.Equal(2.5f, scared.position.u, 2);
                Assert.Equal(5.5f, scared.position.v, 2);

                // A tap beside the grid, off its first column, is on no cell.
                CIGMovingUnit other = creatures[1];
                other.SpawnAt(grid, new GridPoint(2.5f, 14.5f));
                Vector2 beside = IsometricIsland.Current.islandCamera.WorldToScreenPoint(grid.GetWorldPositionForGridPoint(new GridPoint(-0.5f, 14.5f)));
                Touches(TouchPhase.Began, beside);
                Touches(TouchPhase.Ended, beside);
                game.Run("wait 3");
                // The creature stays where it was because the tap hit no cell.
                Assert.Equal(2.5f, other.position.u, 2);
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void AClockTimerWithAZeroIntervalIsDueAtOnceAndFiresAtEachFrame()
        {
            using (GameHost game = new GameHost())
            {
                int fired = 0;
                // Midnight, the zero offset, has passed, and no step of the interval reaches now.
                Task run = Task.Run(() =>
                {
                    // The task wraps the call and the wait so that a timer stuck firing forever
                    // fails the test through the 20-second limit instead of hanging it.
                    SingletonMonobehaviour<TimerManager>.Instance.CreateClockTimer(DateTimeKind.Utc, TimeSpan.Zero, () => fired++);
                    game.Run("wait 0.5");
                });

                Assert.True(run.Wait(TimeSpan.FromSeconds(20)));
                // More than one call during half a second shows the timer fires on every frame,
                // not just once.
                Assert.True(fired > 1);
            }
        }

        [Fact]
        public void TheCameraStaysInsideTheIslandBoundsAndItsZoomLimits()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                Camera camera = IsometricIsland.Current.islandCamera;
                Bounds bounds = IsometricIsland.Current.islandWorldBounds;

                // Five wheel steps push past the zoom-in limit, so the size stops at its minimum
                // of 240.
                Scroll(game, 5f);
                Assert.Equal(240f, camera.orthographicSize, 2);
                for (int i = 0; i < 4; i++)
                {
                    // Four long drags toward the lower left push the camera against the top-right
                    // corner of the bounds.
                    Drag(game, new Vector2(1800f, 900f), new Vector2(100f, 100f));
                }
                // At the limit the view's right edge, position x plus 240 times the aspect, meets
                // bounds.max.x, and its top edge meets bounds.max.y.
                Assert.Equal(bounds.max.x - 240f * camera.aspect, camera.transform.position.x, 1);
                Assert.Equal(bounds.max.y - 240f, camera.transform.position.y, 1);

                // Closing the fingers to 100 pixels zooms out until the view's height equals the
                // island's, so the camera is forced onto the vertical centre.
                Pinch(game, 600f, 100f);
                Assert.Equal(bounds.extents.y, camera.orthographicSize, 2);
                Assert.Equal(bounds.center.y, camera.transform.position.y, 1);
                Scroll(game, -5f);
                // Scrolling back out changes nothing, because the size is already at its largest.
                Assert.Equal(bounds.extents.y, camera.orthographicSize, 2);
            }
        }

        [Fact]
        public void UnlockingABlockPutsItsNeighboursOnSaleAtAHigherPrice()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                CIGExpansions expansions = IsometricIsland.Current.GetComponent<CIGExpansions>();
                CIGExpansions.ExpansionBlock corner = expansions.GetBlock(0, 0);
                // The corner block is not next to unlocked land, so it cannot be bought and has no
                // buy sign at (5,5).
                Assert.False(corner.CanUnlock);
                Assert.False(expansions.HasBuySign(new GridIndex(5, 5)));

                // Unlocking a block that cannot be unlocked is ignored: the block and its cells
                // stay locked.
                expansions.UnlockBlock(corner, GameSteps.Cash(0m));
                Assert.False(corner.Unlocked);
                Assert.False(IsometricIsland.Current.grid[5, 5].Unlocked);

                AwayFromTheClockTick();
                Buy(game, 15, 5, "BuyWithGoldButton");

                string screen = game.Show();
                // Buying block (1,0) puts its neighbours (0,0) and (2,0) on sale at 2500 cash
                // each, with buy signs at their centres.
                Assert.Contains("expansion (0,0) cells (0,0)-(9,9) for sale Cash:2500, buy sign at (5,5)", screen);
                Assert.Contains("expansion (2,0) cells (20,0)-(29,9) for sale Cash:2500, buy sign at (25,5)", screen);
                Assert.True(expansions.HasBuySign(new GridIndex(5, 5)));
                // The bought block's own sign at (15,5) is gone.
                Assert.False(expansions.HasBuySign(new GridIndex(15, 5)));
                // Cell (19,9) divides by the 10-cell block size into block (1,0).
                Assert.Same(expansions.GetBlock(1, 0), expansions.GetBlockForIndex(new GridIndex(19, 9)));
                Buy(game, 5, 5, "BuyWithGoldButton");
                // The corner's gold price is 2, so gold falls from 19 to 17.
                Assert.Equal(19m - 2m, GameSteps.GameState.Balance.GetValue("Gold"));
            }
        }

        [Fact]
        public void ChestGoldNotCollectedBeforeARestartIsPaidAtTheNextStart()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                AwayFromTheClockTick();
                Buy(game, 15, 5, "BuyWithGoldButton");

                game.Restart();
                Enter(game);

                // The chest's 5 gold, still unprocessed at the restart, is added at the next start
                // and the pending amount goes back to zero.
                Assert.Equal(19m + 5m, GameSteps.GameState.Balance.GetValue("Gold"));
                Assert.Equal(0m, GameSteps.GameState.UnprocessedChestGold);
            }
        }

        [Fact]
        public void TheDropChestStateSurvivesRestartsAndALockedCellKeepsTheChest()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                // Clicking the button during the countdown opens a popup with the remaining time
                // instead of dropping a chest.
                game.Run("click DropChestButton");
                string screen = game.Show();
                Assert.Contains("drop chest in", screen);
                Assert.Contains("text Canvas/HUD/DropChestButton/Timer/Time: 23h 59m", screen);
                Assert.Contains("text Canvas/GenericPopup/Window/Body: The next chest drops in 23h 59m.", screen);
                game.Run("click GenericPopup/Window/CloseButton");
                game.Restart();
                Enter(game);
                Assert.Equal(CIGDropChestManager.ChestState.Timer, DropChests().State);
                // After the restart the countdown continues from the save: a little under a full
                // day, 86400 seconds, is left.
                Assert.InRange(DropChests().RemainingTimeUntilDrop, 86000f, 86400f);

                MakeTheDropTimeRunOut(game);
                game.Run("click DropChestButton");
                GridTile chest = UnityEngine.Object.FindObjectOfType<DropChest>().GetComponent<GridTile>();
                // The chest landed on locked land, which is the case this test checks.
                Assert.False(IsometricIsland.Current.grid[chest.index].Unlocked);
                game.Restart();
                Enter(game);

                Assert.Equal(CIGDropChestManager.ChestState.Dropped, DropChests().State);
                Assert.Contains(string.Format("tile DropChest at ({0},{1})", chest.index.u, chest.index.v), game.Show());
                decimal gold = GameSteps.GameState.Balance.GetValue("Gold");
                game.Run(string.Format("tap {0} {1}", chest.index.u, chest.index.v));
                // Tapping a chest on a locked cell pays nothing, and the chest stays dropped.
                Assert.Equal(gold, GameSteps.GameState.Balance.GetValue("Gold"));
                Assert.Contains("drop chest dropped", game.Show());
            }
        }

        #endregion

        #region Helpers

        /// <summary>Into the game, and on until the world map has made way for the island.</summary>
        private static void Enter(GameHost game)
        {
            GameSteps.EnterGame(game);
            // The 1.5-second wait gives the world map time to make way for the island before any
            // assertion.
            game.Run("wait 1.5");
        }

        /// <summary>Taps the buy sign on the cell and pays with the popup's button.</summary>
        private static void Buy(GameHost game, int u, int v, string button)
        {
            // The tap opens the buy popup on a cell with a buy sign; the click then picks the
            // payment button by name.
            game.Run(string.Format("tap {0} {1}", u, v));
            game.Run("click " + button);
        }

        /// <summary>
        /// Buys the block of the cell, then waits for the clock tick that collects the sign's chest,
        /// so that a tap on the cell reaches what stands there.
        /// </summary>
        private static void BuyTheBlockOf(GameHost game, GridIndex index)
        {
            CIGExpansions expansions = IsometricIsland.Current.GetComponent<CIGExpansions>();
            // The sign is found through the block that contains the cell, since the sign's cell is
            // usually a different one.
            GridTile sign = expansions.GetBlockForIndex(index).BuySign.GetComponent<GridTile>();
            Buy(game, sign.index.u, sign.index.v, "BuyWithGoldButton");
            // Waits past the next whole-15-second tick so the sign's chest is collected and no
            // longer in the way.
            game.Run("wait 15.5");
        }

        /// <summary>
        /// The buy-sign chest collects itself at every whole 15 seconds of the clock: a test that
        /// must see the gold before that waits until a tick has just passed.
        /// </summary>
        internal static void AwayFromTheClockTick()
        {
            // Waits while the clock second is 8 to 14 past a multiple of 15; at second 38, 38 % 15
            // is 8, so it sleeps until second 45. Once it returns, at least 7 seconds remain
            // before the next tick.
            while (DateTime.UtcNow.Second % 15 >= 8)
            {
                System.Threading.Thread.Sleep(200);
            }
        }

        private static CIGDropChestManager DropChests()
        {
            return IsometricIsland.Current.GetComponent<CIGDropChestManager>();
        }

        private static GameObject HudButtonPart(string name)
        {
            return UnityEngine.Object.FindObjectOfType<DropChestHUDButton>().transform.Find(name).gameObject;
        }

        /// <summary>Moves the saved drop time into the past and starts again on that save.</summary>
        private static void MakeTheDropTimeRunOut(GameHost game)
        {
            // The time is saved in DateTime.ToBinary form one second in the past, and the restart
            // makes the game load it.
            Storage.Get(StorageLifecycle.Game).GetDictionary(IslandKey)["dropTime"] = DateTime.UtcNow.AddSeconds(-1).ToBinary();
            game.Restart();
            Enter(game);
        }

        private static void Scroll(GameHost game, float wheel)
        {
            // One frame with the pointer at the screen point also used as the pinch middle and a
            // wheel value of the given amount.
            Input.Queue(new Input.FrameInput { MousePosition = new Vector3(960f, 540f, 0f), Scroll = wheel });
            game.Session.Settle();
        }

        /// <summary>The mouse's main button pressed, moved over a few frames, released.</summary>
        private static void MouseDrag(GameHost game, Vector2 from, Vector2 to)
        {
            // Seven held frames, i from 0 to 6, run from the start point to the end point
            // inclusive.
            for (int i = 0; i <= 6; i++)
            {
                Input.Queue(new Input.FrameInput { MousePosition = Vector2.Lerp(from, to, i / 6f), MouseHeld = true });
            }
            // A last frame without MouseHeld releases the button at the end point.
            Input.Queue(new Input.FrameInput { MousePosition = to });
            game.Session.Settle();
        }

        /// <summary>One finger pressed, moved over a few frames, held still, lifted.</summary>
        private static void Drag(GameHost game, Vector2 from, Vector2 to)
        {
            Touches(TouchPhase.Began, from);
            // Six moved frames reach the end point at i = 6, before the finger rests there for
            // eight frames.
            for (int i = 1; i <= 6; i++)
            {
                Touches(TouchPhase.Moved, Vector2.Lerp(from, to, i / 6f));
            }
            for (int i = 0; i < 8; i++)
            {
                Touches(TouchPhase.Stationary, to);
            }
            Touches(TouchPhase.Ended, to);
            game.Session.Settle();
        }

        /// <summary>Two fingers either side of the screen's middle, their gap changing.</summary>
        private static void Pinch(GameHost game, float fromGap, float toGap)
        {
            // A gap of 600 puts the fingers at x 660 and 1260, level with the middle.
            Touches(TouchPhase.Began, Apart(fromGap));
            for (int i = 1; i <= 6; i++)
            {
                // The gap changes evenly over six frames, ending exactly at toGap.
                Touches(TouchPhase.Moved, Apart(Mathf.Lerp(fromGap, toGap, i / 6f)));
            }
            Touches(TouchPhase.Ended, Apart(toGap));
            game.Session.Settle();
        }

        private static Vector2[] Apart(float gap)
        {
            Vector2 middle = new Vector2(960f, 540f);
            // The first finger is always the left one, so a single-finger mouse position taken
            // from it lies left of the middle.
            return new[] { middle - new Vector2(gap * 0.5f, 0f), middle + new Vector2(gap * 0.5f, 0f) };
        }

        private static void Touches(TouchPhase phase, params Vector2[] positions)
        {
            // Every finger gets its array index as its fingerId, so the same finger keeps its id
            // from frame to frame.
            Touch[] touches = new Touch[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                touches[i] = new Touch { fingerId = i, position = positions[i], phase = phase };
            }
            // The mouse position copies the first touch, so pointer-based code sees the same point
            // as the touch code.
            Input.Queue(new Input.FrameInput { MousePosition = positions[0], Touches = touches });
        }

        #endregion
    }
}
