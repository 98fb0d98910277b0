/*
 * Checks what a fresh start shows in the Loading scene before any play. It covers the buttons and
 * friend code, link and back-key handling, the show counter, saving on pause and quit, and what
 * analytics receives on a first run. Each test reads the show text, the captured console, or
 * storage in the host's own folder.
 */
using System.Collections.Generic;
using System.IO;
using CIG;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBERO.Storage;
using LanvoRix.Tracking;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LoadingSceneTests
    {
        [Fact]
        public void StartShowsFriendCodeFromPlayerStorageAndThePlayButton()
        {
            using (GameHost game = new GameHost())
            {
                string screen = game.Show();
                Assert.Contains("scene Loading", screen);
                Assert.Contains("button LoadingScreen/PlayButton", screen);
                Assert.DoesNotContain("LoadingScreen/FriendCode", screen);
                Assert.DoesNotContain("TwitterButton", screen);
                Assert.True(ServiceLocator.WasRegistered<IScheduler>());
                // A fresh start already leaves the migrator version at 2 in Forever storage.
                Assert.Equal(2, Storage.Get(StorageLifecycle.Forever).Root["MigratorDataVersion"]);

                Storage.Get(StorageLifecycle.Player).Root["userKey"] = "K7Q2";
                // SaveAll writes the key to the folder so the restart reads it back. Without a
                // userKey, no friend code line is shown.
                Storage.SaveAll();
                game.Restart();

                Assert.Contains("text LoadingScreen/FriendCode: Your friend code: K7Q2", game.Show());
            }
        }

        [Fact]
        public void PlayHidesTheButtonSavesAndLoadsTheGameSceneOnce()
        {
            using (GameHost game = new GameHost())
            {
                int loads = 0;
                // Counting scene loads proves that the second click starts no second load.
                UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => loads++;
                CIGLoadingScreen screen = Object.FindObjectOfType<CIGLoadingScreen>();

                screen.OnPlayClick();
                screen.OnPlayClick();
                // Loading stays in progress until Settle lets it finish.
                Assert.True(Loader.IsLoading);
                game.Session.Settle();

                Assert.Equal(1, loads);
                Assert.False(Loader.IsLoading);
                Assert.Contains("scene Game", game.Show());
                // Play also saves player storage to the folder.
                Assert.True(File.Exists(Path.Combine(game.DataDir, "Storage_Player.json")));
                Assert.True(ServiceLocator.WasRegistered<Scheduler>());
                Assert.True(ServiceLocator.WasRegistered<CIGInterestingEventFlagging>());
            }
        }

        [Fact]
        public void LinkButtonsPrintTheirAddresses()
        {
            using (GameHost game = new GameHost())
            using (ConsoleCapture console = new ConsoleCapture())
            {
                game.Run("click FacebookLink");
                game.Run("click SiteLink");
                game.Run("click TermsLink");
                game.Run("click PrivacyLink");

                // Each link prints an [OpenURL] line with its address.
                Assert.Contains("[OpenURL] https://www.facebook.com/ExampleStudioGames/", console.Text);
                Assert.Contains("[OpenURL] http://www.studio.example/", console.Text);
                Assert.Contains("[OpenURL] https://www.studio.example/terms-of-service/", console.Text);
                Assert.Contains("[OpenURL] http://www.studio.example/privacy-policy/", console.Text);
            }
        }

        [Fact]
        public void BackKeyReachesTheChannelSdkExit()
        {
            using (GameHost game = new GameHost())
            using (ConsoleCapture console = new ConsoleCapture())
            {
                // The Escape key reaches the exit hook, which logs the line checked below.
                game.Run("key Escape");

                Assert.Contains("[YCoolSDK] OnExit", console.Text);
            }
        }

        [Fact]
        public void ShowCountGoesUpOncePerStartAndSurvivesARestart()
        {
            using (GameHost game = new GameHost())
            {
                // The count is kept in player storage, so the value from the first start is read
                // back and raised by the restart.
                Assert.Equal(1, ShowCount());
                game.Restart();
                Assert.Equal(2, ShowCount());
            }
        }

        [Fact]
        public void PauseAndQuitSaveAllStorage()
        {
            using (GameHost game = new GameHost())
            {
                string player = Path.Combine(game.DataDir, "Storage_Player.json");
                Storage.Get(StorageLifecycle.Player).Root["paused"] = true;
                game.Run("pause");
                Assert.Contains("paused", File.ReadAllText(player));

                // Quit saves again after the pause, so the second marker also reaches the file.
                Storage.Get(StorageLifecycle.Player).Root["quit"] = 1L;
                game.Run("quit");
                Assert.Contains("quit", File.ReadAllText(player));
            }
        }

        [Fact]
        public void FirstRunSendsNothingAndTheLoadingScreenViewReachesGoogleAnalytics()
        {
            List<string> sent = new List<string>();
            // Capture begins before the host, so output from the first start is included. The hook
            // installs the recording bindings after the static reset and before the session, so
            // every call from the session is recorded.
            using (ConsoleCapture console = new ConsoleCapture())
            using (GameHost game = new GameHost(() => RecordingBindings.Install(sent)))
            {
                // The only analytics call of a first run is the Loadingscreen view.
                Assert.Equal(new[] { "GoogleAnalyticsSendView Loadingscreen" }, sent.FindAll(c => c.StartsWith("GoogleAnalytics")));
                Assert.DoesNotContain("[Adjust]", console.Text);
            }
        }

        private static int ShowCount()
        {
            Dictionary<string, object> record = (Dictionary<string, object>)Storage.Get(StorageLifecycle.Player).Root["LoadingScreen"];
            // The counter is stored as an int under this key in the LoadingScreen record.
            return (int)record["LoadingSceenShowCount"];
        }
    }
}
