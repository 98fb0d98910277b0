/*
 * Scene singleton that holds the configured reward streaks and the minimum level setting.
 */
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

public class DailyRewardsProperties: SingletonMonobehaviour<DailyRewardsProperties>
{
    [SerializeField] private List<SerializedStreak> _streaks;

    [SerializeField] private int _minimumLevel;

    public int MinimumLevel { get { return _minimumLevel; } }

    public List<DailyReward> GetStreak(int index)
    {
        // The index wraps with modulo, so with 3 streaks index 4 returns streak 1. An empty list
        // makes this a division by zero, which throws.
        return _streaks[index % _streaks.Count].Streak;
    }

    [System.Serializable]
    public class SerializedStreak
    {
        [SerializeField]
        private List<DailyReward> _streak;

        public List<DailyReward> Streak{  get { return _streak; } }

    }
}
