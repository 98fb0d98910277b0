/*
 * Exercises the quest goal tree, daily quests, the daily login reward and the rating prompt by
 * driving a GameHost through clicks, waits and restarts, then checking the shown screen, saved
 * storage and the tree. The static properties look up their singletons again on every access, so
 * no test keeps a reference from before a Restart. Several tests write saved values such as days
 * and indices into storage before a restart, so the next start treats them as loaded state. The
 * helpers build goals on the live tree, take a player to level 2, and advance both the game clock
 * and frame time for the rating flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.DependencyTree;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class QuestTests
    {
        /// <summary>
        /// Full class name passed to AddGoal as className, so goals made here are of the same class
        /// as the data-loaded quest goals checked in the first test.
        /// </summary>
        private const string QuestStates = "Engine.DependencyTree.GameStatsDependency";

        private static DependencyTree Tree
        {
            get { return DependencyTree.Instance; }
        }

        private static CIGGameStats Stats
        {
            get { return SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>(); }
        }

        private static CIGDailyQuestManager DailyQuests
        {
            get { return CIGDailyQuestManager.Instance; }
        }

        private static Dictionary<string, object> GameRoot
        {
            get { return Storage.Get(StorageLifecycle.Game).Root; }
        }

        /// <summary>
        /// Lists the identifiers of the active daily quests in the manager's order; callers sort
        /// them or use Distinct before comparing.
        /// </summary>
        private static List<string> ActiveDailyQuestIds()
        {
            List<string> ids = new List<string>();
            for (int i = 0; i < DailyQuests.ActiveQuestsAmount; i++)
            {
                ids.Add(DailyQuests.GetActiveQuestAt(i).Identifier);
            }
            return ids;
        }

        /// <summary>A goal made on the running tree, as the XML would make it.</summary>
        private static Dependency AddGoal(string id, string className, params string[] properties)
        {
            // Properties come as alternating key/value pairs, so callers must pass an even count;
            // a trailing key with no value makes properties[i + 1] throw IndexOutOfRangeException,
            // and a repeated key keeps its last value.
            Dictionary<string, string> values = new Dictionary<string, string>();
            for (int i = 0; i < properties.Length; i += 2)
            {
                values[properties[i]] = properties[i + 1];
            }
            // Creation and attaching to Root both happen between BeginMutating and EndMutating, so
            // the goal is in the tree before any stat change reaches it.
            Tree.BeginMutating();
            Dependency goal = Tree.CreateDependency(id, values, className);
            Tree.Root.AddChild(goal);
            Tree.EndMutating();
            return goal;
        }

        /// <summary>Level 2 with its reward paid, so the next start offers the daily reward.</summary>
        private static void ReachLevelTwoAndRestart(GameHost game)
        {
            // The 20 XP is earned first and the level-up reward is paid before the restart, so the
            // new start sees a level 2 player with nothing left to pay out.
            GameSteps.GameState.EarnCurrencies(new Currencies("XP", 20), null);
            GameSteps.GameState.GiveLevelUpReward();
            game.Restart();
            GameSteps.EnterGame(game);
        }

        /// <summary>
        /// Returns the live saved dictionary, so values written to it (DayIndex, LastCollectedDay)
        /// are what the next start reads after game.Restart().
        /// </summary>
        private static Dictionary<string, object> DailyRewardState
        {
            get { return Storage.Get(StorageLifecycle.Game).GetDictionary("DailyRewardsManager"); }
        }

        /// <summary>
        /// Cast to the concrete manager so tests can read and set UserInterestingForReview and read
        /// UserHasReviewed.
        /// </summary>
        private static RatingRequestManager Rating
        {
            get { return (RatingRequestManager)ServiceLocator.Find<IRatingRequestManager>(); }
        }

        /// <summary>
        /// A player whose web service pull brought a new attribution token levels up a minute
        /// into the session and closes the level-up popup.
        /// </summary>
        private static void LevelUpAsAPlayerWorthAsking(GameHost game)
        {
            // The flag must already be set when the game is entered, before any of the steps below
            // run.
            Assert.True(Rating.UserInterestingForReview);
            // A minute of engine time passes before the 20 XP, so the level-up lands a minute into
            // the session.
            EngineLoop.Skip(60f);
            GameSteps.GameState.EarnCurrencies(new Currencies("XP", 20), null);
            game.Run("click Canvas/LevelUpPopup/Window/CloseButton");
        }

        /// <summary>The flagging's delay (game clock) and the manager's wait (frames) pass.</summary>
        private static string PassTheRatingDelays(GameHost game)
        {
            // Moves the saved BaseTime 11 seconds forward in ticks: 11 × 10,000,000 = 110,000,000
            // ticks are added to the stored long, which starts at 0 if the key is missing.
            Dictionary<string, object> timing = Storage.Get(StorageLifecycle.Game).GetDictionary("Timing");
            timing["BaseTime"] = timing.GetLong("BaseTime", 0L) + 11L * TimeSpan.TicksPerSecond;
            // Frames run around the 8 s engine skip so that both the clock-based delay and the
            // frame-based wait can finish before the screen is read.
            game.Run("wait 0.2");
            EngineLoop.Skip(8f);
            game.Run("wait 0.2");
            return game.Show();
        }

        /// <summary>Where the quest row with this description has its description and claim button.</summary>
        private static Vector3[] RowLayout(string description)
        {
            // Single throws unless exactly one QuestItem has this description text, so two rows
            // with the same text fail the test here.
            QuestItem row = UnityEngine.Object.FindObjectsOfType<QuestItem>().Single(item => item.transform.Find("Description").GetComponent<UnityEngine.UI.Text>().text == description);
            return new[] { row.transform.Find("Description").localPosition, row.transform.Find("ClaimRewardButton").localPosition };
        }

        [Fact]
        public void GoalTreeLoadsFromTheDataAndGoalsFollowTheStateAcrossARestart()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // The loaded data gives 4 children under quests and 7 under daily_quests.
                Assert.Equal(4, Tree["quests"].Children.Count);
                Assert.Equal(7, Tree["daily_quests"].Children.Count);
                Assert.IsType<GameStatsDependency>(Tree["quest_expansions_1"]);
                Assert.False(Tree["quest_expansions_1"].IsAchieved);

                // One purchase meets the first expansion goal but not its parent quest_expansions.
                Stats.AddNumberOfExpansionsPurchased(1);
                Assert.True(Tree["quest_expansions_1"].IsAchieved);
                Assert.False(Tree["quest_expansions"].IsAchieved);
                // RewardClaimed is set directly, so no reward flow runs; the restart checks that
                // achievement, the claim and the progress of the next goal (1 of 5) are kept.
                Tree["quest_expansions_1"].RewardClaimed = true;

                game.Restart();
                GameSteps.EnterGame(game);
                Assert.True(Tree["quest_expansions_1"].IsAchieved);
                Assert.True(Tree["quest_expansions_1"].RewardClaimed);
                Assert.Equal(1, Tree["quest_expansions_5"].ProgressValue);
                // With the first goal claimed, the rewards panel shows the five-expansion goal and
                // its progress instead.
                game.Run("click RewardsButton");
                string screen = game.Show();
                Assert.Contains("Description: Buy 5 expansions", screen);
                Assert.Contains("Progress: 1 / 5", screen);
            }
        }

        [Fact]
        public void ClaimingAnAchievedQuestPaysItsRewardWithAPlingAndMarksItClaimed()
        {
            using (ConsoleCapture console = new ConsoleCapture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                Stats.AddNumberOfExpansionsPurchased(1);
                game.Run("click RewardsButton");
                string screen = game.Show();
                Assert.Contains("Description: Buy 1 expansion", screen);
                Assert.Contains("ClaimRewardButton/Text: Collect", screen);
                // An achieved quest shows two claim buttons: the plain one and a cloned one
                // labelled x2.
                Assert.Contains("ClaimRewardButton(Clone)/Text: Collect x2", screen);
                decimal cash = GameSteps.GameState.Balance.GetValue("Cash");
                // A second purchase before claiming still leaves the five-expansion goal at 2 of
                // 5, so once the claim is made no row offers a claim button.
                Stats.AddNumberOfExpansionsPurchased(1);
                game.Run("wait 0.1");

                game.Run("click ClaimRewardButton");
                game.Run("wait 2.5");

                // The claim pays 1000 cash and 10 XP; the 2.5 s wait lets the claim finish before
                // the balances are read.
                Assert.Equal(cash + 1000m, GameSteps.GameState.Balance.GetValue("Cash"));
                Assert.Equal(10m, GameSteps.GameState.Balance.GetValue("XP"));
                Assert.Contains("plays QuestComplete", console.Text);
                Assert.True(Tree["quest_expansions_1"].RewardClaimed);
                screen = game.Show();
                Assert.Contains("Description: Buy 5 expansions", screen);
                Assert.DoesNotContain("ClaimRewardButton", screen);
                // The row with no claim button must lay out exactly like another unclaimable row.
                Assert.Equal(RowLayout("Speed up 1 time"), RowLayout("Buy 5 expansions"));
            }
        }

        [Fact]
        public void TheDoubleButtonPaysTwiceAfterTheVideo()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // One speed-up is enough to achieve quest_speedups_1 so its claim buttons appear.
                Stats.AddSpeedupExecuted(0);
                // The channel SDK creates its video clients one by one after the start.
                game.Run("wait 2");
                game.Run("click RewardsButton");
                decimal cash = GameSteps.GameState.Balance.GetValue("Cash");

                // The cloned button is the video one; after the 2.5 s wait the goal is marked
                // claimed and cash has risen by 1000.
                game.Run("click ClaimRewardButton(Clone)");
                game.Run("wait 2.5");

                Assert.Equal(cash + 1000m, GameSteps.GameState.Balance.GetValue("Cash"));
                Assert.True(Tree["quest_speedups_1"].RewardClaimed);
            }
        }

        [Fact]
        public void TheDailyQuestButtonOpensTheDaysQuests()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                game.Run("click DailyQuestButton");
                string screen = game.Show();

                Assert.Contains("DailyQuestsHeader/Text: Daily Quests", screen);
                // Counts screen lines that are quest row descriptions mentioning today; exactly
                // three daily rows are expected.
                Assert.Equal(3, screen.Split('\n').Count(line => line.Contains("QuestItem(Clone)/Description:") && line.Contains("today")));
            }
        }

        [Fact]
        public void ThreeDailyQuestsAreDrawnWithTheirValuesAndKeptAcrossARestartOnTheSameDay()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                List<string> ids = ActiveDailyQuestIds();
                Assert.Equal(3, ids.Distinct().Count());
                Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<DailyQuestButton>().Length);
                Dictionary<string, string> targets = new Dictionary<string, string>();
                foreach (Dependency quest in Tree["daily_quests"].Children)
                {
                    // A daily quest is active exactly when it was drawn, and undrawn ones are
                    // skipped.
                    Assert.Equal(ids.Contains(quest.Identifier), quest.IsActive);
                    if (!ids.Contains(quest.Identifier))
                    {
                        continue;
                    }
                    Dependency goal = quest.Children[0];
                    // The drawn target min must be one of the pipe-separated possible-values; e.g.
                    // with values 5|10|20 and min 10 the index is 1, so reward must equal the
                    // second possible-rewards entry.
                    int index = Array.IndexOf(goal.GetProperty("possible-values").Split('|'), goal.GetProperty("min"));
                    Assert.True(index >= 0);
                    Assert.Equal(goal.GetProperty("possible-rewards").Split('|')[index], goal.GetProperty("reward"));
                    targets[quest.Identifier] = goal.GetProperty("min");
                }

                game.Restart();
                GameSteps.EnterGame(game);

                // Both lists are sorted first, so only the set of active quests has to match, not
                // the order.
                Assert.Equal(ids.OrderBy(id => id), ActiveDailyQuestIds().OrderBy(id => id));
                foreach (string id in ids)
                {
                    Assert.Equal(targets[id], Tree[id].Children[0].GetProperty("min"));
                }
            }
        }

        [Fact]
        public void TheDailyPickFavoursHeavierQuestsAndNeverRepeatsOneInADay()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // A fixed seed makes the 300 draws repeat the same way on every run.
                UnityEngine.Random.seed = 7;
                Dictionary<string, int> picks = new Dictionary<string, int>();
                for (int i = 0; i < 300; i++)
                {
                    // Every ForceReset draws a new set of three, and every draw must still hold
                    // three different quests.
                    DailyQuests.ForceReset();
                    List<string> ids = ActiveDailyQuestIds();
                    Assert.Equal(3, ids.Distinct().Count());
                    foreach (string id in ids)
                    {
                        // Only quests that were drawn get a key, so a quest never drawn would make
                        // the asserts below throw KeyNotFoundException.
                        picks[id] = picks.ContainsKey(id) ? picks[id] + 1 : 1;
                    }
                }

                // Weights: daily_earn_cash 2, daily_speedups 1, daily_spend_gold 0.5.
                Assert.True(picks["daily_earn_cash"] > picks["daily_speedups"] + 30);
                // A margin of 30 out of 300 draws is required, not just a higher count, so the
                // weighting has to show clearly.
                Assert.True(picks["daily_speedups"] > picks["daily_spend_gold"] + 30);
            }
        }

        [Fact]
        public void ANewDayCountsThePlayStreakWhichAMissedDayBreaks()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // Saving yesterday as the previous day makes the next start count as a new,
                // consecutive day.
                GameRoot["RWDailyQuestManager.PreviousDay"] = new Daily.Day(DateTime.UtcNow.AddDays(-1));
                game.Restart();
                GameSteps.EnterGame(game);

                // After a consecutive day the streak is 1, one day has passed, and the previous
                // day becomes today.
                Assert.Equal(1, Stats.GetValue<int>(CIGGameStats.DaysPlayedStreakKey, -1));
                Assert.Equal(1, GameRoot["RWDailyQuestManager.DaysPassed"]);
                Assert.Equal(Daily.Day.Today, GameRoot["RWDailyQuestManager.PreviousDay"]);

                // A gap of three days breaks the streak back to 0, while DaysPassed still goes up
                // by one to 2, so it counts new-day starts, not calendar days.
                GameRoot["RWDailyQuestManager.PreviousDay"] = new Daily.Day(DateTime.UtcNow.AddDays(-3));
                game.Restart();
                GameSteps.EnterGame(game);

                Assert.Equal(0, Stats.GetValue<int>(CIGGameStats.DaysPlayedStreakKey, -1));
                Assert.Equal(2, GameRoot["RWDailyQuestManager.DaysPassed"]);
            }
        }

        [Fact]
        public void GoalsCompareTheirStateValueWithMinMaxAndEq()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // min stays achieved once reached; max and eq get stay-achieved false so they can
                // be lost again.
                Dependency min = AddGoal("test_min", QuestStates, "key", "SpeedupsExecuted", "min", "2");
                Dependency max = AddGoal("test_max", QuestStates, "key", "SpeedupsExecuted", "max", "1", "stay-achieved", "false");
                Dependency eq = AddGoal("test_eq", QuestStates, "key", "SpeedupsExecuted", "eq", "1", "stay-achieved", "false");
                // sub-key narrows CurrenciesEarned to its Cash entry, with a target of 500.
                Dependency cash = AddGoal("test_cash", QuestStates, "key", "CurrenciesEarned", "sub-key", "Cash", "min", "500");
                // At 0 speed-ups only max (0 ≤ 1) is met; eq needs exactly 1 and cash needs 500.
                Assert.Equal(new[] { false, true, false, false }, new[] { min.IsAchieved, max.IsAchieved, eq.IsAchieved, cash.IsAchieved });

                Stats.AddSpeedupExecuted(0);
                GameSteps.GameState.EarnCurrencies(GameSteps.Cash(500), null);
                // With 1 speed-up and 500 cash: min is not met (1 < 2), max (1 ≤ 1), eq (1 = 1)
                // and cash (500 ≥ 500) are.
                Assert.Equal(new[] { false, true, true, true }, new[] { min.IsAchieved, max.IsAchieved, eq.IsAchieved, cash.IsAchieved });

                Stats.AddSpeedupExecuted(0);
                // At 2 speed-ups min is met, while max and eq drop back because they do not stay
                // achieved.
                Assert.Equal(new[] { true, false, false }, new[] { min.IsAchieved, max.IsAchieved, eq.IsAchieved });
                Assert.Equal(2, min.ProgressValue);
            }
        }

        [Fact]
        public void DailyGoalsCountOnlyTheChangeSinceTheStartOfTheDay()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                Stats.AddSpeedupExecuted(0);
                Stats.AddSpeedupExecuted(0);
                Stats.AddSpeedupExecuted(0);
                // The stats last saw yesterday, so this start takes today's snapshot (3 speed-ups).
                Dictionary<string, object> stats = (Dictionary<string, object>)Storage.Get(StorageLifecycle.Game).GetDictionary("GameStats")["dictionary"];
                // The saved day in the stats dictionary is set to yesterday, so the restart starts
                // a new day.
                stats[GameStats.SavedDayKey] = new Daily.Day(DateTime.UtcNow.AddDays(-1));
                game.Restart();
                GameSteps.EnterGame(game);

                Dependency goal = AddGoal("test_daily", "Engine.DependencyTree.DailyGameStatsDependency", "key", "SpeedupsExecuted", "min", "2");
                Assert.False(goal.IsAchieved);
                // A daily goal counts from the day's snapshot, so the 3 earlier speed-ups give it
                // no progress.
                Assert.Equal(0, goal.ProgressValue);

                Stats.AddSpeedupExecuted(0);
                Stats.AddSpeedupExecuted(0);
                Assert.True(goal.IsAchieved);
                // The total is now 5 and the snapshot 3, so progress is 5 − 3 = 2, which meets min
                // 2.
                Assert.Equal(2, goal.ProgressValue);
            }
        }

        [Fact]
        public void TheDailyRewardPopupShowsTheStreakAndCollectPaysTheDaysReward()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // At level 1 the daily reward popup does not open.
                Assert.DoesNotContain("popup DailyRewardPopupState", game.Show());
                ReachLevelTwoAndRestart(game);
                string screen = game.Show();
                Assert.Contains("popup DailyRewardPopupState", screen);
                // Day 1 offers 500 cash and is marked as today; day 7 is listed too.
                Assert.Contains("Days/Day1/Reward: 500", screen);
                Assert.Contains("Days/Day1/Today", screen);
                Assert.Contains("Days/Day7/Reward: 1", screen);
                decimal cash = GameSteps.GameState.Balance.GetValue("Cash");

                game.Run("click CollectButton");

                Assert.Equal(cash + 500m, GameSteps.GameState.Balance.GetValue("Cash"));
                Assert.DoesNotContain("popup DailyRewardPopupState", game.Show());
                game.Restart();
                GameSteps.EnterGame(game);
                Assert.DoesNotContain("popup DailyRewardPopupState", game.Show());
            }
        }

        [Fact]
        public void TheDailyRewardVideoPaysTwiceTheNextDaysReward()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // DayIndex 1 with yesterday's collection makes the next start offer day 2 of the
                // streak.
                DailyRewardState["DayIndex"] = 1;
                DailyRewardState["LastCollectedDay"] = new Daily.Day(DateTime.UtcNow.AddDays(-1));
                ReachLevelTwoAndRestart(game);
                string screen = game.Show();
                Assert.Contains("Days/Day1/Collected", screen);
                Assert.Contains("Days/Day2/Today", screen);
                decimal cash = GameSteps.GameState.Balance.GetValue("Cash");

                game.Run("click VideoButton");

                // The video pays twice the day's reward (2 × 1000 = 2000) and moves DayIndex on to
                // 2.
                Assert.Equal(cash + 2000m, GameSteps.GameState.Balance.GetValue("Cash"));
                Assert.Equal(2, DailyRewardState["DayIndex"]);
            }
        }

        [Fact]
        public void AMissedDayStartsTheStreakOverAndAFullStreakMovesToTheNext()
        {
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                DailyRewardState["DayIndex"] = 3;
                // A collection two days back is a missed day, so the start resets DayIndex to 0
                // and offers day 1 again.
                DailyRewardState["LastCollectedDay"] = new Daily.Day(DateTime.UtcNow.AddDays(-2));
                ReachLevelTwoAndRestart(game);
                Assert.Contains("Days/Day1/Today", game.Show());
                Assert.Equal(0, DailyRewardState["DayIndex"]);

                // DayIndex 7 with yesterday's collection means a full streak; the next start moves
                // StreakIndex to 1, whose day 1 reward is 1,000.
                DailyRewardState["DayIndex"] = 7;
                DailyRewardState["LastCollectedDay"] = new Daily.Day(DateTime.UtcNow.AddDays(-1));
                game.Restart();
                GameSteps.EnterGame(game);
                string screen = game.Show();
                Assert.Contains("Days/Day1/Reward: 1,000", screen);
                Assert.Contains("Days/Day1/Today", screen);
                Assert.Equal(1, DailyRewardState["StreakIndex"]);
            }
        }
            [Fact]
        public void AFlaggedLevelUpLeadsToTheRatingPromptAndYesOpensTheStore()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (ConsoleCapture console = new ConsoleCapture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // The player is flagged and levels up; the prompt only appears once both delays
                // have passed.
                LevelUpAsAPlayerWorthAsking(game);
                string screen = PassTheRatingDelays(game);
                Assert.Contains("Title: We Appreciate Your Feedback", screen);
                Assert.Contains("Do you like playing Town City - Village Building Sim Paradise Game 4 U?", screen);

                // The first green button answers yes and shows the thanks popup; the second opens
                // the store link, which is written to the console.
                game.Run("click GreenButton");
                Assert.Contains("Title: Thank You!", game.Show());
                game.Run("click GreenButton");

                Assert.Contains("market://details?id=com.example.citybuilder", console.Text);
                Assert.True(Rating.UserHasReviewed);
                // After the store is opened the generic popup is closed and the player is marked
                // as having reviewed.
                Assert.DoesNotContain("popup GenericPopupState", game.Show());
            }
        }

        [Fact]
        public void NotReallyLeadsToTheFeedbackPopupAndStopsAsking()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (ConsoleCapture console = new ConsoleCapture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                LevelUpAsAPlayerWorthAsking(game);
                PassTheRatingDelays(game);

                // The red button answers no: the feedback popup opens, the player is no longer
                // flagged, and no store link is written.
                game.Run("click RedButton");

                string screen = game.Show();
                Assert.Contains("Title: Sorry to Hear That", screen);
                Assert.Contains("feedback@studio.example", screen);
                Assert.False(Rating.UserInterestingForReview);
                Assert.False(Rating.UserHasReviewed);
                Assert.DoesNotContain("market://", console.Text);
            }
        }

        [Fact]
        public void TheRatingPromptWaitsForAQuietMomentAndOnlyForPlayersWorthAsking()
        {
            using (CloudServerFixture cloud = new CloudServerFixture())
            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                LevelUpAsAPlayerWorthAsking(game);
                // With the settings popup open the prompt does not appear, even after both delays
                // have passed.
                game.Run("click SettingsButton");
                string screen = PassTheRatingDelays(game);
                Assert.DoesNotContain("We Appreciate Your Feedback", screen);

                game.Run("click CloseButton");
                // Once the settings popup closes, the prompt shows within 1.2 s.
                game.Run("wait 1.2");
                Assert.Contains("We Appreciate Your Feedback", game.Show());
                game.Run("click CloseButton");
            }

            using (GameHost game = new GameHost())
            {
                GameSteps.EnterGame(game);
                // Unflagged player: even an interesting event and all the delays bring no prompt.
                Rating.UserInterestingForReview = false;
                EngineLoop.Skip(60f);
                Rating.NotifyInterestingEvent();
                EngineLoop.Skip(8f);
                game.Run("wait 1.2");
                Assert.DoesNotContain("We Appreciate Your Feedback", game.Show());
            }
        }
    }
}
