/*
 * End-to-end tests that drive a GameHost through text commands ("click", "tap", "wait") and check
 * the results in four places: the screen dump from Show(), the captured console, currency balances
 * and stored preferences. They cover rewarded and full-screen ads as reported on the console by
 * the channel SDK, the music and sound switches, the language choice, the level-up reward video,
 * and the promo popup and its scheduler. The interstitial manager is also tested on its own with a
 * fake provider. Much of the state lives outside the host: GameSteps.GameState, the singletons,
 * PlayerPrefs, time skipped with EngineLoop.Skip and the ServiceLocator. The interstitial test
 * therefore puts back the IGameInterface it replaced. The private helpers at the end wait for the
 * ad nodes and for the world map to fade, and climb levels by closing the popups that climbing
 * raises.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using CIG.Translation;
using IXBERO.Core;
using IXBERO.Promo;
using LanvoRix;
using LanvoRix.Ads;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AdsAudioSettingsTests
    {
        [Fact]
        public void RewardedVideosShowTheirChannelAdAndPayOnceItIsWatched()
        {
            using (GameHost game = new GameHost())
            using (ConsoleCapture console = new ConsoleCapture())
            {
                EnterGameWithAdsLoaded(game);
                // Both balances are read before any click, so every later assert checks a
                // difference rather than an absolute amount.
                decimal gold = Balance("Gold");
                decimal cash = Balance("Cash");
                Assert.Contains("button Canvas/HUD/WatchVideoButton", game.Show());

                game.Run("click WatchVideoButton");
                Assert.Contains("popup ReceiveRewardPopupState", game.Show());
                // One watched video pays 50 gold at once, and the reward popup is what shows it.
                Assert.Equal(gold + 50m, Balance("Gold"));
                game.Run("click ReceiveRewardPopup/Window/CloseButton");

                // The next four clicks spend nothing, yet the asserts after closing the shop
                // expect 50 more gold (100 in total with the HUD video) and 2000 more cash.
                game.Run("click GoldButton");
                game.Run("click IAPShopItem(Clone)/Button");
                game.Run("click CashTabButton");
                game.Run("click IAPShopItem(Clone)/Button");
                game.Run("click ShopPopup/Window/CloseButton");
                Assert.Equal(gold + 100m, Balance("Gold"));
                Assert.Equal(cash + 2000m, Balance("Cash"));

                // The tapped cell (15,5) lies in the block of cells (10,0)-(19,9), because 15
                // falls in 10..19 and 5 in 0..9. That block is expansion (1,0), and the video
                // button unlocks it. Cash still equals its earlier value plus 2000, so the
                // expansion cost no cash.
                game.Run("tap 15 5");
                game.Run("click BuyExpansionPopup/Window/VideoButton");
                Assert.Contains("expansion (1,0) cells (10,0)-(19,9) unlocked", game.Show());
                Assert.Equal(cash + 2000m, Balance("Cash"));

                // Four videos were watched (the HUD one, two in the shop and the expansion), and
                // the three counts add up to exactly four. A video that logged its reward twice,
                // or not at all, breaks one of them.
                Assert.Equal(2, Count(console.Text, "[YCoolSDK] 给奖励:2"));
                Assert.Equal(1, Count(console.Text, "[YCoolSDK] 给奖励:3"));
                Assert.Equal(1, Count(console.Text, "[YCoolSDK] 给奖励:5"));
            }
        }

        [Fact]
        public void FullScreenAdsAndPopupBannersReachTheChannelStandIn()
        {
            using (GameHost game = new GameHost())
            using (ConsoleCapture console = new ConsoleCapture())
            {
                EnterGameWithAdsLoaded(game);
                // Each assert that follows ties one moment of play to its own logged ad id: level
                // 5, the building popup, the world map, time on the island, and an expansion
                // bought with gold.
                ReachLevel(game, 5);
                Assert.Contains("[YCoolSDK] HideChannelAds 1", console.Text);

                game.Run("click ShopButton");
                game.Run("click BuildingShopItem:House");
                Assert.Contains("popup BuildingPopupState", game.Show());
                Assert.Contains("[YCoolSDK] 显示节点广告:1", console.Text);
                game.Run("click BuildingPopup/Window/CloseButton");
                game.Run("click ShopPopup/Window/CloseButton");

                game.Run("click WorldMapButton");
                // The world map's line is checked only after 1.5 s of running, not at the moment
                // of the click.
                game.Run("wait 1.5");
                Assert.Contains("[YCoolSDK] 显示节点广告:9", console.Text);
                game.Run("click GoneGreenlandsButton");
                WaitForTheIsland(game);

                // Skipping 121 s, just past two minutes, and then running 0.2 s is what makes id
                // 10 appear.
                EngineLoop.Skip(121f);
                game.Run("wait 0.2");
                Assert.Contains("[YCoolSDK] 显示节点广告:10", console.Text);

                game.Run("tap 15 5");
                game.Run("click BuyExpansionPopup/Window/BuyWithGoldButton");
                Assert.Contains("expansion (1,0) cells (10,0)-(19,9) unlocked", game.Show());
                Assert.Contains("[YCoolSDK] 显示节点广告:8", console.Text);
            }
        }

        [Fact]
        public void SettingsSwitchMusicAndSoundAndBothSurviveARestart()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click SettingsButton");
                Assert.Contains("text Canvas/SettingsPopup/Window/MusicButton/MusicOn: Music: On", game.Show());

                game.Run("click MusicButton");
                game.Run("click SoundButton");
                string screen = game.Show();
                Assert.Contains("MusicButton/MusicOff: Music: Off", screen);
                Assert.Contains("SoundButton/SoundOff: Sound: Off", screen);
                // With music and sound both off, the audio line disappears from the dump entirely.
                Assert.DoesNotContain("audio Managers/Audio", screen);
                Assert.Contains("button Canvas/SettingsPopup/Window/LanguageButton", screen);

                // The restart must keep both switches: the Off labels and the missing audio line
                // have to come back after entering again.
                game.Restart();
                GameSteps.EnterGame(game);
                game.Run("click SettingsButton");
                screen = game.Show();
                Assert.Contains("MusicButton/MusicOff: Music: Off", screen);
                Assert.Contains("SoundButton/SoundOff: Sound: Off", screen);
                Assert.DoesNotContain("audio Managers/Audio", screen);
                // The stored flag is read directly, so the test checks more than the labels.
                Assert.False(CIGSettings.Instance.SoundEffectsEnabled);
            }
        }

        [Fact]
        public void ChoosingALanguageSwitchesTheShownTextsAndIsKept()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click SettingsButton");
                game.Run("click LanguageButton");
                string list = game.Show();
                Assert.Contains("LanguageItem(en)/Name: English", list);
                Assert.Contains("LanguageItem(de)/Name: Deutsch", list);

                game.Run("click LanguageItem(de)");
                string screen = game.Show();
                Assert.DoesNotContain("popup LanguagePopupState", screen);
                Assert.Contains("text Canvas/SettingsPopup/Window/Title: Einstellungen", screen);
                // German formatting shows as 2.000 (a dot as the thousands separator) for the cash
                // and as "100 %" with a space for happiness.
                Assert.Contains("text Canvas/HUD/TopBar/CashBar/Amount: 2.000", screen);
                Assert.Contains("text Canvas/HUD/Stats/Happiness/Value: 100 %", screen);
                // A key translated outside the screen also gives German, so the culture is
                // switched for all lookups and not just for the shown texts.
                Assert.Equal("Kauf erfolgreich", Localization.Key("build_purchase_succeeded_title").Translate());

                game.Restart();
                GameSteps.EnterGame(game);
                // After the restart the culture identifier is still "de" and the cash keeps its
                // German format.
                Assert.Equal("de", Localization.CurrentCulture.Identifier);
                Assert.Contains("text Canvas/HUD/TopBar/CashBar/Amount: 2.000", game.Show());
            }
        }

        [Fact]
        public void SoundPlaysTheNamedClipsMusicLowersForTheLevelUpAndSoundOffSilencesThem()
        {
            using (GameHost game = new GameHost())
            using (ConsoleCapture console = new ConsoleCapture())
            {
                GameSteps.EnterGame(game);
                WaitForTheIsland(game);
                // Volume 1 is the full music level that the level-up later lowers and restores.
                Assert.Contains("audio Managers/Audio: Music playing, volume 1", game.Show());
                Assert.Contains("[Audio] Audio plays ToIsland", console.Text);

                // This tap plays the horn clip named on the console and opens an unlock popup,
                // which the next step closes.
                game.Run("tap 27 14");
                Assert.Contains("[Audio] HarbourToBountyBreeze plays HarbourToBountyBreezeHorn", console.Text);
                game.Run("click UnlockBuildingPopup/Window/CloseButton");

                // GetXpForLevelsUp(1) earns exactly one level's XP. During the level-up clip the
                // music is at 0.2, and one second later it is back at 1.
                GameSteps.GameState.EarnCurrencies(new Currencies("XP", GameSteps.GameState.GetXpForLevelsUp(1)), null);
                game.Run("wait 0.1");
                Assert.Contains("[Audio] Audio plays LevelUp", console.Text);
                Assert.Contains("audio Managers/Audio: Music playing, volume 0.2", game.Show());
                game.Run("wait 1");
                Assert.Contains("audio Managers/Audio: Music playing, volume 1", game.Show());
                game.Run("click LevelUpPopup/Window/CloseButton");

                game.Run("click SettingsButton");
                game.Run("click SoundButton");
                game.Run("click MusicButton");
                game.Run("click SettingsPopup/Window/CloseButton");
                // Only console text written after this point is checked, so the [Audio] lines from
                // earlier do not count.
                int before = console.Text.Length;
                game.Run("tap 27 14");
                // The clip is played through the manager directly, so the test proves that the
                // manager itself stays silent and not just that the tap played nothing.
                SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(CIGEnums.Clip.ButtonClick);
                Assert.DoesNotContain("[Audio]", console.Text.Substring(before));
                Assert.DoesNotContain("audio Managers/Audio", game.Show());
            }
        }

        [Fact]
        public void PromoPopupShowsOnItsScheduleAndItsButtonOpensTheGameInTheStore()
        {
            using (CloudServerFixture server = new CloudServerFixture())
            using (GameHost game = new GameHost())
            using (ConsoleCapture console = new ConsoleCapture())
            {
                // Before the game is entered, no MoreGames element is on screen.
                Assert.DoesNotContain("MoreGames", game.Show());
                GameSteps.EnterGame(game);
                // Level 10, then 10 s skipped and 5.5 s of running, are what bring the promo popup
                // onto the screen.
                ReachLevel(game, 10);
                EngineLoop.Skip(10f);
                game.Run("wait 5.5");

                Assert.Contains("popup PromoPopupState", game.Show());
                game.Run("click OpenInStoreButton");
                Assert.Contains("[OpenURL] market://details?id=com.example.", console.Text);
                Assert.DoesNotContain("popup PromoPopupState", game.Show());

                // Even a direct request for the other-games popup must leave no OtherGamesPopup
                // element after 0.2 s.
                SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new OtherGamesPopupRequest());
                game.Run("wait 0.2");
                Assert.DoesNotContain("OtherGamesPopup/", game.Show());
            }
        }

        [Fact]
        public void ALevelUpVideoTriplesThatRewardOnceAndTheNextLevelUpPaysTheNormalReward()
        {
            using (GameHost game = new GameHost())
            {
                EnterGameWithAdsLoaded(game);
                decimal cash = Balance("Cash");
                // Two levels are earned at once, so two level-up popups follow one after the
                // other, level 2's first.
                GameSteps.GameState.EarnCurrencies(new Currencies("XP", GameSteps.GameState.GetXpForLevelsUp(2)), null);
                game.Run("wait 0.2");

                // The video button on the first popup triples that popup's reward: 3 × 100 = 300
                // cash, paid once.
                game.Run("click LevelUpPopup/Window/ContinueButton(Clone)");
                game.Run("wait 0.5");
                game.Run("click LevelUpPopup/Window/CloseButton");
                game.Run("wait 0.5");
                // levels.txt: level 2 pays 100 cash, level 3 200.
                Assert.Equal(cash + 3 * 100m, Balance("Cash"));

                // Closing the second popup pays level 3's 200 just once, for a total of 500 over
                // the starting cash.
                game.Run("click LevelUpPopup/Window/CloseButton");
                game.Run("wait 0.5");
                Assert.Equal(cash + 3 * 100m + 200m, Balance("Cash"));
            }
        }

        [Fact]
        public void AnInterstitialShowsOnEveryThirdPopupCloseAtMostOnceInTwoMinutes()
        {
            FakeInterstitialProvider provider = new FakeInterstitialProvider();
            // The current game interface is saved so the finally block can restore it, because
            // other tests share the ServiceLocator.
            IGameInterface previous = ServiceLocator.Find<IGameInterface>();
            ServiceLocator.RegistorServiceObject<IGameInterface>(FakeGameInterface.Create(provider));
            try
            {
                // The manager is built on its own, outside any GameHost, and reads its provider
                // through the fake interface.
                CIGInterstitialManager manager = new CIGInterstitialManager();
                // Skipping 120 s first puts the opening closes past any two-minute wait.
                EngineLoop.Skip(120f);
                manager.OnPopupClosed(null);
                manager.OnPopupClosed(null);
                Assert.Equal(0, provider.Shown);
                // Only the third close shows an ad; the first two are only counted.
                manager.OnPopupClosed(null);
                Assert.Equal(1, provider.Shown);

                // While it shows, and for two minutes after it, closes are only counted.
                manager.OnPopupClosed(null);
                // OnInterstitialDidDisappear ends the showing, but without a new 120 s skip the
                // two closes after it still show nothing.
                manager.OnInterstitialDidDisappear(provider);
                manager.OnPopupClosed(null);
                manager.OnPopupClosed(null);
                Assert.Equal(1, provider.Shown);
                // After the skip a single close shows the second ad, because the closes made while
                // waiting were already counted.
                EngineLoop.Skip(120f);
                manager.OnPopupClosed(null);
                Assert.Equal(2, provider.Shown);

                // With the provider not ready, even three closes after two minutes show nothing,
                // so a show needs IsInterstitialReady to be true.
                provider.Ready = false;
                EngineLoop.Skip(120f);
                manager.OnPopupClosed(null);
                manager.OnPopupClosed(null);
                manager.OnPopupClosed(null);
                Assert.Equal(2, provider.Shown);
            }
            finally
            {
                ServiceLocator.RegistorServiceObject<IGameInterface>(previous);
            }
        }

        [Fact]
        public void PromoSchedulerRaisesAtOnceThenEveryFiveSecondsUntilShownAndThenWaitsTwoDays()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                QuanoTroGamesPopupScheduler scheduler = SingletonMonobehaviour<QuanoTroGamesPopupScheduler>.Instance;
                int raised = 0;
                // The test counts raises of the event instead of looking for popups on screen.
                scheduler.ShowPromoPopup += () => raised++;

                // A 5 s skip plus 0.1 s of running raises the event once. Another 5 s raises it
                // again, because nothing has marked the promo as shown yet.
                EngineLoop.Skip(5f);
                game.Run("wait 0.1");
                Assert.Equal(1, raised);
                EngineLoop.Skip(5f);
                game.Run("wait 0.1");
                Assert.Equal(2, raised);

                // After DidShowPromo, 5 s and then 60 s more bring no further raise.
                scheduler.DidShowPromo();
                EngineLoop.Skip(5f);
                game.Run("wait 0.1");
                EngineLoop.Skip(60f);
                game.Run("wait 0.1");
                Assert.Equal(2, raised);
                // DidShowPromo stored the time as UTC ticks in PlayerPrefs, and it must be under a
                // minute old.
                long shown = long.Parse(PlayerPrefs.GetString("QuanoTroGames.LastPromoPopup2"));
                Assert.True(DateTime.UtcNow - new DateTime(shown, DateTimeKind.Utc) < TimeSpan.FromMinutes(1));

                // Moving the stored time two days back and restarting makes the scheduler raise
                // again after one 5 s skip.
                PlayerPrefs.SetString("QuanoTroGames.LastPromoPopup2", DateTime.UtcNow.AddDays(-2).Ticks.ToString());
                game.Restart();
                GameSteps.EnterGame(game);
                raised = 0;
                // After the restart the scheduler is looked up again and a handler is added to
                // that instance.
                SingletonMonobehaviour<QuanoTroGamesPopupScheduler>.Instance.ShowPromoPopup += () => raised++;
                EngineLoop.Skip(5f);
                game.Run("wait 0.1");
                Assert.Equal(1, raised);
            }
        }

        /// <summary>Enters the game once the channel SDK has made its ad nodes (one every 0.2 s from its start).</summary>
        private static void EnterGameWithAdsLoaded(GameHost game)
        {
            // At one node every 0.2 s, 2.5 s leaves room for twelve nodes before the game is
            // entered.
            game.Run("wait 2.5");
            GameSteps.EnterGame(game);
            WaitForTheIsland(game);
        }

        /// <summary>Runs on until the world map has faded out, so that taps reach the island.</summary>
        private static void WaitForTheIsland(GameHost game)
        {
            // The loop makes at most 50 steps of 0.1 s, that is 5 s, and then returns quietly even
            // if the map is still visible.
            for (int i = 0; i < 50 && SingletonMonobehaviour<WorldMapController>.Instance.IsWorldMapVisible; i++)
            {
                game.Run("wait 0.1");
            }
        }

        /// <summary>
        /// Earns the XP up to the level and closes the level-up popups it brings (above level 5 a
        /// close first asks whether to watch the video instead: no).
        /// </summary>
        private static void ReachLevel(GameHost game, int level)
        {
            // Only the gap to the target is earned. For example, from level 2 to level 5 it asks
            // for three levels' worth of XP.
            GameSteps.GameState.EarnCurrencies(new Currencies("XP", GameSteps.GameState.GetXpForLevelsUp(level - GameSteps.GameState.Level)), null);
            game.Run("wait 0.2");
            // The screen is re-read after every click. The generic question is answered with the
            // red button, and otherwise the level-up popup is closed, until neither popup is left.
            for (string screen = game.Show(); screen.Contains("popup LevelUpPopupState") || screen.Contains("popup GenericPopupState"); screen = game.Show())
            {
                game.Run(screen.Contains("popup GenericPopupState") ? "click GenericPopup/Window/RedButton" : "click LevelUpPopup/Window/CloseButton");
            }
            // A wrong XP amount or a popup left open fails here, with the level actually reached.
            Assert.Equal(level, GameSteps.GameState.Level);
        }

        private static decimal Balance(string currency)
        {
            // The balance is read from the game state rather than the screen, so the text
            // formatting cannot affect it.
            return GameSteps.GameState.Balance.GetValue(currency);
        }

        private static int Count(string text, string part)
        {
            // Regex.Escape makes the brackets and the colon literal. The matches found never
            // overlap.
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        /// <summary>The game interface the ad managers read their providers from, with one provider.</summary>
        public class FakeGameInterface : DispatchProxy
        {
            /// <summary>
            /// This is the only object that GetProviders ever hands out.
            /// </summary>
            private object _provider;

            public static IGameInterface Create(object provider)
            {
                // DispatchProxy.Create builds a proxy that implements IGameInterface; casting it
                // back through object gives access to this class's field.
                IGameInterface proxy = Create<IGameInterface, FakeGameInterface>();
                ((FakeGameInterface)(object)proxy)._provider = provider;
                return proxy;
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // The call is matched by name only, so every method named GetProviders is answered
                // the same way.
                if (method.Name == "GetProviders")
                {
                    // GetProviders is generic, so OfType is made for its type argument and applied
                    // to a one-item array. For example, asking for IInterstitialProvider yields
                    // the fake, while a type the provider does not implement yields an empty
                    // sequence.
                    MethodInfo ofType = typeof(Enumerable).GetMethod("OfType").MakeGenericMethod(method.GetGenericArguments()[0]);
                    return ofType.Invoke(null, new object[] { new[] { _provider } });
                }
                // Every other call returns a default: a new zeroed value (false, 0) for value
                // types, and null for reference types and void.
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        /// <summary>
        /// The fake counts its shows and lets the test switch readiness; every other member is
        /// fixed.
        /// </summary>
        private class FakeInterstitialProvider : IInterstitialProvider
        {
            public bool Ready = true;
            public int Shown;

            public bool AvailableForInterstitialType(InterstitialType type) { return true; }
            public bool IsInterstitialReady(InterstitialType type) { return Ready; }
            public void PreloadInterstitial(InterstitialType type) { }
            public void ShowInterstitial(InterstitialType type) { Shown++; }
            public bool PullRequestAfterInterstitial(InterstitialType type) { return false; }
            public bool RequireOverlayForInterstitial(InterstitialType type) { return false; }
            public void SetInterstitialManager(IInterstitialManager manager) { }
        }
    }
}
