using System;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using UnityEngine;

namespace LanvoRix.Ads
{
    /// <summary>
    /// Gates the rewarded videos. Video watching unlocks a while after the player first starts,
    /// and after that a video reward can be had at most once per reward interval. The times are
    /// kept in player storage.
    /// </summary>
    public sealed class VideoRewards2Manager : Singleton<VideoRewards2Manager>
    {
        private const string StorageKey = "VideoRewards2Manager";
        private const string UnlockTimeKey = "UnlockTime";
        private const string LastVideoWatchedTimeKey = "LastVideoWatchedTime";

        /// <summary>
        /// Real time from the first start until video watching unlocks.
        /// </summary>
        private const double UnlockDelaySeconds = 600.0;

        /// <summary>
        /// Real time after a watched video before the next video reward.
        /// </summary>
        private const double RewardIntervalSeconds = 300.0;

        public VideoRewards2Manager()
        {
            // The unlock time is fixed once, at the first start, and kept from then on.
            if (!StoredValues.ContainsKey(UnlockTimeKey))
            {
                StoredValues[UnlockTimeKey] = DateTime.UtcNow.AddSeconds(UnlockDelaySeconds).Ticks;
            }
        }

        public bool IsAvailableOnPlatform
        {
            get
            {
#if UNITY_ANDROID || UNITY_IOS
                return true;
#else
                return false;
#endif
            }
        }

        public bool VideoWatchingUnlocked
        {
            get { return DateTime.UtcNow >= UnlockTime; }
        }

        /// <summary>
        /// Seconds left until video watching unlocks, 0 once it has.
        /// </summary>
        public float RemainingVideoUnlockSeconds
        {
            get { return Mathf.Max((float)(UnlockTime - DateTime.UtcNow).TotalSeconds, 0f); }
        }

        /// <summary>
        /// True when videos are unlocked on this platform and the reward interval since the last
        /// watched video has passed.
        /// </summary>
        public bool CanGetVideoRewardNow()
        {
            if (!IsAvailableOnPlatform || !VideoWatchingUnlocked)
            {
                return false;
            }
            long lastWatchedTicks = StoredValues.GetLong(LastVideoWatchedTimeKey, 0L);
            return DateTime.UtcNow >= new DateTime(lastWatchedTicks, DateTimeKind.Utc).AddSeconds(RewardIntervalSeconds);
        }

        /// <summary>
        /// Records a video watched to the end, which starts the next reward interval.
        /// </summary>
        public void OnVideoWatched()
        {
            StoredValues[LastVideoWatchedTimeKey] = DateTime.UtcNow.Ticks;
        }

        private DateTime UnlockTime
        {
            get { return new DateTime(StoredValues.GetLong(UnlockTimeKey, 0L), DateTimeKind.Utc); }
        }

        private Dictionary<string, object> StoredValues
        {
            get { return Storage.Get(StorageLifecycle.Player).GetDictionary(StorageKey); }
        }
    }
}
