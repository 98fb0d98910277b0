/*
 * Tests the world map, other islands, harbour unlocks, visiting other players and likes, in a
 * hosted session and, where the server side matters, against a CloudServerFixture. Each island has
 * its own grid record in game storage, so the tests place hedges on one island and check that they
 * appear only there. Visits go through WorldMapController with a leaderboard entry for an install
 * uuid, and they load the other player's islands read-only. Likes are kept in Forever-lifecycle
 * storage as player keys with a vote time in seconds, which the vote tests fill in by hand. Small
 * helpers drive the shop, the map, account creation and the server's HTTP endpoints.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;
using IXBERO.Cloud;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBERO.Storage;
using LanvoRix;
using Xunit;

namespace Game.Tests
{
    /// <summary>World map, other islands, unlock buildings, visiting and likes (issue 9).</summary>
    public class WorldMapTests
    {
        /// <summary>
        /// Indexed by (int)island, so the order must follow the Island enum, starting with
        /// GoneGreenlands at 0.
        /// </summary>
        private static readonly string[] IslandNames = { "Gone Greenlands", "Bounty Breeze", "Desert Shore", "Jungle Slush", "Rough Rocks", "Lagoon Atoll" };

        #region Jobs

        [Fact]
        public void TheMapHasAButtonPerIslandAndChoosingAnUnlockedOneLoadsItWithItsOwnGridAndSave()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                PlaceHedge(game, 17, 12);
                // The island is unlocked directly in the game state, so this test covers map
                // navigation without the harbour purchase.
                GameSteps.GameState.SetIslandUnlocked(Island.BountyBreeze);
                List<bool> shown = new List<bool>();
                // Records each visibility change, so the test can check that the map was shown
                // once and hidden once.
                SingletonMonobehaviour<WorldMapController>.Instance.WorldMapVisibilityEvent += (visible, visiting) => shown.Add(visible);

                game.Run("click WorldMapButton");
                game.Run("wait 1");
                string map = game.Show();
                foreach (Island island in new[] { Island.GoneGreenlands, Island.BountyBreeze, Island.DesertShore, Island.JungleSlush, Island.RoughRocks, Island.LagoonAtoll })
                {
                    Assert.Contains("text Canvas/WorldMap/" + island + "Button/Name: " + IslandNames[(int)island], map);
                }

                game.Run("click BountyBreezeButton");
                game.Run("wait 1");
                string screen = game.Show();
                Assert.Contains("island BountyBreeze 30x30 cells, view on", screen);
                Assert.Contains("tile HarbourToGoneGreenlands at (2,15)", screen);
                // The hedge placed on the home island must not appear on Bounty Breeze, which
                // loads its own grid.
                Assert.DoesNotContain("Hedge", screen);
                Assert.DoesNotContain("WorldMap/", screen);
                Assert.DoesNotContain("Spinner", screen);
                Assert.Equal(new[] { true, false }, shown);
                PlaceHedge(game, 12, 12);

                game.Run("click WorldMapButton");
                game.Run("wait 1");
                game.Run("click GoneGreenlandsButton");
                game.Run("wait 1");
                screen = game.Show();
                Assert.Contains("island GoneGreenlands 30x30 cells, view on", screen);
                Assert.Contains("tile Hedge at (17,12)", screen);
                Assert.DoesNotContain("(12,12) cells", screen);
                // The hedge placed on Bounty Breeze is saved under that island's own grid record,
                // keyed by its cell.
                Assert.Equal("Hedge", Record("BountyBreezeGrid")["12,12"]);
                Assert.Equal(Island.GoneGreenlands, SingletonMonobehaviour<CIGIslandsManager>.Instance.CurrentIsland);
            }
        }

        [Fact]
        public void AHarbourActivatedForGoldUnlocksItsIslandAndConnectionWithTransportAndAVehicle()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                OpenMapAndChoose(game, "BountyBreezeButton");
                Assert.Contains("GenericPopup/Window/Body: To unlock Bounty Breeze, build the Harbour to Bounty Breeze on Gone Greenlands.", game.Show());
                game.Run("click GenericPopup/Window/CloseButton");
                game.Run("click GoneGreenlandsButton");
                game.Run("wait 1");
                ExpansionTests.AwayFromTheClockTick();
                game.Run("tap 25 15");
                // Tapping 25 15 and buying with gold buys the expansion the harbour stands on; the
                // 50 gold earned next pays for activating the harbour.
                game.Run("click BuyWithGoldButton");
                GameSteps.GameState.EarnCurrencies(GameSteps.Gold(50), null);
                decimal gold = GameSteps.GameState.Balance.GetValue("Gold");
                game.Run("tap 28 15");
                Assert.Contains("UnlockBuildingPopup/Window/Info: Unlocks Bounty Breeze", game.Show());
                game.Run("click UpgradeImmediatelyButton");

                // Activating the harbour costs exactly 50 gold, measured from the balance taken
                // just before.
                Assert.Equal(gold - 50, GameSteps.GameState.Balance.GetValue("Gold"));
                Assert.True(GameSteps.GameState.IsIslandUnlocked(Island.BountyBreeze));
                Assert.Contains("GoneGreenlands>BountyBreeze", GameSteps.GameState.GetValue<List<object>>(CIGGameState.UnlockedConnectionsKey, null));
                // The unlock also records the connection between the two islands, sets the
                // island's Transport to 50 and spawns one vehicle.
                Assert.Equal(50, IsometricIsland.Current.GetComponent<IslandState>().Transport);
                Assert.Single(UnityEngine.Object.FindObjectsOfType<PathFollowingVehicle>());
                Assert.Contains("tile HarbourToBountyBreeze at (28,15) cells (27,14)-(28,15) size 2x2 level 1", game.Show());
                game.Run("tap 28 15");
                Assert.Contains("GoToIslandButton/Text: Go to Island", game.Show());
                game.Run("click UnlockBuildingPopup/Window/CloseButton");

                OpenMapAndChoose(game, "BountyBreezeButton");
                game.Run("wait 1");
                Assert.Contains("island BountyBreeze 30x30 cells, view on", game.Show());
            }
        }

        [Fact]
        public void AVisitFromALeaderboardEntryShowsTheOtherPlayersIslandsReadOnlyAndHomeReturns()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            {
                // bob is set up in a separate session first, so that his island and his
                // leaderboard score are on the server before ann looks.
                string bob = PlayerWithAHedge("bob");
                using (GameHost ann = new GameHost())
                {
                    GameSteps.EnterGame(ann);
                    ann.Run("click LeaderboardsButton");
                    ann.Run("click VisitButton");
                    string screen = ann.Show();
                    Assert.Contains("text Canvas/VisitingBar/PlayerName: bob", screen);
                    Assert.Contains("island GoneGreenlands (visiting) 30x30 cells", screen);
                    // A visited building is shown as a ReadOnlyWrapper in the hedge's cells, and
                    // the shop button is hidden.
                    Assert.Contains("tile ReadOnlyWrapper at (17,12) cells (16,12)-(17,12) size 2x1", screen);
                    Assert.DoesNotContain("HUD/Buttons/ShopButton", screen);
                    Assert.True(SingletonMonobehaviour<CIGIslandsManager>.Instance.VisitingIslandLoaded);
                    Assert.Equal(bob, SingletonMonobehaviour<CIGIslandsManager>.Instance.CurrentVisitingUuid);

                    OpenMapAndChoose(ann, "GoneGreenlandsButton");
                    ann.Run("wait 1");
                    Assert.Contains("island GoneGreenlands (visiting) 30x30 cells, view on", ann.Show());

                    ann.Run("click WorldMapButton");
                    ann.Run("wait 1");
                    ann.Run("click HomeButton");
                    ann.Run("wait 1");
                    screen = ann.Show();
                    Assert.Contains("island GoneGreenlands 30x30 cells, view on", screen);
                    Assert.DoesNotContain("(visiting)", screen);
                    Assert.DoesNotContain("VisitingBar", screen);
                    Assert.DoesNotContain("Canvas/WorldMap/", screen);
                    Assert.DoesNotContain("Spinner", screen);
                    // After going home the hedge from bob's island at (17,12) is gone, and the
                    // normal HUD is back.
                    Assert.DoesNotContain("(17,12)", screen);
                    Assert.Contains("button Canvas/HUD/Buttons/ShopButton", screen);
                }
            }
        }

        [Fact]
        public void ALikeWhileVisitingIsCountedAndSentAndTheButtonShowsTheVotesLeft()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            {
                string bob = PlayerWithAHedge("bob");
                using (GameHost ann = new GameHost())
                {
                    GameSteps.EnterGame(ann);
                    ann.Run("click SocialButton");
                    CreateAccount(ann, "ann");
                    ann.Run("click QuanoTroMenuPopup/Window/CloseButton");
                    ann.Run("click LeaderboardsButton");
                    ann.Run("click VisitButton");
                    string screen = ann.Show();
                    Assert.Contains("button Canvas/VisitingBar/LikeButton\n", screen);
                    // A logged-in player starts with 10 votes; after liking, the button greys and
                    // the count drops to 9.
                    Assert.Contains("LikeButton/VotesLeft: 10", screen);

                    ann.Run("click LikeButton");
                    screen = ann.Show();
                    Assert.Contains("button Canvas/VisitingBar/LikeButton (not interactable)", screen);
                    Assert.Contains("LikeButton/VotesLeft: 9", screen);
                    Assert.True(LikeRegistrar.HaveVotedFor(bob));
                    // The like is also sent to the server, where bob's leaderboard row now shows
                    // one vote.
                    Assert.Equal(1, (int)BoardRow(cloud, "bob")["votes"]);
                }
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void AnUnlockBuildingOnALockedBlockCannotBeActivatedAndAnUnlockedIslandStaysUnlockedAfterARestart()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                GameSteps.GameState.EarnCurrencies(GameSteps.Gold(100), null);
                game.Run("tap 28 15");
                game.Run("click UpgradeImmediatelyButton");
                Assert.Contains("GenericPopup/Window/Body: To activate this building: / Buy the expansion this building stands on.", game.Show());
                Assert.False(GameSteps.GameState.IsIslandUnlocked(Island.BountyBreeze));
                // The refusal leaves the island locked and charges nothing: the 20 starting gold
                // plus the 100 earned is still 120.
                Assert.Equal(120m, GameSteps.GameState.Balance.GetValue("Gold"));
                game.Run("click GenericPopup/Window/CloseButton");
                game.Run("click UnlockBuildingPopup/Window/CloseButton");

                // Buying the expansion first lets the same activation succeed, and the restart
                // then checks that the unlock and the vehicle are restored from the save.
                game.Run("tap 25 15");
                game.Run("click BuyWithGoldButton");
                game.Run("tap 28 15");
                game.Run("click UpgradeImmediatelyButton");
                game.Restart();
                Enter(game);

                Assert.True(GameSteps.GameState.IsIslandUnlocked(Island.BountyBreeze));
                Assert.Contains("tile HarbourToBountyBreeze at (28,15) cells (27,14)-(28,15) size 2x2 level 1", game.Show());
                Assert.Single(UnityEngine.Object.FindObjectsOfType<PathFollowingVehicle>());
            }
        }

        [Fact]
        public void AnIslandThisBuildLacksIsComingSoon()
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                OpenMapAndChoose(game, "DesertShoreButton");
                Assert.Contains("GenericPopup/Window/Body: Coming soon!", game.Show());
                // Choosing an island this build lacks only shows the popup; the current island
                // does not change.
                Assert.Equal(Island.GoneGreenlands, SingletonMonobehaviour<CIGIslandsManager>.Instance.CurrentIsland);
            }
        }

        [Fact]
        public void TheIslandsAreSentOnlyOnceTheInstallIsRegisteredAndAPlayerWhoSentNoneCannotBeVisited()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // With no server running, the install is never registered, so the islands are not
                // sent.
                Assert.False(SingletonMonobehaviour<CIGVisitingIslandsManager>.Instance.IslandIsSent());
            }
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                Assert.True(SingletonMonobehaviour<CIGVisitingIslandsManager>.Instance.IslandIsSent());
                JsonObject islands = Get(cloud, "/gamestates/" + Services.GetInstallUuid() + "/islands").AsObject();
                // A new game's home grid already holds the Bounty Breeze harbour at (28,15), and
                // Bounty Breeze itself is sent empty.
                Assert.Equal("HarbourToBountyBreeze", (string)islands["GoneGreenlands"]["Grid"]["28,15"]);
                Assert.Empty(islands["BountyBreeze"].AsObject());

                // nobody has sent no islands, so the visit finds no data and the session stays at
                // home.
                Visit(game, "nobody");
                Assert.False(SingletonMonobehaviour<CIGVisitingIslandsManager>.Instance.VisitingIslandDataAvaible(Island.GoneGreenlands, "nobody"));
                Assert.DoesNotContain("(visiting)", game.Show());
            }
        }

        [Fact]
        public void AReadOnlyIslandRefusesEditsAndKeepsTheOwnSaveApart()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            {
                Enter(game);
                PlaceHedge(game, 17, 12);
                // The restart makes the session after placing the hedge send the island, so the
                // visit to the player's own uuid below finds the hedge.
                game.Restart();
                Enter(game);
                string own = Storage.Get(StorageLifecycle.Game).Root["GoneGreenlandsGrid"].ToString();
                int ownTiles = Record("GoneGreenlandsGrid").Count;

                Visit(game, Services.GetInstallUuid());
                Assert.Contains("tile ReadOnlyWrapper at (17,12)", game.Show());
                Assert.True(IsometricIsland.Current.grid.readOnlyGrid);
                game.Run("tap 28 15");
                game.Run("tap 17 12");
                game.Run("tap 15 5");
                string screen = game.Show();
                // Taps on the harbour, the hedge and an expansion cell open no popup and show no
                // buy sign, because the grid is read-only.
                Assert.DoesNotContain("popup ", screen);
                Assert.DoesNotContain("buy sign", screen);

                // Serializing the visited grid writes to the VisitingGoneGreenlandsGrid record;
                // the player's own record keeps its tile count and its exact contents.
                IsometricIsland.Current.grid.serializing.Serialize();
                Assert.Equal(ownTiles, Record("VisitingGoneGreenlandsGrid").Count);
                Assert.Equal(ownTiles, Record("GoneGreenlandsGrid").Count);
                Assert.Equal(own, Storage.Get(StorageLifecycle.Game).Root["GoneGreenlandsGrid"].ToString());
            }
        }

        [Fact]
        public void VotesAreTenADayOnePerPlayerAndNeedALogin()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                Visit(game, "carol");
                // Before logging in the like button is greyed, so votes need an account.
                Assert.Contains("button Canvas/VisitingBar/LikeButton (not interactable)", game.Show());
                game.Run("click HomeButton");
                game.Run("click SocialButton");
                CreateAccount(game, "ann");
                game.Run("click QuanoTroMenuPopup/Window/CloseButton");

                Dictionary<string, object> likes = Storage.Get(StorageLifecycle.Forever).GetDictionary("LikeRegistrar");
                // Nine votes cast an hour ago count toward today's ten, while the entry 86,401
                // seconds old is over a day and does not count, leaving one vote.
                for (int i = 0; i < 9; i++)
                {
                    likes["player" + i] = Timing.UtcNow - 3600.0;
                }
                likes["yesterday"] = Timing.UtcNow - 86401.0;
                Visit(game, "carol");
                Assert.Contains("LikeButton/VotesLeft: 1", game.Show());
                game.Run("click LikeButton");
                Assert.Contains("LikeButton/VotesLeft: 0", game.Show());
                // Casting a vote also drops the entry older than a day.
                Assert.False(likes.ContainsKey("yesterday"));

                game.Run("click HomeButton");
                Visit(game, "dave");
                // With all ten votes used, the button is greyed and a click records nothing for
                // dave.
                Assert.Contains("button Canvas/VisitingBar/LikeButton (not interactable)", game.Show());
                game.Run("click LikeButton");
                Assert.False(LikeRegistrar.HaveVotedFor("dave"));

                // Removing one recent vote frees a slot, but carol already has a vote today, so
                // her button stays greyed: one vote per player.
                likes.Remove("player0");
                game.Run("click HomeButton");
                Visit(game, "carol");
                Assert.Contains("button Canvas/VisitingBar/LikeButton (not interactable)", game.Show());
            }
        }

        #endregion

        private static CIGQuanoTroServices Services
        {
            get { return SingletonMonobehaviour<CIGQuanoTroServices>.Instance; }
        }

        /// <summary>
        /// Enters the game and quits the tutorial, so its bubbles and mask do not get in the way of
        /// the map tests.
        /// </summary>
        private static void Enter(GameHost game)
        {
            GameSteps.EnterGame(game);
            game.Run("click QuitTutorialButton");
        }

        /// <summary>
        /// u and v are the cell the hedge is dragged to before FinishButton places it.
        /// </summary>
        private static void PlaceHedge(GameHost game, int u, int v)
        {
            game.Run("click ShopButton");
            game.Run("click DecorationTabButton");
            game.Run("click BuildingShopItem:Hedge");
            game.Run("click BuildingPopup/Window/GreenButton");
            game.Run("drag " + u + " " + v);
            game.Run("click FinishButton");
        }

        private static void OpenMapAndChoose(GameHost game, string islandButton)
        {
            game.Run("click WorldMapButton");
            game.Run("wait 1");
            game.Run("click " + islandButton);
        }

        /// <summary>
        /// Casts the named game-storage record to a dictionary; grid records map a cell key such as
        /// 12,12 to a building name.
        /// </summary>
        private static Dictionary<string, object> Record(string key)
        {
            return (Dictionary<string, object>)Storage.Get(StorageLifecycle.Game).Root[key];
        }

        private static void CreateAccount(GameHost game, string name)
        {
            game.Run("click YouButton");
            game.Run("click CreateAccountButton");
            game.Run("type SSPCreatePopup/Window/UsernameField " + name);
            game.Run("type SSPCreatePopup/Window/PasswordField secret1");
            game.Run("click CreateButton");
        }

        /// <summary>A player with an account whose island has a hedge at (17,12), sent in the session after it was built, with a score on the leaderboard; the install's uuid.</summary>
        private static string PlayerWithAHedge(string name)
        {
            using (GameHost game = new GameHost())
            {
                Enter(game);
                PlaceHedge(game, 17, 12);
                game.Restart();
                game.Run("click PlayButton");
                game.Run("click SocialButton");
                CreateAccount(game, name);
                game.Run("click QuanoTroMenuPopup/Window/CloseButton");
                game.Run("click LeaderboardsButton");
                Assert.True(SingletonMonobehaviour<CIGVisitingIslandsManager>.Instance.IslandIsSent());
                return Services.GetInstallUuid();
            }
        }

        /// <summary>What a leaderboard row's visit button does, for an install that need not be on the board.</summary>
        private static void Visit(GameHost game, string installUuid)
        {
            // The entry uses the uuid as both its first and second argument, so an install with no
            // board row can still be visited; the half-second wait lets the visit load.
            SingletonMonobehaviour<WorldMapController>.Instance.SetWorldMapInVisitingMode(new LeaderboardEntry(installUuid, installUuid, 1, 0, 0, 0, 0, true));
            game.Run("wait 0.5");
        }

        /// <summary>
        /// Returns the first row of that board whose username matches, or null if there is none.
        /// </summary>
        private static JsonNode BoardRow(CloudServerFixture cloud, string name)
        {
            foreach (JsonNode row in Get(cloud, "/leaderboards/boards/cig3free/1").AsArray())
            {
                if ((string)row["username"] == name)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Blocks on the request and parses the body as JSON; the HttpClient is disposed after each
        /// call.
        /// </summary>
        private static JsonNode Get(CloudServerFixture cloud, string path)
        {
            using (HttpClient http = new HttpClient())
            {
                return JsonNode.Parse(http.GetStringAsync(cloud.Url + path).GetAwaiter().GetResult());
            }
        }
    }
}
