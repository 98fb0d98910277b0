/*
 * Walks the new-player tutorial through a hosted session and checks its bubble text, its HUD hints
 * and the state CIGTutorialManager reports. The helpers enter the game, buy and place a building,
 * or lay a road, and each ends with a wait long enough for the tutorial's next pass before the
 * screen is read. The tests cover the full run from house to finished, quitting for good, and
 * reloading a saved step, including a stored step number the saved range does not cover.
 */
using IXBERO.Storage;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        private const string BuildHouseText = "TutorialBubble/Text: Your city needs citizens. Tap the shop and build a house!";
        private const string RoadText = "TutorialBubble/Text: Connect your buildings with a road.";

        private static CIGEnums.CIGTutorialState State
        {
            get { return CIGTutorialManager.Instance.State; }
        }

        /// <summary>Enters the game and waits for the tutorial's first pass (a second after the map has hidden).</summary>
        private static string EnterTheTutorial(GameHost game)
        {
            GameSteps.EnterGame(game);
            // Two seconds is enough for the map to hide and the tutorial to make its first pass.
            game.Run("wait 2");
            return game.Show();
        }

        /// <summary>Buys a building from the shop's tab and places it at the cell, then waits for the tutorial's next pass.</summary>
        private static string Build(GameHost game, string tab, string building, string cell)
        {
            game.Run("click ShopButton");
            game.Run("click " + tab);
            game.Run("click BuildingShopItem:" + building);
            game.Run("click GreenButton");
            game.Run("drag " + cell);
            game.Run("click FinishButton");
            // 2.2 seconds leaves time for the tutorial pass that follows the build, so the
            // returned screen already shows the next step.
            game.Run("wait 2.2");
            return game.Show();
        }

        private static string BuildRoad(GameHost game)
        {
            game.Run("click RoadsButton");
            // The two tapped cells form the road that the tutorial's Road step waits for.
            game.Run("tap 15 13");
            game.Run("tap 14 13");
            game.Run("click ConfirmButton");
            game.Run("wait 2.2");
            return game.Show();
        }

        [Fact]
        public void ANewGameWalksThroughTheStepsAsItsBuildingsAppear()
        {
            using (GameHost game = new GameHost())
            {
                string screen = EnterTheTutorial(game);
                Assert.Contains(BuildHouseText, screen);
                Assert.Contains("button Canvas/HUD/QuitTutorialButton", screen);
                Assert.Contains("text Canvas/HUD/Arrow/Sign", screen);

                game.Run("click ShopButton");
                screen = game.Show();
                Assert.Contains("TutorialBubble/Text: Pick a house and place it on the grass.", screen);
                Assert.Contains("text Canvas/TutorialMask/Hole/Sign", screen);
                game.Run("click CloseButton");
                // Closing the shop also removes the tutorial mask that highlighted it.
                Assert.DoesNotContain("TutorialMask", game.Show());

                screen = Build(game, "ResidentialTabButton", "House", "15 15");
                Assert.Equal(CIGEnums.CIGTutorialState.Road, State);
                Assert.Contains(RoadText, screen);

                screen = BuildRoad(game);
                Assert.Equal(CIGEnums.CIGTutorialState.BuildCommercial, State);
                Assert.Contains("TutorialBubble/Text: Your citizens need jobs. Build a commercial building!", screen);

                screen = Build(game, "CommercialTabButton", "Shop", "13 16");
                Assert.Equal(CIGEnums.CIGTutorialState.BuildCommunity, State);
                Assert.Contains("TutorialBubble/Text: Community buildings make your citizens happy", screen);

                screen = Build(game, "CommunityTabButton", "Park", "17 16");
                // The closing message shows first; only after another two seconds does the state
                // become Finished and the quit button go away.
                Assert.Contains("TutorialBubble/Text: Well done, Mayor! Your city is off to a great start.", screen);
                game.Run("wait 2");
                Assert.Equal(CIGEnums.CIGTutorialState.Finished, State);
                Assert.DoesNotContain("QuitTutorialButton", game.Show());
            }
        }

        [Fact]
        public void TheQuitButtonEndsTheTutorialForGood()
        {
            using (GameHost game = new GameHost())
            {
                Assert.Contains("TutorialBubble", EnterTheTutorial(game));
                game.Run("click QuitTutorialButton");

                // Quitting sets the manager to finished at once and removes the bubble, the arrow
                // and the quit button.
                Assert.True(CIGTutorialManager.Instance.IsFinished);
                string quit = game.Show();
                Assert.DoesNotContain("QuitTutorialButton", quit);
                Assert.DoesNotContain("TutorialBubble", quit);
                Assert.DoesNotContain("HUD/Arrow", quit);
                game.Restart();
                string screen = EnterTheTutorial(game);
                // The finished state is saved, so a new session shows no tutorial.
                Assert.True(CIGTutorialManager.Instance.IsFinished);
                Assert.DoesNotContain("TutorialBubble", screen);
                Assert.DoesNotContain("QuitTutorialButton", screen);
            }
        }

        [Fact]
        public void TheStepSurvivesARestartAndAStepBeyondTheSavedRangeIsFoundFromTheBuildings()
        {
            using (GameHost game = new GameHost())
            {
                EnterTheTutorial(game);
                // After the house is built the state is Road, and the restart below checks that
                // this step is reloaded.
                Build(game, "ResidentialTabButton", "House", "15 15");

                game.Restart();
                Assert.Contains(RoadText, EnterTheTutorial(game));

                // BuildCommunity (7) was added after the saved range 0..6: it reloads as Welcome and
                // the checks walk on to the step the buildings show (a house without a road).
                Storage.Get(StorageLifecycle.Game).GetDictionary("CIGTutorialManager")["tutorialState"] = (int)CIGEnums.CIGTutorialState.BuildCommunity;
                game.Restart();
                Assert.Contains(RoadText, EnterTheTutorial(game));
                Assert.Equal(CIGEnums.CIGTutorialState.Road, State);
            }
        }
    }
}
