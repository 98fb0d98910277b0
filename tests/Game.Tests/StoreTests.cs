/*
 * Drives the shop, the currency purchases, the starter deals and the web-service pull through a
 * hosted game session and asserts on the rendered screen text, the currency balances and the
 * console. Most tests enter the game, click through the UI with game.Run, and read the screen with
 * game.Show, which lists each object's path and its text. Paid purchases are forced to succeed by
 * switching a static PayForTests flag on and back off in a finally block, so the flag never leaks
 * into later tests. Tests that need the web service start a CloudServerFixture with an edited
 * config and then wait for the first pull to fill in the user key. A new game starts with 20 gold
 * and 2,000 cash, which the balance checks build on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using IXBERO.Core;
using IXBERO.Storage;
using UnityEngine;
using Xunit;
using YCoolSDK.Channel;

namespace Game.Tests
{
    public class StoreTests
    {
        /// <summary>
        /// Path prefix of every cloned gold or cash pack in the shop; tests append a child name
        /// such as /Description or /Button/Price.
        /// </summary>
        private const string Packs = "IAPItems/IAPShopItem(Clone)";

        [Fact]
        public void CurrencyButtonsOpenTheShopOnTheirTabsWithPacksPricesAndTheFreeItem()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);

                game.Run("click CashButton");
                string cash = game.Show();
                Assert.Contains("popup ShopPopupState", cash);
                Assert.Contains("CashTabButton/Selected", cash);
                Assert.Contains(Packs + "/Description: 12,000", cash);
                Assert.Contains(Packs + "/Button/Price:  120", cash);
                Assert.Contains(Packs + "/Description: 2,000,000", cash);
                Assert.Contains(Packs + "/Button/Price:  15000", cash);
                // 18,000 is the amount the cash sale test expects the first pack to show, so its
                // absence means no sale is applied here.
                Assert.DoesNotContain("18,000", cash);

                game.Run("click CranesTabButton");
                string cranes = game.Show();
                Assert.Contains("CraneShopItem(Clone)/Description: 1 Crane", cranes);
                Assert.Contains("CraneShopItem(Clone)/Button/Price: 40", cranes);
                Assert.Contains("CraneShopItem(Clone)/Description: 5 Cranes", cranes);

                game.Run("click GoldTabButton");
                string gold = game.Show();
                // The trailing newline makes the match exact, so a description such as 500 does
                // not satisfy it.
                Assert.Contains(Packs + "/Description: 50\n", gold);
                Assert.Contains(Packs + "/Button/Price: 激励视频", gold);
                // The free gold pack credits 50 gold straight away: the starting 20 becomes 70.
                game.Run("click " + Packs + "/Button");
                Assert.Equal(70m, Balance("Gold"));
            }
        }

        [Fact]
        public void FreeGoldPackIsTheDailyRewardWithoutAVideoTheDayAfterItsLastClaim()
        {
            using (GameHost game = new GameHost())
            using (ConsoleCapture console = new ConsoleCapture())
            {
                // Storing yesterday's date in the same yyyyMMdd invariant format the test reads
                // back makes the free pack count as the daily reward; Save and Restart make the
                // new session pick the value up.
                PlayerPrefs.SetString("GoldFreeLastLogIn", DateTime.Now.AddDays(-1).ToString("yyyyMMdd", CultureInfo.InvariantCulture));
                PlayerPrefs.Save();
                game.Restart();
                GameSteps.EnterGame(game);

                game.Run("click GoldButton");
                Assert.Contains(Packs + "/Button/Price: Daily Reward", game.Show());
                game.Run("click " + Packs + "/Button");
                // The daily-reward path credits the same 50 gold (20 to 70) without logging the
                // reward line; the stored date then moves to today.
                Assert.Equal(70m, Balance("Gold"));
                Assert.DoesNotContain("给奖励:2", console.Text);
                Assert.Equal(DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture), PlayerPrefs.GetString("GoldFreeLastLogIn", ""));

                // With today's date stored, a second click takes the other path: the reward line
                // is logged and another 50 gold gives 120.
                game.Run("click " + Packs + "/Button");
                Assert.Contains("[YCoolSDK] 给奖励:2", console.Text);
                Assert.Equal(120m, Balance("Gold"));
            }
        }

        [Fact]
        public void GoldPackThroughTheChannelSdkAnswersUnpaidAndCreditsNothing()
        {
            using (GameHost game = new GameHost())
            using (ConsoleCapture console = new ConsoleCapture())
            {
                GameSteps.EnterGame(game);
                game.Run("click GoldButton");

                BuyGoldPack(game, "quameza.pp1.gold.100");

                // Without PayForTests the channel SDK answers unpaid, so the balance stays at 20
                // and no success popup appears.
                Assert.Contains("[YCoolSDK] InitiatePurchase 70534163: unpaid (cancelled)", console.Text);
                Assert.Contains("购买商品失败", console.Text);
                Assert.Equal(20m, Balance("Gold"));
                Assert.DoesNotContain("Purchase Successful", game.Show());
            }
        }

        [Fact]
        public void PaidGoldPackIsCreditedOnceSavedAndAnnounced()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click GoldButton");
                // The flag is switched off in finally so that a failing purchase cannot leave
                // later tests paying automatically.
                ChannelClient.PayForTests = true;
                try
                {
                    BuyGoldPack(game, "quameza.pp1.gold.100");
                }
                finally
                {
                    ChannelClient.PayForTests = false;
                }

                string screen = game.Show();
                Assert.Contains("Purchase Successful", screen);
                Assert.Contains("You received 100 gold.", screen);
                // The success popup appears before the gold is credited; the balance only moves
                // from 20 to 120 after GreenButton is clicked and half a second passes.
                Assert.Equal(20m, Balance("Gold"));
                game.Run("click GreenButton");
                game.Run("wait 0.5");
                Assert.Equal(120m, Balance("Gold"));
                // The saved JSON stores Gold tagged as a string with the value 120, which shows
                // the credit was written to Storage_Game.json and not only held in memory.
                Assert.Contains("\"Gold\":{\"t\":\"string\",\"v\":\"120\"}", File.ReadAllText(Path.Combine(game.DataDir, "Storage_Game.json")));

                game.Restart();
                GameSteps.EnterGame(game);
                Assert.Equal(120m, Balance("Gold"));
            }
        }

        [Fact]
        public void CraneTabBuysACraneWithGold()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // 50 gold is added to the starting 20, giving 70; the 40-gold crane brings it to
                // 30 and raises MaxBuildCount from 2 to 3.
                GameSteps.GameState.GiveCurrencies(GameSteps.Gold(50m));

                game.Run("click CraneButton");
                game.Run("click CraneShopItem(Clone)/Button");

                Assert.Equal(3, SingletonMonobehaviour<CIGBuilderManager>.Instance.MaxBuildCount);
                Assert.Equal(30m, Balance("Gold"));
                Assert.Contains("CraneBar/CraneCount: 3/3", game.Show());
            }
        }

        [Fact]
        public void CraneWithTooLittleGoldOpensTheNotEnoughCurrencyPopup()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click CraneButton");

                // PurchaseGoldCrane is called directly and Settle is needed afterwards, because no
                // game.Run step follows to let the session process the call.
                UnityEngine.Object.FindObjectOfType<ShopPopupState>().PurchaseGoldCrane();
                game.Session.Settle();

                string screen = game.Show();
                Assert.Contains("popup MoreCashGoldPopupState", screen);
                // A new game's 20 gold is short of the 40-gold crane, so no crane is added and the
                // balance stays at 20.
                Assert.Contains("BuyMoreCurrencyButton(Clone)/Text: 20 gold", screen);
                Assert.Equal(2, SingletonMonobehaviour<CIGBuilderManager>.Instance.MaxBuildCount);
                Assert.Equal(20m, Balance("Gold"));
            }
        }

        [Fact]
        public void StarterDealsShowBothOffersAndCreditAndGreyEachBoughtOnce()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                OpenStarterDeals(game);
                string offers = game.Show();
                Assert.Contains("popup StarterDealsPopupState", offers);
                Assert.Contains("CashDeal/Amount: 50,000", offers);
                Assert.Contains("CashDeal/BonusText: 2 Cranes", offers);
                Assert.Contains("CashIAPButton/Price: 6元", offers);
                Assert.Contains("GoldDeal/Amount: 500", offers);
                Assert.Contains("GoldDeal/BonusText: 2 Levels", offers);
                Assert.Contains("GoldIAPButton/Price: 18元", offers);
                // The timer starts at just under three days; the deal-end test below shifts the
                // start back 72 hours to reach the end.
                Assert.Contains("StarterDealsPopup/Window/Timer: 2d 23h 59m", offers);

                BuyStarterDeal(game, "CashIAPButton");
                Assert.Contains("You received 50,000 cash.", game.Show());
                game.Run("click GreenButton");

                // 2,000 starting cash plus 50,000 gives 52,000, and the 2 Cranes bonus raises
                // MaxBuildCount from 2 to 4.
                Assert.Equal(52000m, Balance("Cash"));
                Assert.Equal(4, SingletonMonobehaviour<CIGBuilderManager>.Instance.MaxBuildCount);
                string after = game.Show();
                // A bought deal stays visible but greyed, and its buy button disappears, while the
                // other deal can still be bought.
                Assert.Contains("CashDeal (not interactable)", after);
                Assert.DoesNotContain("CashIAPButton", after);
                Assert.Contains("GoldIAPButton", after);

                BuyStarterDeal(game, "GoldIAPButton");
                Assert.Contains("Levels received: 2", game.Show());
                game.Run("click GreenButton");

                // 20 starting gold plus 500 gives 520, and the 2 Levels bonus moves the level from
                // 1 to 3; with both deals bought the popup closes.
                Assert.Equal(520m, Balance("Gold"));
                Assert.Equal(3, GameSteps.GameState.Level);
                Assert.DoesNotContain("popup StarterDealsPopupState", game.Show());

                game.Restart();
                GameSteps.EnterGame(game);
                Assert.Equal(52000m, Balance("Cash"));
                Assert.Equal(520m, Balance("Gold"));
                // After the restart no purchase is left unconsumed, so the credits are not applied
                // a second time on load.
                Assert.Empty(SingletonMonobehaviour<CIGStoreManager>.Instance.Store.UnconsumedPurchases);
            }
        }

        [Fact]
        public void UnpaidStarterDealShowsTheFailureAndCreditsNothing()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                OpenStarterDeals(game);

                // PayForTests is not set here, so the store reports the purchase as cancelled.
                game.Run("click GoldIAPButton");

                string screen = game.Show();
                Assert.Contains("Purchase Failed", screen);
                Assert.Contains("The purchase was cancelled.", screen);
                Assert.Equal(20m, Balance("Gold"));
                Assert.False(StarterDealsManager.Instance.HasBoughtGoldProduct);
            }
        }

        [Fact]
        public void StarterDealsPopupClosesWhenTheDealEnds()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                OpenStarterDeals(game);
                Assert.Contains("popup StarterDealsPopupState", game.Show());

                // Moving StartTicks 72 hours back matches the three-day timer shown when the popup
                // opens, so the deal has ended by the next check, which the 0.2 second wait allows
                // to run.
                Storage.Get(StorageLifecycle.Game).GetDictionary("StarterDealsManager")["StartTicks"] = DateTime.UtcNow.AddHours(-72).Ticks;
                game.Run("wait 0.2");

                Assert.DoesNotContain("popup StarterDealsPopupState", game.Show());
                Assert.False(StarterDealsManager.Instance.IsActiveAndAvailable);
            }
        }

        [Fact]
        public void WebServiceGivesTheAccountSettingsAndTheSaleShownOnHudAndShop()
        {
            using (CloudServerFixture server = new CloudServerFixture(config =>
            {
                // The config callback edits the fixture's server config before the game pulls it:
                // one multiplier is overridden and a one-hour cash and gold sale is added.
                config["multipliers"]["communityBuildingCostCashMultiplier"] = 1.5;
                config["sale"] = new JsonObject { ["types"] = "cash,gold", ["durationHours"] = 1 };
            }))
            using (ConsoleCapture console = new ConsoleCapture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                WaitForPull(game);

                CIGWebService webService = CIGWebService.Instance;
                // 100001 is the user id the fixture hands out; the trackEvent line and the
                // Player-lifecycle storage are both expected to carry the key returned with it.
                Assert.Equal(100001L, webService.UserId);
                Assert.Contains("trackEvent token lv2up7 userId=id:100001,userKey=" + webService.UserKey, console.Text);
                Assert.Equal(webService.UserKey, Storage.Get(StorageLifecycle.Player).Root["userKey"]);
                Assert.Equal("true", webService.Properties["rate_popup_enabled"]);
                Assert.Equal(1.5m, webService.Multipliers.CommunityBuildingCostCashMultiplier);
                CIGSaleManager.Sale sale = SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale;
                Assert.True(sale.Cash && sale.Gold);
                // A one-hour sale seen moments after the pull leaves between 59 and 60 minutes,
                // which the HUD timers show as 59m.
                Assert.InRange((sale.Expiration - DateTime.UtcNow).TotalMinutes, 59, 60);

                string hud = game.Show();
                Assert.Contains("CashSaleButton/Timer: 59m", hud);
                Assert.Contains("GoldSaleButton/Timer: 59m", hud);
                Assert.NotNull(GameObject.Find("Canvas/HUD/TopBar/CashBar/SaleBadge"));
                Assert.NotNull(GameObject.Find("Canvas/HUD/TopBar/GoldBar/SaleBadge"));
                game.Run("click CashSaleButton");
                Assert.Contains(Packs + "/Description: 18,000", game.Show());

                // The key is copied before Restart, because the assertion below runs in the next
                // session.
                string userKey = webService.UserKey;
                game.Restart();
                Assert.Contains("FriendCode: Your friend code: " + userKey, game.Show());
            }
        }

        [Fact]
        public void SaleEndsAtItsExpiryOnHudAndShop()
        {
            using (CloudServerFixture server = new CloudServerFixture(config =>
            {
                // endsAt gives a fixed expiry six seconds ahead instead of a duration.
                config["sale"] = new JsonObject { ["types"] = "cash", ["endsAt"] = DateTime.UtcNow.AddSeconds(6).ToString("o") };
            }))
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                WaitForPull(game);
                Assert.Contains("CashSaleButton", game.Show());

                // The wait is taken from the expiry the game actually holds, plus half a second,
                // so the check runs just after the sale ends however long entering the game took.
                double left = (SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale.Expiration - DateTime.UtcNow).TotalSeconds;
                game.Run("wait " + (left + 0.5).ToString(CultureInfo.InvariantCulture));

                Assert.False(SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale.HasSale);
                Assert.DoesNotContain("CashSaleButton", game.Show());
                Assert.Null(GameObject.Find("Canvas/HUD/TopBar/CashBar/SaleBadge"));
                game.Run("click CashButton");
                string shop = game.Show();
                // With the sale over, the cash tab is back to the 12,000 pack.
                Assert.Contains(Packs + "/Description: 12,000", shop);
                Assert.DoesNotContain("18,000", shop);
            }
        }

        [Fact]
        public void FailedPullKeepsTheLastValues()
        {
            string userKey;
            using (GameHost game = new GameHost())
            {
                // The server exists only for the first pull; once this block disposes it, the
                // forced pull below has no server to reach.
                using (CloudServerFixture server = new CloudServerFixture(config =>
                {
                    config["sale"] = new JsonObject { ["types"] = "gold", ["durationHours"] = 1 };
                }))
                {
                    GameSteps.EnterGame(game);
                    WaitForPull(game);
                    userKey = CIGWebService.Instance.UserKey;
                }
                bool completed = false;
                CIGWebService.Instance.PullRequestCompleted += () => completed = true;

                CIGWebService.Instance.ForcePullRequest();
                game.Run("wait 1");

                // The completed handler never fires, and the user key, sale and properties from
                // the last good pull are kept.
                Assert.False(completed);
                Assert.Equal(userKey, CIGWebService.Instance.UserKey);
                Assert.Equal("gold", CIGWebService.Instance.Sale);
                Assert.Equal("true", CIGWebService.Instance.Properties["rate_popup_enabled"]);
                Assert.True(SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale.Gold);
                Assert.Contains("GoldSaleButton", game.Show());

                // The gold sale is still active after a restart, so the last pulled values are
                // read back from storage and not only held in memory.
                game.Restart();
                GameSteps.EnterGame(game);
                Assert.True(SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale.Gold);
                Assert.Contains("GoldSaleButton", game.Show());
            }
        }

        /// <summary>
        /// Reads one currency's balance from the current session's game state.
        /// </summary>
        private static decimal Balance(string currency)
        {
            return GameSteps.GameState.Balance.GetValue(currency);
        }

        /// <summary>
        /// The click on a paid gold pack as the shop's item hands it on; the shop shows only the
        /// free gold pack, the paid ones are registered with the channel SDK.
        /// </summary>
        private static void BuyGoldPack(GameHost game, string identifier)
        {
            // The paid packs are not shown in the shop, so the product is taken from the SDK
            // manager's product list by its identifier and passed to the shop's click handler;
            // Settle then lets the session process the result.
            QUAMEZAStoreProduct pack = YcoolSDKManager.instance.productList[identifier];
            UnityEngine.Object.FindObjectOfType<ShopPopupState>().HandleIAPItemClick(pack);
            game.Session.Settle();
        }

        private static void OpenStarterDeals(GameHost game)
        {
            game.Run("click StarterDealsButton");
        }

        /// <summary>
        /// Forces the store to treat the click as paid; finally resets the static flag even if the
        /// click throws.
        /// </summary>
        private static void BuyStarterDeal(GameHost game, string button)
        {
            IAPStore<QUAMEZAStoreProduct>.PayForTests = true;
            try
            {
                game.Run("click " + button);
            }
            finally
            {
                IAPStore<QUAMEZAStoreProduct>.PayForTests = false;
            }
        }

        /// <summary>
        /// Waits up to 100 steps of 0.1 seconds, or 10 seconds in all, stopping as soon as the pull
        /// has filled in the user key; if it never does, the assertion fails.
        /// </summary>
        private static void WaitForPull(GameHost game)
        {
            for (int i = 0; i < 100 && CIGWebService.Instance.UserKey.Length == 0; i++)
            {
                game.Run("wait 0.1");
            }
            Assert.NotEqual(string.Empty, CIGWebService.Instance.UserKey);
        }
    }
}
