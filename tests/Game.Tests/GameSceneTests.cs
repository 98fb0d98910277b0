/*
 * Drives the game scene end to end. Each test starts a GameHost, enters the game through
 * GameSteps, and then mixes Player commands such as click, wait, pause and resume with direct
 * calls on the game state, PopupManager and storage. Results are checked against the show text,
 * which lists the scene, the popups, the queue length, and texts, sliders and buttons by hierarchy
 * path. They are also checked against balances read from GameSteps.GameState. A new player starts
 * with 2,000 cash and 20 gold, and the worked amounts below build on that.
 */
using System;
using System.IO;
using System.Reflection;
using CIG.Translation;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class GameSceneTests
    {
        // Jobs

        [Fact]
        public void EnterTheGameShowsTheHudReadFromTheGameState()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // HUD values are asserted only after 1.1 seconds of game time have passed since
                // each change.
                game.Run("wait 1.1");
                string screen = game.Show();
                Assert.Contains("text Canvas/HUD/TopBar/LevelBar/Level: 1", screen);
                // Levels is zero-based, with entry level-1 for each level. So Levels[1] holds the
                // XP of level 2, which is the target shown while on level 1.
                decimal next = GameSteps.GameState.Levels[1].XP;
                Assert.Contains("text Canvas/HUD/TopBar/LevelBar/XP: 0/" + next, screen);
                Assert.Contains("text Canvas/HUD/TopBar/CashBar/Amount: 2,000", screen);
                Assert.Contains("text Canvas/HUD/TopBar/GoldBar/Amount: 20", screen);
                Assert.Contains("text Canvas/HUD/TopBar/CraneBar/CraneCount: 2/2", screen);
                Assert.Contains("text Canvas/HUD/Stats/Population/Value: 0/0", screen);

                // Earning half the threshold keeps level 1 and fills the bar to 0.5. Happiness 30
                // over housing 40 shows as 75%.
                GameSteps.GameState.EarnCurrencies(new Currencies("XP", next / 2), null);
                IslandState island = CityIsland.Current.GetComponentInChildren<IslandState>();
                island.AddHousing(40);
                island.AddPopulation(20);
                island.AddHappiness(30);
                island.AddJobs(10);
                island.AddEmployees(5);
                game.Run("wait 1.1");

                screen = game.Show();
                Assert.Contains("text Canvas/HUD/TopBar/LevelBar/XP: " + next / 2 + "/" + next, screen);
                Assert.Contains("slider Canvas/HUD/TopBar/LevelBar/XPProgress: 0.5 of 1", screen);
                Assert.Contains("text Canvas/HUD/Stats/Happiness/Value: 75%", screen);
                Assert.Contains("text Canvas/HUD/Stats/Population/Value: 20/40", screen);
                Assert.Contains("text Canvas/HUD/Stats/Employees/Value: 5/10", screen);
            }
        }

        [Fact]
        public void EarnAndSpendChangeTheBalanceAndTooLittleLeadsThroughTheBankToTheShop()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                CIGGameState state = GameSteps.GameState;
                // 2,000 + 500 − 300 leaves 2,200.
                state.EarnCurrencies(GameSteps.Cash(500m), null);
                Assert.True(state.SpendCurrencies(GameSteps.Cash(300m), null));
                Assert.Contains("CashBar/Amount: 2,200", game.Show());

                bool? bought = null;
                // With 20 gold, a 100 gold price is refused at once. The callback is not called
                // yet, and the shortfall popup only opens after Settle, showing 100 − 20 = 80
                // gold.
                Assert.False(state.SpendCurrencies(GameSteps.Gold(100m), (ok, spent) => bought = ok));
                game.Session.Settle();
                string screen = game.Show();
                Assert.Contains("popup MoreCashGoldPopupState", screen);
                Assert.Contains("Options/BuyMoreCurrencyButton(Clone)/Text: 80 gold", screen);

                Assert.Contains("BodyText: Not enough currency: you need 80 gold more.", screen);

                // The bank button leads on to the shop with the gold tab selected. By then the
                // callback has answered false and no gold has been taken.
                game.Run("click BankButton");
                screen = game.Show();
                Assert.Contains("popup ShopPopupState", screen);
                Assert.Contains("text Canvas/ShopPopup/Window/Tabs/GoldTabButton/Selected: *", screen);
                Assert.False(bought);
                Assert.Equal(20m, state.Balance.GetValue("Gold"));

                // The 2,200 is read back from the same data folder after the restart, so the
                // balance was saved.
                game.Restart();
                GameSteps.EnterGame(game);
                Assert.Contains("CashBar/Amount: 2,200", game.Show());
            }
        }

        [Fact]
        public void LevelUpShowsTheUnlockedBuildingsLeavingPaysTheRewardAndTheVideoButtonPaysThreeTimes()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                CIGGameState state = GameSteps.GameState;
                // GetXpForLevelsUp(1) is the XP still missing for one more level, so earning it
                // raises level 1 to 2.
                state.EarnCurrencies(new Currencies("XP", state.GetXpForLevelsUp(1)), null);
                game.Run("wait 1");
                string screen = game.Show();
                Assert.Equal(2, state.Level);
                Assert.Contains("text Canvas/LevelUpPopup/Window/Congratulations: Congratulations! You have reached level 2!", screen);
                Assert.Contains("Rewards/CashReward/Amount: " + Reward(2, "Cash"), screen);
                Assert.Contains("Rewards/GoldReward/Amount: " + Reward(2, "Gold"), screen);
                // Level 2 lists these five buildings, and Apartment is not among them.
                foreach (string building in new[] { "House", "Shop", "Bakery", "Park", "Fountain" })
                {
                    Assert.Contains("LevelUpBuilding:" + building + "/Name: " + building, screen);
                }
                Assert.DoesNotContain("LevelUpBuilding:Apartment", screen);

                // The reward is paid only when the popup is left, which brings cash to 2,000 plus
                // the level 2 cash reward.
                CloseLevelUp(game);
                Assert.Equal(2000m + Reward(2, "Cash"), state.Balance.GetValue("Cash"));
                Assert.Equal(20m + Reward(2, "Gold"), state.Balance.GetValue("Gold"));
                Assert.DoesNotContain("popup LevelUpPopupState", game.Show());

                state.EarnCurrencies(new Currencies("XP", state.GetXpForLevelsUp(1)), null);
                game.Run("wait 1");
                // This is the second level-up, to level 3. Clicking the button with this label and
                // waiting half a second pays nothing yet and leaves the popup shown. Leaving the
                // popup then pays three times the level 3 reward.
                ClickLabelled(game, "三十倍奖励");
                game.Run("wait 0.5");
                Assert.Contains("popup LevelUpPopupState", game.Show());
                Assert.Equal(2000m + Reward(2, "Cash"), state.Balance.GetValue("Cash"));
                CloseLevelUp(game);
                Assert.DoesNotContain("popup LevelUpPopupState", game.Show());
                Assert.Equal(2000m + Reward(2, "Cash") + 3 * Reward(3, "Cash"), state.Balance.GetValue("Cash"));
                Assert.Equal(20m + Reward(2, "Gold") + 3 * Reward(3, "Gold"), state.Balance.GetValue("Gold"));
            }
        }

        [Fact]
        public void GenericPopupShowsItsTextsRunsItsButtonsAndQueuesAnotherRequest()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                string ran = "";
                // With three requests, the first is shown and the other two wait in the queue.
                PopupManager.Instance.RequestPopup(Generic("First", "One", () => ran += "green1", () => ran += "red1", () => ran += "close1", true));
                PopupManager.Instance.RequestPopup(Generic("Second", "Two", () => ran += "green2", () => ran += "red2", () => ran += "close2", true));
                PopupManager.Instance.RequestPopup(Generic("Third", "Three", () => ran += "green3", () => ran += "red3", () => ran += "close3", true));
                game.Session.Settle();

                string screen = game.Show();
                Assert.Contains("text Canvas/GenericPopup/Window/Title: First", screen);
                Assert.Contains("text Canvas/GenericPopup/Window/Body: One", screen);
                Assert.Contains("button Canvas/GenericPopup/Window/GreenButton", screen);
                Assert.Contains("button Canvas/GenericPopup/Window/RedButton", screen);
                Assert.Contains("queued 2", screen);

                // Each button runs only its own action and closes its popup, which brings up the
                // next request. The log therefore reads green1, red2, close3.
                game.Run("click GreenButton");
                Assert.Contains("Title: Second", game.Show());
                game.Run("click RedButton");
                Assert.Contains("Title: Third", game.Show());
                game.Run("click Canvas/GenericPopup/Window/CloseButton");

                Assert.Equal("green1red2close3", ran);
                Assert.DoesNotContain("popup GenericPopupState", game.Show());
            }
        }

        [Fact]
        public void PopupThatIsNotDismissableIgnoresTheOverlayAndHidesItsCloseButton()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                bool closed = false;
                // A popup that is not dismissable shows no close button. A click on its overlay
                // leaves it shown and does not run its close action.
                PopupManager.Instance.RequestPopup(Generic("Stay", "Body", null, null, () => closed = true, false));
                game.Session.Settle();
                Assert.DoesNotContain("GenericPopup/Window/CloseButton", game.Show());

                game.Run("click Canvas/GenericPopup/BlackOverlay");
                Assert.Contains("popup GenericPopupState", game.Show());

                // Requested while the first popup is showing, this one waits. GreenButton closes
                // the first, then the overlay closes this dismissable one and runs its close
                // action.
                PopupManager.Instance.RequestPopup(Generic("Go", "Body", null, null, () => closed = true, true));
                game.Run("click GreenButton");
                game.Run("click Canvas/GenericPopup/BlackOverlay");
                Assert.True(closed);
                Assert.DoesNotContain("popup GenericPopupState", game.Show());
            }
        }

        [Fact]
        public void AutoSaverSavesEverySixtySecondsAndOnPause()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                string player = Path.Combine(game.DataDir, "Storage_Player.json");
                // The marker sits in player storage and reaches the file only when storage is
                // saved.
                Storage.Get(StorageLifecycle.Player).Root["autosaved"] = true;
                game.Run("wait 0.1");
                Assert.DoesNotContain("autosaved", File.ReadAllText(player));

                // Skip moves game time 61 seconds on, past the 60-second interval, and the next
                // frame writes the file.
                EngineLoop.Skip(61f);
                game.Run("wait 0.1");
                Assert.Contains("autosaved", File.ReadAllText(player));

                Storage.Get(StorageLifecycle.Player).Root["pausesaved"] = true;
                // Pause saves at once, without waiting for the interval.
                game.Run("pause");
                Assert.Contains("pausesaved", File.ReadAllText(player));
                game.Run("resume");
                Assert.Contains("scene Game", game.Show());
            }
        }

        [Fact]
        public void AtDoubleSpeedAGameTimeAheadIsReachedInHalfTheRealTime()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // At scale 2, a game time 100 seconds ahead maps to 50 real seconds from now. The
                // one second either way allows for the time the test itself takes.
                Timing.scale = 2.0;
                DateTime expected = DateTime.UtcNow.AddSeconds(50);
                Assert.InRange(Timing.ToUtc(Timing.time + 100), expected.AddSeconds(-1), expected.AddSeconds(1));
            }
        }

        [Fact]
        public void ResumeAfterAPauseLongerThanTheIdleLimitReturnsToTheLoadingScene()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // A popup left open does not stop the return to Loading.
                PopupManager.Instance.RequestPopup(Generic("Open", "Body", null, null, null, true));
                game.Run("pause");
                // Moving the recorded pause 14401 seconds into the past puts it beyond the idle
                // limit. The test using 14390 seconds stays in the game, so the limit lies between
                // those two values.
                SetPauseTime(DateTime.UtcNow.AddSeconds(-14401));
                game.Run("resume");

                Assert.Contains("scene Loading", game.Show());
                game.Run("click PlayButton");
                Assert.Contains("scene Game", game.Show());
            }
        }

        [Fact]
        public void SpeedupAllSpendsTheTotalCostFinishesTheConstructionAndHidesTheButton()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // The shop, house item, green and finish clicks start the construction of a House.
                game.Run("click ShopButton");
                game.Run("click BuildingShopItem:House");
                game.Run("click GreenButton");
                game.Run("click FinishButton");
                game.Run("wait 1.1");
                // The total speedup cost is positive in gold and is shown both on the HUD button
                // and on the popup's confirm button.
                Currencies cost = CityIsland.GetTotalSpeedupCost();
                Assert.True(cost.GetValue("Gold") > 0m);
                Assert.Contains("text Canvas/HUD/SpeedupButton/Cost: " + cost.GetValue("Gold"), game.Show());

                game.Run("click SpeedupButton");
                string popup = game.Show();
                Assert.Contains("popup SpeedupPopupState", popup);
                Assert.Contains("text Canvas/SpeedupPopup/Window/ConfirmButton/Cost: " + cost.GetValue("Gold"), popup);
                game.Run("click ConfirmButton");

                string screen = game.Show();
                // Confirming takes that cost from the starting 20 gold, ends the construction,
                // hides the HUD button and closes the popup.
                Assert.Equal(20m - cost.GetValue("Gold"), GameSteps.GameState.Balance.GetValue("Gold"));
                Assert.DoesNotContain("constructing", screen);
                Assert.DoesNotContain("SpeedupButton", screen);
                Assert.DoesNotContain("popup SpeedupPopupState", screen);
            }
        }

        [Fact]
        public void HudLinkButtonsPrintTheirAddresses()
        {
            using (GameHost game = new GameHost())
            using (ConsoleCapture console = new ConsoleCapture())
            {
                GameSteps.EnterGame(game);
                game.Run("click FacebookButton");
                game.Run("click GameFacebookButton");
                game.Run("click TelegramButton");

                // Each link prints an [OpenURL] line carrying its address from CIGGameConstants.
                Assert.Contains("[OpenURL] " + CIGGameConstants.SSFacebookUrl, console.Text);
                Assert.Contains("[OpenURL] " + CIGGameConstants.FacebookUrl, console.Text);
                Assert.Contains("[OpenURL] " + CIGGameConstants.TelegramUrl, console.Text);
            }
        }

        // Rules

        [Fact]
        public void SpendingWithTooLittleTakesNothingListsWhatIsMissingAndClosingAnswersNotBought()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                CIGGameState state = GameSteps.GameState;
                bool? bought = null;
                // The 1,500 cash is covered by the 2,000 held, but 50 gold is 30 more than the 20
                // held. The whole spend is refused and nothing is taken, not even the cash.
                Assert.False(state.SpendCurrencies(GameSteps.Cash(1500m) + GameSteps.Gold(50m), (ok, spent) => bought = ok));
                game.Session.Settle();
                string screen = game.Show();
                Assert.Contains("Options/BuyMoreCurrencyButton(Clone)/Text: 30 gold", screen);
                // Only gold is short, so the popup's part of the screen names no cash amount.
                Assert.DoesNotContain(" cash", screen.Substring(screen.IndexOf("MoreCashGoldPopup", StringComparison.Ordinal)));
                Assert.Equal(2000m, state.Balance.GetValue("Cash"));
                // The callback stays unanswered while the popup is open, and closing the popup
                // answers false.
                Assert.Null(bought);

                game.Run("click Canvas/MoreCashGoldPopup/Window/CloseButton");
                Assert.False(bought);

                // A spend of exactly the whole balance succeeds and leaves zero.
                Assert.True(state.SpendCurrencies(GameSteps.Cash(2000m), null));
                Assert.Equal(0m, state.Balance.GetValue("Cash"));
            }
        }

        [Fact]
        public void LevelThresholdsRaiseOneLevelAtEachAndQueueOnePopupPerLevel()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                CIGGameState state = GameSteps.GameState;
                // Earning one XP short of the threshold keeps level 1, and 1 XP is then all that
                // is missing.
                state.EarnCurrencies(new Currencies("XP", state.GetXpForLevelsUp(1) - 1), null);
                Assert.Equal(1, state.Level);
                Assert.Equal(1m, state.GetXpForLevelsUp(1));

                // Three levels in one earn take the level straight to 4. Popups still come one at
                // a time: level 2 is shown while levels 3 and 4 are queued.
                state.EarnCurrencies(new Currencies("XP", state.GetXpForLevelsUp(3)), null);
                Assert.Equal(4, state.Level);
                game.Run("wait 1");
                string screen = game.Show();
                Assert.Contains("You have reached level 2!", screen);
                Assert.Contains("queued 2", screen);

                CloseLevelUp(game);
                CloseLevelUp(game);
                Assert.Contains("You have reached level 4!", game.Show());
                CloseLevelUp(game);
                // Each popup pays its own level's reward once, so all three rewards are added to
                // the starting cash.
                Assert.Equal(2000m + Reward(2, "Cash") + Reward(3, "Cash") + Reward(4, "Cash"), state.Balance.GetValue("Cash"));
            }
        }

        [Fact]
        public void LevelUpPopupLeftUnclosedIsShownAgainAfterARestart()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                GameSteps.GameState.EarnCurrencies(new Currencies("XP", GameSteps.GameState.GetXpForLevelsUp(1)), null);
                // Restarting without leaving the popup keeps it pending. After re-entering the
                // game it is shown again and pays once.
                game.Restart();
                GameSteps.EnterGame(game);
                game.Run("wait 1");

                Assert.Contains("You have reached level 2!", game.Show());
                CloseLevelUp(game);
                Assert.Equal(2000m + Reward(2, "Cash"), GameSteps.GameState.Balance.GetValue("Cash"));
            }
        }

        [Fact]
        public void PopupOpenedOverTheLevelUpPopupDoesNotPayItsRewardAndTheOfferedVideoPaysThreeTimes()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                CIGGameState state = GameSteps.GameState;
                // Five levels take level 1 to 6. The popups for levels 2 to 5 are left in turn,
                // and cash is read after their rewards are paid.
                state.EarnCurrencies(new Currencies("XP", state.GetXpForLevelsUp(5)), null);
                game.Run("wait 1");
                for (int level = 2; level <= 5; level++)
                {
                    CloseLevelUp(game);
                }
                decimal cash = state.Balance.GetValue("Cash");
                Assert.Contains("You have reached level 6!", game.Show());

                // The close button, unlike continue, opens a generic popup on top of the level-up
                // popup and pays nothing.
                game.Run("click Canvas/LevelUpPopup/Window/CloseButton");
                string screen = game.Show();
                Assert.Contains("popup LevelUpPopupState\npopup GenericPopupState", screen.Replace("\r", ""));
                Assert.Equal(cash, state.Balance.GetValue("Cash"));

                // GreenButton closes the generic popup and returns to the level-up popup, still
                // without payment. Continue then pays three times the level 6 reward.
                game.Run("click GreenButton");
                Assert.Contains("popup LevelUpPopupState", game.Show());
                Assert.Equal(cash, state.Balance.GetValue("Cash"));

                CloseLevelUp(game);
                Assert.Equal(cash + 3 * Reward(6, "Cash"), state.Balance.GetValue("Cash"));
            }
        }

        [Fact]
        public void EnqueuedRequestWaitsWhileAnyPopupShowsAndAnotherOpensOnTop()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // The settings popup is open, so the level-up popup goes to the queue, while the
                // direct request opens on top of settings.
                game.Run("click SettingsButton");
                GameSteps.GameState.EarnCurrencies(new Currencies("XP", GameSteps.GameState.GetXpForLevelsUp(1)), null);
                PopupManager.Instance.RequestPopup(Generic("Top", "Body", null, null, null, true));
                game.Session.Settle();
                string screen = game.Show().Replace("\r", "");
                Assert.Contains("popup SettingsPopupState\npopup GenericPopupState\nqueued 1", screen);

                // The queued level-up popup comes up only once both of the shown popups are
                // closed.
                game.Run("click GreenButton");
                game.Run("click Canvas/SettingsPopup/Window/CloseButton");
                game.Run("wait 1");
                Assert.Contains("popup LevelUpPopupState", game.Show());
            }
        }

        [Fact]
        public void ResumeWithinTheIdleLimitStaysInTheGame()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("pause");
                SetPauseTime(DateTime.UtcNow.AddSeconds(-14390));
                game.Run("resume");

                Assert.Contains("scene Game", game.Show());
            }
        }

        private static decimal Reward(int level, string currency)
        {
            // Level n's entry is Levels[n-1], so Reward(2, ...) reads Levels[1].
            return GameSteps.GameState.Levels[level - 1].Reward.GetValue(currency);
        }

        private static GenericPopupRequest Generic(string title, string body, Action green, Action red, Action close, bool dismissable)
        {
            // Titles, bodies and button labels are passed as literals, so the screen shows them
            // exactly as given.
            return new GenericPopupRequest(Localization.Literal(title), Localization.Literal(body), Localization.Literal("Yes"), Localization.Literal("No"),
                                           null, green, red, close, dismissable);
        }

        /// <summary>
        /// Clicks the active button whose label reads the text, as a player reads the buttons that
        /// LevelUpPopupState clones and relabels.
        /// </summary>
        private static void ClickLabelled(GameHost game, string label)
        {
            // Takes the first active button whose child Text matches exactly and invokes its click
            // handlers directly. It then settles the session, and fails the test when no button
            // matches.
            foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                Text text = button.GetComponentInChildren<Text>();
                if (button.gameObject.activeInHierarchy && text != null && text.text == label)
                {
                    button.onClick.Invoke();
                    game.Session.Settle();
                    return;
                }
            }
            Assert.Fail("no button labelled " + label);
        }

        /// <summary>
        /// Leaves the shown level-up popup with its continue button, once its cards have slid in,
        /// and lets the next queued one come up.
        /// </summary>
        private static void CloseLevelUp(GameHost game)
        {
            // The wait lets the next queued popup come up before the caller reads the screen.
            game.Run("click Canvas/LevelUpPopup/Window/ContinueButton");
            game.Run("wait 1");
        }

        private static void SetPauseTime(DateTime pauseTime)
        {
            // The pause time is private to CIGSessionRestarter, so it is set by reflection on the
            // singleton instance that resume compares against.
            FieldInfo field = typeof(CIGSessionRestarter).GetField("_pauseTime", BindingFlags.Instance | BindingFlags.NonPublic);
            field.SetValue(SingletonMonobehaviour<CIGSessionRestarter>.Instance, pauseTime);
        }
    }
}
