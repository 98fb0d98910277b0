/*
 * Drives the game end to end against a local cloud server fixture to check accounts, leaderboards,
 * gifts, friends, the newsletter, token renewal, storage versioning and offline behaviour. Each
 * test starts a CloudServerFixture and a GameHost, walks the UI through game.Run text commands
 * such as "click", "type" and "wait", and reads the screen back as text through game.Show().
 * RemotePlayer acts as other players, or other installs of the same player, by calling the
 * server's HTTP endpoints directly, so tests can set up or inspect server state the game does not
 * show. Some tests build the game's cloud controllers by hand to reach one method, and Wait
 * settles the session so their requests have finished before results are read. Tests that repoint
 * CLOUD_URL put the earlier value back in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using IXBERO.Cloud;
using IXBERO.Core;
using IXBERO.Storage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CloudTests
    {
        /// <summary>
        /// Shared by every account the tests create, both in the game's create form and in
        /// RemotePlayer, so any account can later be logged into from another install with it.
        /// </summary>
        private const string Password = "secret1";
        /// <summary>
        /// Path prefix of the gifts popup content; RowButton and the refresh clicks append a list
        /// name or a button name to it.
        /// </summary>
        private const string GiftsContent = "Canvas/GiftsPopup/Window/Content/";

        /// <summary>
        /// Runs two GameHost instances against one server: the first registers an install, creates
        /// an account and logs out; the second logs in and must report the same player UUID, so the
        /// identity comes with the account, not the install.
        /// </summary>
        [Fact]
        public void InstallRegistersAndAnAccountIsCreatedLoggedOutAndLoggedInOnAnotherInstall()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            {
                // Declared outside the first host so the second host's player UUID can be compared
                // with it.
                string playerUuid;
                using (GameHost game = new GameHost())
                {
                    GameSteps.EnterGame(game);
                    Assert.True(Services.IsRegisteredInstall());

                    game.Run("click SocialButton");
                    string menu = game.Show();
                    // The friend code in the social menu must equal the web service's user key.
                    Assert.Contains("FriendCode: Your friend code: " + SingletonMonobehaviour<CIGWebService>.Instance.UserKey, menu);
                    Assert.Contains("FAQButton/Text: FAQ", menu);
                    Assert.DoesNotContain("MoreGamesButton", menu);
                    CreateAccount(game, "ann");
                    string screen = game.Show();
                    // Neither the create popup nor the login popup beneath it may remain once the
                    // account exists.
                    Assert.DoesNotContain("popup SSPCreatePopupState", screen);
                    Assert.DoesNotContain("popup SSPLoginPopupState", screen);
                    Assert.True(Services.IsLogedInAndLinked());
                    playerUuid = Services.GetPlayerUuid();

                    // The account popup names the logged-in user; its RedButton logs out, and
                    // YouButton then opens the login popup again.
                    game.Run("click YouButton");
                    Assert.Contains("GenericPopup/Window/Body: Account: ann", game.Show());
                    game.Run("click RedButton");
                    Assert.False(Services.IsLogedInAndLinked());
                    game.Run("click YouButton");
                    Assert.Contains("popup SSPLoginPopupState", game.Show());
                }

                // A new GameHost acts as a second install of the same player.
                using (GameHost game = new GameHost())
                {
                    GameSteps.EnterGame(game);
                    game.Run("click SocialButton");
                    game.Run("click YouButton");
                    Login(game, "ann", Password);
                    Assert.DoesNotContain("popup SSPLoginPopupState", game.Show());
                    Assert.True(Services.IsLogedInAndLinked());
                    Assert.Equal(playerUuid, Services.GetPlayerUuid());
                }
            }
        }

        /// <summary>
        /// Three failures, each checked by its on-screen message: a malformed name and password, a
        /// name that already exists, and a wrong password.
        /// </summary>
        [Fact]
        public void MalformedInputDuplicateNameAndWrongPasswordShowTheirErrors()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            {
                // Creates "bob" on the server first, so the game's later attempt at that name
                // collides.
                new RemotePlayer(cloud.Url, "bob");
                GameSteps.EnterGame(game);
                game.Run("click SocialButton");
                game.Run("click YouButton");

                game.Run("click CreateAccountButton");
                // A name with braces and a four-character password; the expected message does not
                // say which of the two fields was refused.
                game.Run("type SSPCreatePopup/Window/UsernameField b{o}b");
                game.Run("type SSPCreatePopup/Window/PasswordField 1234");
                game.Run("click CreateButton");
                Assert.Contains("SSPCreatePopup/Window/Message: Invalid username or password.", game.Show());
                game.Run("type SSPCreatePopup/Window/UsernameField bob");
                game.Run("type SSPCreatePopup/Window/PasswordField " + Password);
                game.Run("click CreateButton");
                Assert.Contains("SSPCreatePopup/Window/Message: This username is already taken.", game.Show());
                // Closing the create popup leaves the login popup under it open, which Login then
                // fills.
                game.Run("click SSPCreatePopup/Window/CloseButton");

                Login(game, "bob", "wrong-password");
                Assert.Contains("SSPLoginPopup/Window/Message: Invalid username or password.", game.Show());
                Assert.False(Services.IsLogedInAndLinked());
            }
        }

        /// <summary>
        /// Checks that the game posts its own score, that the shown list only picks up other
        /// players after the sync interval, the ordering by score, the country view and visiting a
        /// listed player.
        /// </summary>
        [Fact]
        public void LeaderboardsPostSignedScoresRefreshOnTheirIntervalAndVisitAnEntry()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click SocialButton");
                CreateAccount(game, "ann");
                // Closes the social menu so the leaderboards button on the main screen can be
                // reached.
                game.Run("click QuanoTroMenuPopup/Window/CloseButton");
                RemotePlayer bob = new RemotePlayer(cloud.Url, "bob");
                // Bob posts with the game's own country code, so he also appears in the country
                // view.
                bob.PostScore(GameInterface.Instance.GetCountryCode(), 7, true);

                game.Run("click LeaderboardsButton");
                // Opening the leaderboards has already sent ann's record (the server board lists
                // her) while the shown list, not yet synced, lacks bob.
                string before = game.Show();
                Assert.Contains("LeaderboardItem(Clone)/Name: ann", before);
                Assert.DoesNotContain("Name: bob", before);
                // The board endpoint is read with no access token.
                Assert.Contains("\"username\":\"ann\"", bob.Get("/leaderboards/boards/cig3free/1").ToJsonString());
                game.Run("click LeaderboardsPopup/Window/CloseButton");

                // Skips the engine loop one step past Services.leaderboardSyncInterval; the short
                // wait lets the resulting requests finish before the popup is reopened.
                EngineLoop.Skip(Services.leaderboardSyncInterval + 1);
                game.Run("wait 0.2");
                game.Run("click LeaderboardsButton");
                string global = game.Show();
                // Each rank line must be directly followed by that row's name and score, which
                // pins the order: bob with 7 first, ann with 1 second.
                Assert.Contains("Rank: 1\ntext Canvas/LeaderboardsPopup/Window/Items/LeaderboardItem(Clone)/Name: bob\ntext Canvas/LeaderboardsPopup/Window/Items/LeaderboardItem(Clone)/Score: 7", global);
                Assert.Contains("Rank: 2\ntext Canvas/LeaderboardsPopup/Window/Items/LeaderboardItem(Clone)/Name: ann\ntext Canvas/LeaderboardsPopup/Window/Items/LeaderboardItem(Clone)/Score: 1", global);
                game.Run("click CountryButton");
                string country = game.Show();
                Assert.Contains("CountryButton/Selected", country);
                Assert.Contains("Name: bob", country);
                Assert.Contains("Name: ann", country);

                // The visit closes the popup, and the visited player's Sagid must be bob's install
                // UUID, the sagid he posted with.
                game.Run("click VisitButton");
                Assert.DoesNotContain("popup LeaderboardsPopupState", game.Show());
                Assert.Equal(bob.InstallUuid, SingletonMonobehaviour<WorldMapController>.Instance.VisitingPlayer.Sagid);
            }
        }

        /// <summary>
        /// A record whose signature uses a different key must not reach the board, and the same
        /// path works again once the key matches.
        /// </summary>
        [Fact]
        public void ScoresSignedWithAnotherSecretAreRefused()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click SocialButton");
                CreateAccount(game, "ann");
                game.Run("click QuanoTroMenuPopup/Window/CloseButton");
                RemotePlayer bob = new RemotePlayer(cloud.Url, "bob");

                // The game now signs ann's record with a key the server refuses, so opening the
                // leaderboards stores nothing and the board stays empty.
                Services.leaderboardSecret = "another secret";
                game.Run("click LeaderboardsButton");
                game.Run("click LeaderboardsPopup/Window/CloseButton");
                Assert.Empty(bob.Get("/leaderboards/boards/cig3free/1").AsArray());

                // Back to the key RemotePlayer.PostScore also signs with; reopening the
                // leaderboards then stores exactly one record, ann's, since nobody else posted.
                Services.leaderboardSecret = "YOUR_LEADERBOARD_SECRET";
                game.Run("click LeaderboardsButton");
                Assert.Single(bob.Get("/leaderboards/boards/cig3free/1").AsArray());
            }
        }

        /// <summary>
        /// A gift from a friend is paid once and not offered again, a gift back is sent once and
        /// disables its button, and the claimed id is saved in the player's server storage.
        /// </summary>
        [Fact]
        public void GiftsFromAFriendArePaidOnceAndAGiftIsSentOnceADay()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click SocialButton");
                CreateAccount(game, "ann");
                RemotePlayer bob = new RemotePlayer(cloud.Url, "bob");
                // Bob's invite shows as a request in the gifts popup; accepting makes them friends
                // before he sends.
                bob.Friends("invite", "ann");
                game.Run("click GiftsButton");
                game.Run("click AcceptButton");
                // The id "gift-1" is what must later appear in the server's Claimed_Gifts list.
                bob.SendGift(Services.GetPlayerUuid(), "gift-1");

                game.Run("click " + GiftsContent + "RefreshButton");
                Assert.Contains("GiftItem(Clone)/Text: bob sent you 5 Gold", game.Show());
                // Gold is read just before claiming, so the +5 check covers only the claim.
                decimal gold = GameSteps.GameState.Balance.GetValue("Gold");
                game.Run("click ClaimButton");
                Assert.Contains("Message: You received 5 Gold!", game.Show());
                Assert.Equal(gold + 5, GameSteps.GameState.Balance.GetValue("Gold"));

                // Reopening the popup offers nothing and leaves gold unchanged: a claimed gift is
                // not paid twice.
                game.Run("click GiftsPopup/Window/CloseButton");
                game.Run("click GiftsButton");
                Assert.Contains("Message: No gifts for you right now.", game.Show());
                Assert.Equal(gold + 5, GameSteps.GameState.Balance.GetValue("Gold"));

                game.Run("click SendGiftButton");
                string sent = game.Show();
                Assert.Contains("Message: You sent a gift to bob.", sent);
                // The send button turns non-interactable as soon as the gift has gone out.
                Assert.Contains("SendGiftButton (not interactable)", sent);
                // Bob's inbox must hold exactly one Gift message, naming ann as sender.
                JsonArray bobsGifts = bob.Inbox("Gift");
                Assert.Single(bobsGifts);
                Assert.Equal("ann", (string)bobsGifts[0]["data"]["senderName"]);

                // A second install of ann (create false logs into the existing account) reads the
                // SSP_Gift_Storage message the game keeps on the server.
                JsonNode cloudStorage = new RemotePlayer(cloud.Url, "ann", false).Inbox("SSP_Gift_Storage")[0]["data"];
                Assert.Equal("gift-1", (string)cloudStorage["Claimed_Gifts"][0]);
            }
        }

        /// <summary>
        /// The claim is recorded on the server, so a second install of the same player must neither
        /// list the gift nor pay it again.
        /// </summary>
        [Fact]
        public void AGiftClaimedOnOneInstallIsNotOfferedOnTheSamePlayersOtherInstall()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            {
                // The sender exists before the game starts; in this test the game's account is
                // bob.
                RemotePlayer ann = new RemotePlayer(cloud.Url, "ann");
                using (GameHost game = new GameHost())
                {
                    GameSteps.EnterGame(game);
                    game.Run("click SocialButton");
                    CreateAccount(game, "bob");
                    ann.Friends("invite", "bob");
                    game.Run("click GiftsButton");
                    game.Run("click AcceptButton");
                    ann.SendGift(Services.GetPlayerUuid(), "gift-1");
                    game.Run("click " + GiftsContent + "RefreshButton");
                    game.Run("click ClaimButton");
                    Assert.Contains("Message: You received 5 Gold!", game.Show());
                }

                using (GameHost game = new GameHost())
                {
                    GameSteps.EnterGame(game);
                    // Gold is read before logging in, so any payout from login or from opening the
                    // popup would change it.
                    decimal gold = GameSteps.GameState.Balance.GetValue("Gold");
                    game.Run("click SocialButton");
                    game.Run("click YouButton");
                    Login(game, "bob", Password);
                    game.Run("click GiftsButton");
                    string screen = game.Show();
                    Assert.Contains("Message: No gifts for you right now.", screen);
                    // No ClaimButton may exist anywhere on screen.
                    Assert.DoesNotContain("ClaimButton", screen);
                    Assert.Equal(gold, GameSteps.GameState.Balance.GetValue("Gold"));
                }
            }
        }

        /// <summary>
        /// Sends to five friends, checks that a sixth is refused by both the disabled button and
        /// the game's own check, then back-dates the sends past a day and expects the sixth to go
        /// out.
        /// </summary>
        [Fact]
        public void AtMostFiveGiftsGoOutADayUntilTheyAreADayOld()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click SocialButton");
                CreateAccount(game, "ann");
                // Six friends, one more than the five sends the test expects to be allowed.
                string[] names = { "pal1", "pal2", "pal3", "pal4", "pal5", "pal6" };
                List<RemotePlayer> friends = new List<RemotePlayer>();
                foreach (string name in names)
                {
                    RemotePlayer friend = new RemotePlayer(cloud.Url, name);
                    friend.Friends("invite", "ann");
                    friends.Add(friend);
                }
                game.Run("click GiftsButton");
                foreach (string name in names)
                {
                    // Each request has its own row, found by name.
                    ClickRow(game, "Requests", name, "AcceptButton");
                }
                for (int i = 0; i < 5; i++)
                {
                    ClickRow(game, "Friends", names[i], "SendGiftButton");
                }

                // After five gifts the sixth row's button is already not interactable.
                Assert.False(RowButton("Friends", "pal6", "SendGiftButton").interactable);
                // ClickRow invokes onClick even on a disabled button, so the game's own limit
                // check runs; it must answer with its message and pal6's inbox must stay empty.
                ClickRow(game, "Friends", "pal6", "SendGiftButton");
                Assert.Contains("Message: You cannot send more gifts today.", game.Show());
                Assert.Empty(friends[5].Inbox("Gift"));

                // Back-dates every recorded send by 25 hours; closing and reopening the popup
                // makes the game read the aged times.
                AgeSentGifts(TimeSpan.FromHours(25));
                game.Run("click GiftsPopup/Window/CloseButton");
                game.Run("click GiftsButton");
                ClickRow(game, "Friends", "pal6", "SendGiftButton");
                Assert.Contains("Message: You sent a gift to pal6.", game.Show());
                Assert.Single(friends[5].Inbox("Gift"));
            }
        }

        /// <summary>
        /// Invites in both directions, accepting, blocking and unblocking must each change both the
        /// popup lists and the server's friend data, including a block made from another install.
        /// </summary>
        [Fact]
        public void FriendsAreInvitedAcceptedBlockedAndUnblockedThroughTheServer()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click SocialButton");
                CreateAccount(game, "ann");
                RemotePlayer bob = new RemotePlayer(cloud.Url, "bob");
                RemotePlayer cat = new RemotePlayer(cloud.Url, "cat");
                // Cat's invite waits under Requests when the popup opens.
                cat.Friends("invite", "ann");
                game.Run("click GiftsButton");

                game.Run("type InviteField bob");
                game.Run("click InviteButton");
                Assert.Contains("Message: Friend request sent to bob.", game.Show());
                // The game's invite must reach bob's requests on the server, listing ann as the
                // requesting player.
                Assert.Contains("\"playerName\":\"ann\"", bob.Get("/friends/" + bob.AccountUuid + "/requests", "friends").ToJsonString());
                // Bob accepts through the server; the lists checked after accepting cat already
                // show him as a friend.
                bob.Friends("accept", "ann");

                ClickRow(game, "Requests", "cat", "AcceptButton");
                string lists = game.Show();
                Assert.Contains("Friends/Items/FriendItem(Clone)/Name: bob", lists);
                Assert.Contains("Friends/Items/FriendItem(Clone)/Name: cat", lists);
                // With cat accepted, no request rows remain.
                Assert.DoesNotContain("Requests/Items", lists);
                Assert.Contains("\"playerName\":\"ann\"", cat.Get("/friends/" + cat.AccountUuid, "friends").ToJsonString());

                // Blocking moves bob from Friends to Blocked and removes ann from bob's friend
                // list on the server.
                ClickRow(game, "Friends", "bob", "BlockButton");
                string blocked = game.Show();
                Assert.Contains("Blocked/Items/FriendItem(Clone)/Name: bob", blocked);
                Assert.DoesNotContain("Friends/Items/FriendItem(Clone)/Name: bob", blocked);
                Assert.DoesNotContain("ann", bob.Get("/friends/" + bob.AccountUuid, "friends").ToJsonString());

                // Unblocking empties Blocked; a new invite from bob then appears under Requests
                // after a refresh.
                ClickRow(game, "Blocked", "bob", "UnblockButton");
                Assert.DoesNotContain("Blocked/Items", game.Show());
                bob.Friends("invite", "ann");
                game.Run("click " + GiftsContent + "RefreshButton");
                Assert.Contains("Requests/Items/FriendItem(Clone)/Name: bob", game.Show());

                // The player blocks cat on another install; a refresh shows it here too.
                new RemotePlayer(cloud.Url, "ann", false).Friends("block", "cat");
                // The refresh must pick up the block made on the other install.
                game.Run("click " + GiftsContent + "RefreshButton");
                Assert.Contains("Blocked/Items/FriendItem(Clone)/Name: cat", game.Show());
            }
        }

        /// <summary>
        /// Builds the gift controller by hand over storage whose Claimed_Gifts is a
        /// List&lt;string&gt; and Sent_Gifts a Dictionary&lt;string, string&gt;, then expects a
        /// claim to leave Claimed_Gifts as a List&lt;object&gt;.
        /// </summary>
        [Fact]
        public void GiftListsKeptAsAnotherTypeAreReplacedByEmptyOnes()
        {
            using (GameHost game = new GameHost())
            {
                // The two controllers are built with the same arguments the other hand-built tests
                // use.
                var playernames = new PlayernameController("cig3free", 15019, string.Empty);
                var messages = new MessageController(playernames, "cig3free", 15019);
                var contents = new Dictionary<string, object> { { "Claimed_Gifts", new List<string>() }, { "Sent_Gifts", new Dictionary<string, string>() } };
                var cloudStorage = new Dictionary<string, object> { { playernames.PlayerUuid, new Dictionary<string, object> { { "SSP_Gift_Storage", contents } } } };
                var gifts = new GiftController(new SSPStorageController(cloudStorage, messages, playernames), messages, playernames,
                    new Dictionary<string, object> { { "PlayerIndependentSendGifts", new Dictionary<string, string>() } });

                // Sending is still allowed with these lists in storage.
                Assert.True(gifts.CanSendGift(new Friend("bob-uuid", "bob", null)));
                // Wait settles the session so the claim has finished before the list is inspected.
                Wait(game, gifts.ClaimGifts(new List<IGift> { new Gift("gift-1", "bob", "Gold", 5) }));
                Assert.IsType<List<object>>(contents["Claimed_Gifts"]);
            }
        }

        [Fact]
        public void AnInstallRegistrationWithoutAConnectionEndsInNoInternet()
        {
            // Saved so the finally block can restore it for the tests that follow.
            string previousUrl = Environment.GetEnvironmentVariable("CLOUD_URL");
            try
            {
                string url;
                // A fixture is started only to learn a URL and is then disposed, so CLOUD_URL ends
                // up pointing where nothing answers.
                using (CloudServerFixture cloud = new CloudServerFixture())
                {
                    url = cloud.Url;
                }
                Environment.SetEnvironmentVariable("CLOUD_URL", url);
                using (GameHost game = new GameHost())
                {
                    var playernames = new PlayernameController("cig3free", 15019, string.Empty);
                    // Wait asserts the registration finished; its Error must be NoInternet.
                    Assert.Equal(PlayernameErrors.NoInternet, Wait(game, playernames.RegisterInstall()).Error);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("CLOUD_URL", previousUrl);
            }
        }

        [Fact]
        public void NewsletterSendsTheAddressItCollects()
        {
            // ConsoleCapture collects console output, in which request lines such as "POST
            // /newsletter -> 200" are looked for.
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            using (ConsoleCapture console = new ConsoleCapture())
            {
                GameSteps.EnterGame(game);
                game.Run("click SocialButton");
                game.Run("click NewsletterButton");

                game.Run("type EmailField not-an-address");
                game.Run("click SubscribeButton");
                Assert.Contains("Message: Please enter a valid e-mail address.", game.Show());
                // A malformed address is refused before any newsletter request is made.
                Assert.DoesNotContain("POST /newsletter", console.Text);

                game.Run("type EmailField ann@example.com");
                game.Run("click SubscribeButton");
                Assert.Contains("Message: Thank you! You are now subscribed to the newsletter.", game.Show());
                Assert.Contains("POST /newsletter -> 200", console.Text);
            }
        }

        /// <summary>
        /// Once the server is gone, gifts, the newsletter, login and account creation must each
        /// show the no-internet message, and the shop must still open afterwards.
        /// </summary>
        [Fact]
        public void WithTheServerStoppedEachCallSaysNoInternetAndTheGameGoesOn()
        {
            string previousUrl = Environment.GetEnvironmentVariable("CLOUD_URL");
            try
            {
                // Leaves a logged-in player and CLOUD_URL pointing at a disposed fixture.
                using (GameHost game = WithStoppedServer())
                {
                    const string noInternet = "Message: No internet connection. Please try again later.";
                    game.Run("click SocialButton");
                    game.Run("click GiftsButton");
                    Assert.Contains("GiftsPopup/Window/" + noInternet, game.Show());
                    game.Run("click GiftsPopup/Window/CloseButton");

                    game.Run("click NewsletterButton");
                    game.Run("type EmailField ann@example.com");
                    game.Run("click SubscribeButton");
                    Assert.Contains("SSPNewsletterPopup/Window/" + noInternet, game.Show());
                    game.Run("click SSPNewsletterPopup/Window/CloseButton");

                    // Logs out and tries to log back in; the login popup stays open and shows the
                    // message.
                    game.Run("click YouButton");
                    game.Run("click RedButton");
                    game.Run("click YouButton");
                    Login(game, "ann", Password);
                    Assert.Contains("SSPLoginPopup/Window/" + noInternet, game.Show());
                    // The create popup opens on top of the login popup.
                    game.Run("click CreateAccountButton");
                    game.Run("type SSPCreatePopup/Window/UsernameField bob");
                    game.Run("type SSPCreatePopup/Window/PasswordField " + Password);
                    game.Run("click CreateButton");
                    Assert.Contains("SSPCreatePopup/Window/" + noInternet, game.Show());

                    // Closing the popups in reverse order returns to the main screen, where the
                    // shop must still open.
                    game.Run("click SSPCreatePopup/Window/CloseButton");
                    game.Run("click SSPLoginPopup/Window/CloseButton");
                    game.Run("click QuanoTroMenuPopup/Window/CloseButton");
                    game.Run("click ShopButton");
                    Assert.Contains("popup ShopPopupState", game.Show());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("CLOUD_URL", previousUrl);
            }
        }

        /// <summary>
        /// With a short token lifetime the game must log in again for the friends resource, and
        /// when the server no longer accepts its refresh token it must log the player out.
        /// </summary>
        [Fact]
        public void AnExpiredAccessTokenIsRenewedAndALostRefreshTokenLogsThePlayerOut()
        {
            using (ConsoleCapture console = new ConsoleCapture())
            using (CloudServerFixture cloud = new CloudServerFixture(config => config["tokenLifetimeSeconds"] = 32))
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click SocialButton");
                CreateAccount(game, "ann");
                game.Run("click GiftsButton");
                // Opening the gifts popup logs in for the friends resource exactly once.
                Assert.Equal(1, Count(console.Text, "POST /login/friends -> 200"));

                game.Run("wait 2.5");
                game.Run("click " + GiftsContent + "RefreshButton");
                // After the wait, the refresh must log in for friends a second time and still show
                // the popup normally.
                Assert.Equal(2, Count(console.Text, "POST /login/friends -> 200"));
                Assert.Contains("Message: No gifts for you right now.", game.Show());

                // A second fixture is started while the first is still in scope; the assertions
                // expect the messages login to answer 401, the popup to ask for login, and the
                // player to be logged out.
                using (CloudServerFixture restarted = new CloudServerFixture())
                {
                    game.Run("click GiftsPopup/Window/CloseButton");
                    game.Run("click GiftsButton");
                    Assert.Contains("POST /login/messages -> 401", console.Text);
                    Assert.Contains("Message: Log in or create an account to send and receive gifts.", game.Show());
                    Assert.False(Services.IsLogedInAndLinked());
                }
            }
        }

        /// <summary>
        /// A write based on a stale message version must be refused with ConcurrencyError and
        /// replace local contents with the server's copy; a later write without interference must
        /// go through.
        /// </summary>
        [Fact]
        public void AStaleStorageVersionIsRefusedAndTheServerCopyWins()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click SocialButton");
                CreateAccount(game, "ann");
                // Ann on a second install, used to write to the server between the game's read and
                // its write.
                RemotePlayer otherInstall = new RemotePlayer(cloud.Url, "ann", false);
                var playernames = new PlayernameController("cig3free", 15019, string.Empty);
                // RacingMessages wraps the real controller so the test can act between the
                // storage's inbox read and its write.
                var messages = new RacingMessages(new MessageController(playernames, "cig3free", 15019));
                var contents = new Dictionary<string, object> { { "a", 1.0 } };
                var storage = new SSPStorage("SSP_Test", contents, messages, playernames);
                // The first send stores {"a": 1} on the server with no error.
                Assert.Null(Wait(game, storage.TrySendToServer()).Error);

                // Another install of the player saves between this one's read and its write.
                messages.Race = () =>
                {
                    // Reads the message with its current version and updates it to a = 2, b =
                    // "server", so the version the game read is now behind.
                    JsonObject message = (JsonObject)otherInstall.Inbox("SSP_Test")[0];
                    otherInstall.UpdateMessage(message, new JsonObject { ["a"] = 2, ["b"] = "server" });
                };
                contents["a"] = 3.0;
                // The game's write of a = 3 carries the stale version and is refused.
                Assert.Equal(MessageErrors.ConcurrencyError, Wait(game, storage.TrySendToServer()).Error);
                // After the refusal contents hold the server copy: a is 2.0 (numbers come back as
                // doubles) and b has been added.
                Assert.Equal(2.0, contents["a"]);
                Assert.Equal("server", contents["b"]);

                // With Race cleared the next write of 4 succeeds, and the other install reads it
                // back.
                messages.Race = null;
                contents["a"] = 4.0;
                Assert.Null(Wait(game, storage.TrySendToServer()).Error);
                Assert.Equal(4.0, (double)otherInstall.Inbox("SSP_Test")[0]["data"]["a"]);
            }
        }

        /// <summary>
        /// Shortcut to the services singleton the tests query for login state, player UUID and
        /// leaderboard settings.
        /// </summary>
        private static CIGQuanoTroServices Services
        {
            get { return SingletonMonobehaviour<CIGQuanoTroServices>.Instance; }
        }

        /// <summary>From the social menu: the login popup, then the account creation on top of it; both close a moment after the server has taken it.</summary>
        private static void CreateAccount(GameHost game, string name)
        {
            // The caller must already have the social menu open, since YouButton lives there.
            game.Run("click YouButton");
            game.Run("click CreateAccountButton");
            game.Run("type SSPCreatePopup/Window/UsernameField " + name);
            game.Run("type SSPCreatePopup/Window/PasswordField " + Password);
            game.Run("click CreateButton");
            game.Run("wait 0.3");
        }

        /// <summary>
        /// Fills and submits the login popup, which the caller must already have open; it does not
        /// wait, so the popup's message can be read straight after.
        /// </summary>
        private static void Login(GameHost game, string name, string password)
        {
            game.Run("type SSPLoginPopup/Window/UsernameField " + name);
            game.Run("type SSPLoginPopup/Window/PasswordField " + password);
            game.Run("click LoginButton");
        }

        /// <summary>A player with an account, logged in; then the server stops.</summary>
        private static GameHost WithStoppedServer()
        {
            string url;
            GameHost game;
            using (CloudServerFixture cloud = new CloudServerFixture())
            {
                url = cloud.Url;
                game = new GameHost();
                GameSteps.EnterGame(game);
                game.Run("click SocialButton");
                CreateAccount(game, "ann");
                game.Run("click QuanoTroMenuPopup/Window/CloseButton");
            }
            // CLOUD_URL is set only after the fixture is disposed; the caller must restore the
            // previous value, as its finally block does.
            Environment.SetEnvironmentVariable("CLOUD_URL", url);
            return game;
        }

        /// <summary>Clicks a button of the gifts popup's row (in Friends, Requests or Blocked) of that player.</summary>
        private static void ClickRow(GameHost game, string list, string playerName, string button)
        {
            // onClick.Invoke runs the listeners even when the button is not interactable, which
            // the gift limit test relies on; Settle then lets any requests the click started
            // finish.
            RowButton(list, playerName, button).onClick.Invoke();
            game.Session.Settle();
        }

        /// <summary>
        /// Returns the named button from the row whose Name text equals the player name, or throws
        /// InvalidOperationException naming the player and list, so a missing row fails the test
        /// with a clear message.
        /// </summary>
        private static Button RowButton(string list, string playerName, string button)
        {
            // GameObject.Find only finds active objects, so the gifts popup must be open.
            foreach (Transform row in GameObject.Find(GiftsContent + list + "/Items").transform)
            {
                if (row.Find("Name").GetComponent<Text>().text == playerName)
                {
                    return row.Find(button).GetComponent<Button>();
                }
            }
            throw new InvalidOperationException("No row of " + playerName + " in " + list);
        }

        /// <summary>Makes the gifts sent so far look that old, in both places the game keeps them.</summary>
        private static void AgeSentGifts(TimeSpan age)
        {
            // For an age of 25 hours, a send made now is recorded as 25 hours ago, written as
            // "MM/dd/yyyy HH:mm:ss.fff" in the invariant culture so the text does not depend on
            // the machine's locale.
            string sentAt = DateTime.UtcNow.Subtract(age).ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
            // Both copies live in forever storage: the cloud copy under "sspStorage", keyed by
            // player UUID and then "SSP_Gift_Storage", and the local one under "giftController" in
            // "PlayerIndependentSendGifts".
            Storage forever = Storage.Get(StorageLifecycle.Forever);
            var cloudCopy = (Dictionary<string, object>)((Dictionary<string, object>)forever.GetDictionary("sspStorage")[Services.GetPlayerUuid()])["SSP_Gift_Storage"];
            foreach (Dictionary<string, object> sent in new[] { (Dictionary<string, object>)cloudCopy["Sent_Gifts"], (Dictionary<string, object>)forever.GetDictionary("giftController")["PlayerIndependentSendGifts"] })
            {
                // Keys are copied into a list first, so the dictionary is written while only the
                // list is enumerated.
                foreach (string key in new List<string>(sent.Keys))
                {
                    sent[key] = sentAt;
                }
            }
        }

        /// <summary>
        /// Settles the session and asserts the request no longer keeps waiting, so callers only
        /// read Error or Result from a finished request; the same request is returned.
        /// </summary>
        private static T Wait<T>(GameHost game, T request) where T : CustomYieldInstruction
        {
            game.Session.Settle();
            Assert.False(request.keepWaiting);
            return request;
        }

        /// <summary>
        /// Counts ordinal occurrences, restarting one character after each match, so overlapping
        /// matches count too: "aaa" with "aa" gives 2.
        /// </summary>
        private static int Count(string text, string part)
        {
            int count = 0;
            for (int i = text.IndexOf(part, StringComparison.Ordinal); i >= 0; i = text.IndexOf(part, i + 1, StringComparison.Ordinal))
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// The game's message controller, with a moment between an inbox read and its answer in
        /// which another writer may act.
        /// </summary>
        private sealed class RacingMessages : IMessageController
        {
            /// <summary>
            /// Every member but Inbox(string) passes straight through to this controller.
            /// </summary>
            private readonly IMessageController _inner;

            public RacingMessages(IMessageController inner)
            {
                _inner = inner;
            }

            /// <summary>
            /// Run after an inbox answer arrives and before it is handed on; null runs nothing.
            /// </summary>
            public Action Race { get; set; }

            public CloudRequest<List<IReceivedMessage>, MessageErrors?> Inbox()
            {
                return _inner.Inbox();
            }

            /// <summary>
            /// Wraps RacingInbox in a new request, so the caller waits for both the read and the
            /// Race action.
            /// </summary>
            public CloudRequest<List<IReceivedMessage>, MessageErrors?> Inbox(string messageType)
            {
                return new CloudRequest<List<IReceivedMessage>, MessageErrors?>(RacingInbox(messageType));
            }

            public CloudRequest<MessageErrors?> MarkAsRead(IReceivedMessage message)
            {
                return _inner.MarkAsRead(message);
            }

            public CloudRequest<MessageErrors?> SendMessage(Message message)
            {
                return _inner.SendMessage(message);
            }

            public CloudRequest<MessageErrors?> UpdateMessage(IReceivedMessage message, IDictionary<string, object> updatedData)
            {
                return _inner.UpdateMessage(message, updatedData);
            }

            public CloudRequest<IReceivedMessage, MessageErrors?> GetMessage(IReceivedMessage message)
            {
                return _inner.GetMessage(message);
            }

            private IEnumerator RacingInbox(string messageType)
            {
                CloudRequest<List<IReceivedMessage>, MessageErrors?> inbox = _inner.Inbox(messageType);
                // Yielding the inner request waits until it has finished.
                yield return inbox;
                if (Race != null)
                {
                    Race();
                }
                // The final yield hands on the inner request's error when it has one, otherwise
                // its result list.
                yield return inbox.Error.HasValue ? (object)new YieldError<MessageErrors?>(inbox.Error) : new YieldResult<List<IReceivedMessage>>(inbox.Result);
            }
        }

        /// <summary>
        /// Another player (or another install of one), talking to the server stand-in directly:
        /// an install registered and linked to an account, made or logged in with the password.
        /// </summary>
        private sealed class RemotePlayer
        {
            /// <summary>
            /// Game id sent with install registration and score records, and part of the signed
            /// score message.
            /// </summary>
            private const string GameId = "cig3free";
            /// <summary>
            /// One HttpClient shared by all remote players; every call blocks on its result.
            /// </summary>
            private static readonly HttpClient Http = new HttpClient();
            private readonly string _url;
            private readonly string _name;
            /// <summary>
            /// Kept so Token can get a new access token for each call.
            /// </summary>
            private readonly string _refreshToken;

            public RemotePlayer(string url, string name, bool create = true)
            {
                _url = url;
                _name = name;
                // Registers a new install; the answer carries its sagId and secret.
                JsonObject install = (JsonObject)Send(HttpMethod.Post, "/installs", new JsonObject { ["gameId"] = GameId, ["deviceVendorId"] = "", ["deviceInfo"] = new JsonObject() });
                InstallUuid = (string)install["sagId"];
                string secret = (string)install["secret"];
                // With create false no account is made and the constructor logs into an existing
                // one, becoming another install of that player.
                if (create)
                {
                    // The install logs in with its own UUID and secret, and that token creates the
                    // account.
                    string installToken = (string)Login("accounts", "password", InstallUuid, secret, null, "read-write")["access_token"];
                    Send(HttpMethod.Post, "/accounts?access_token=" + installToken, new JsonObject { ["username"] = name, ["email"] = "", ["password"] = Password, ["aweberSubscription"] = false });
                }
                // Password login gives the refresh token kept for later calls and an access token
                // used once for linking.
                JsonObject login = Login("accounts", "password", name, Password, null, "read-write");
                _refreshToken = (string)login["refresh_token"];
                // Linking binds this install to the account; the answer supplies the account UUID.
                JsonObject link = (JsonObject)Send(HttpMethod.Post, "/installs/link/" + InstallUuid + "?access_token=" + (string)login["access_token"], new JsonObject { ["install_secret"] = secret });
                AccountUuid = (string)link["accountUuid"];
            }

            public string InstallUuid { get; private set; }
            public string AccountUuid { get; private set; }

            /// <summary>A GET, with a token for the resource when one is named.</summary>
            public JsonNode Get(string path, string resource = null)
            {
                // Without a resource no access token is attached.
                return Send(HttpMethod.Get, resource == null ? path : path + "?access_token=" + Token(resource), null);
            }

            /// <summary>
            /// The action becomes the last path segment; the tests use "invite", "accept" and
            /// "block".
            /// </summary>
            public void Friends(string action, string friendName)
            {
                Send(HttpMethod.Post, "/friends/" + AccountUuid + "/" + action + "?access_token=" + Token("friends"), new JsonObject { ["friendName"] = friendName });
            }

            public void SendGift(string toAccountUuid, string giftId)
            {
                // A Gold gift of 5, which the game shows as "5 Gold".
                JsonObject gift = new JsonObject { ["id"] = giftId, ["senderName"] = _name, ["type"] = "Gold", ["amount"] = 5 };
                Send(HttpMethod.Post, "/messages/send?access_token=" + Token("messages"), new JsonObject
                {
                    ["data"] = gift, ["fromAccountUuid"] = AccountUuid, ["fromInstallUuid"] = InstallUuid, ["toAccountUuid"] = toAccountUuid, ["messageType"] = "Gift"
                });
            }

            public JsonArray Inbox(string messageType)
            {
                // Lists this install's messages for the account, filtered by the tag in the path.
                string path = "/messages/inbox/" + InstallUuid + "/player/" + AccountUuid + "/tag/" + messageType;
                return (JsonArray)Get(path, "messages")["playerMessages"];
            }

            public void UpdateMessage(JsonObject message, JsonObject data)
            {
                string path = "/messages/player/" + AccountUuid + "/install/" + InstallUuid + "/message/" + (string)message["messageUuid"] + "?access_token=" + Token("messages");
                // Sends back the version read with the message; the hash is the literal "test".
                Send(HttpMethod.Post, path, new JsonObject { ["version"] = (int)message["version"], ["data"] = data, ["hash"] = "test" });
            }

            /// <summary>A record signed as the game signs its own, with the stand-in's secret.</summary>
            public void PostScore(string countryCode, int primaryScore, bool islandReady)
            {
                // For primaryScore 7 the message starts "7000", then the country code, the game
                // id, the install UUID and a final "2".
                string message = primaryScore + "000" + countryCode + GameId + InstallUuid + "2";
                // HMAC-SHA256 over the ASCII message, keyed with the ASCII key bytes; the
                // signature is sent Base64-encoded.
                byte[] signature = HMACSHA256.HashData(Encoding.ASCII.GetBytes("YOUR_LEADERBOARD_SECRET"), Encoding.ASCII.GetBytes(message));
                Send(HttpMethod.Post, "/leaderboards/records?access_token=" + Token("leaderboards"), new JsonObject
                {
                    ["username"] = _name, ["sauid"] = AccountUuid, ["sagid"] = InstallUuid, ["gameUuid"] = GameId, ["countryCode"] = countryCode,
                    ["signature"] = Convert.ToBase64String(signature), ["data"] = "", ["primaryScore"] = primaryScore, ["secondaryScore"] = 0,
                    ["tertiaryScore"] = 0, ["quaternaryScore"] = 0, ["isCheater"] = false, ["islandReady"] = islandReady
                });
            }

            private string Token(string resource)
            {
                // A refresh-token grant scoped to this install; each call asks for a new access
                // token.
                return (string)Login(resource, "refresh_token", null, null, _refreshToken, "read-write:" + InstallUuid)["access_token"];
            }

            private JsonObject Login(string resource, string grantType, string username, string password, string refreshToken, string scope)
            {
                // Username, password and refresh token are added to the form only when given.
                var form = new Dictionary<string, string> { { "grant_type", grantType }, { "scope", scope } };
                if (username != null) form["username"] = username;
                if (password != null) form["password"] = password;
                if (refreshToken != null) form["refresh_token"] = refreshToken;
                // Posts the form-encoded grant to /login/ followed by the resource name.
                return (JsonObject)Answer(Http.PostAsync(_url + "/login/" + resource, new FormUrlEncodedContent(form)).GetAwaiter().GetResult());
            }

            private JsonNode Send(HttpMethod method, string path, JsonObject body)
            {
                var request = new HttpRequestMessage(method, _url + path);
                if (body != null)
                {
                    // Bodies go as UTF-8 JSON; GETs are sent without content.
                    request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
                }
                return Answer(Http.SendAsync(request).GetAwaiter().GetResult());
            }

            private static JsonNode Answer(HttpResponseMessage response)
            {
                // Any non-success status fails the test with the response body as its message;
                // otherwise the body is parsed as JSON.
                string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                Assert.True(response.IsSuccessStatusCode, text);
                return JsonNode.Parse(text);
            }
        }
    }
}
