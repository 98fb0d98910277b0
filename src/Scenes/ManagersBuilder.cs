using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CIG;
using Engine.DependencyTree;
using IXBERO.Scheduling;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The Game scene's managers: the game clock first, then the services the rest reads. The
    /// persistent managers come from prefabs (ManagersPersistent), the asset collections from
    /// AssetsBuilder. Components wake in the order they are added: the game state and stats before
    /// the goal tree, the goal tree before the daily quests.
    /// </summary>
    public static class ManagersBuilder
    {
        /// <summary>The goal tree's XML, src/Data/dependency_tree.xml.</summary>
        public const string DependencyTreePath = "dependency_tree";

        /// <summary>The id of the game on the QuanoTro servers (playernames, leaderboards).</summary>
        public const string QuanoTroGameId = "cig3free";

        public static void Build(GameSceneContext context)
        {
            GameObject managers = context.Managers;
            managers.AddComponent<Timing>();
            managers.AddComponent<Scheduler>();
            managers.AddComponent<CIGGameServiceLocatorRegisterer>();

            CIGPersistentManagers persistentManagers = managers.AddComponent<CIGPersistentManagers>();
            persistentManagers._persistentManagerPrefabs = ManagersPersistent.Prefabs();
            SceneBuilder.SetField(persistentManagers, "_currentSceneName", GameScene.Name);

            managers.AddComponent<CIGAutoSaver>();
            managers.AddComponent<CIGSessionRestarter>();

            managers.AddComponent<CIGGameState>();
            managers.AddComponent<CIGGameStats>();

            DependencyTree tree = managers.AddComponent<DependencyTree>();
            tree.treeXML = Resources.Load<TextAsset>(DependencyTreePath);
            managers.AddComponent<CIGDailyQuestManager>();

            DailyRewardsProperties dailyRewards = managers.AddComponent<DailyRewardsProperties>();
            SceneBuilder.SetField(dailyRewards, "_streaks", DailyRewardStreaks());
            SceneBuilder.SetField(dailyRewards, "_minimumLevel", 2);
            managers.AddComponent<DailyRewardsManager>();

            managers.AddComponent<CIGBuilderManager>();
            managers.AddComponent<StarterDealsManager>();
            managers.AddComponent<CIGSaleManager>();
            managers.AddComponent<CIGCityAdvisor>();
            managers.AddComponent<FPSLimiter>();
            managers.AddComponent<CurrencyAnimator>();

            BuildAudio(managers);

            AssetsBuilder.Build(context);
        }

        /// <summary>
        /// Two streaks of a week (the popup's seven days); "LevelUp" pays the XP of that many
        /// levels.
        /// </summary>
        private static List<DailyRewardsProperties.SerializedStreak> DailyRewardStreaks()
        {
            return new List<DailyRewardsProperties.SerializedStreak>
            {
                Streak(Reward("Cash", 500), Reward("Cash", 1000), Reward("Gold", 2), Reward("Cash", 2000),
                    Reward("Cash", 3000), Reward("Gold", 5), Reward("LevelUp", 1)),
                Streak(Reward("Cash", 1000), Reward("Cash", 2000), Reward("Gold", 5), Reward("Cash", 4000),
                    Reward("Cash", 6000), Reward("Gold", 10), Reward("LevelUp", 1))
            };
        }

        private static DailyRewardsProperties.SerializedStreak Streak(params DailyReward[] rewards)
        {
            DailyRewardsProperties.SerializedStreak streak = new DailyRewardsProperties.SerializedStreak();
            SceneBuilder.SetField(streak, "_streak", new List<DailyReward>(rewards));
            return streak;
        }

        private static DailyReward Reward(string currency, float value)
        {
            DailyReward reward = new DailyReward();
            SceneBuilder.SetField(reward, "_currency", currency);
            SceneBuilder.SetField(reward, "_value", value);
            return reward;
        }

        /// <summary>
        /// The audio manager with its music source (looping) and sound effects source, and a
        /// placeholder clip for every CIGEnums.Clip.
        /// </summary>
        private static void BuildAudio(GameObject managers)
        {
            GameObject audio = SceneBuilder.Child(managers, "Audio");
            CIGAudioManager audioManager = audio.AddComponent<CIGAudioManager>();

            // AudioManager requires an AudioSource, which AddComponent has added: the music one.
            AudioSource music = audio.GetComponent<AudioSource>();
            if (music == null)
            {
                music = audio.AddComponent<AudioSource>();
            }
            music.clip = SceneBuilder.Clip("Music", 120f);
            music.loop = true;
            AudioSource sfx = audio.AddComponent<AudioSource>();
            SceneBuilder.SetField(audioManager, "_musicAudioSource", music);
            SceneBuilder.SetField(audioManager, "_sfxAudioSource", sfx);

            // AudioClipSettings is private to CIGAudioManager, as the inspector's list rows are.
            Type settingsType = typeof(CIGAudioManager).GetNestedType("AudioClipSettings", BindingFlags.NonPublic);
            IList clips = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(settingsType));
            foreach (CIGEnums.Clip clip in Enum.GetValues(typeof(CIGEnums.Clip)))
            {
                object settings = Activator.CreateInstance(settingsType, true);
                SceneBuilder.SetField(settings, "_clip", clip);
                SceneBuilder.SetField(settings, "_audioClip", SceneBuilder.Clip(clip.ToString()));
                clips.Add(settings);
            }
            SceneBuilder.SetField(audioManager, "_audioClips", clips);
        }
    }
}
