namespace LanvoRix.Ads
{
    /// <summary>
    /// Gates the rewarded videos. This build sets no unlock time and no wait between rewards:
    /// video watching is unlocked from the start, and a video reward can be had wherever videos
    /// are available on the platform.
    /// </summary>
    public sealed class VideoRewards2Manager : Singleton<VideoRewards2Manager>
    {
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
            get { return true; }
        }

        /// <summary>
        /// Seconds left until video watching unlocks: none.
        /// </summary>
        public float RemainingVideoUnlockSeconds
        {
            get { return 0f; }
        }

        public bool CanGetVideoRewardNow()
        {
            return IsAvailableOnPlatform && VideoWatchingUnlocked;
        }

        /// <summary>
        /// A video watched to the end starts no wait before the next reward.
        /// </summary>
        public void OnVideoWatched()
        {
        }
    }
}
