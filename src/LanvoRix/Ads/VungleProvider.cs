#if VUNGLE_ENABLED
namespace LanvoRix.Ads
{
    using UnityEngine;

    /// <summary>
    /// Video ad provider from Vungle service.
    /// http://www.vungle.com/
    /// </summary>
    public sealed class VungleProvider : Singleton<VungleProvider>, IVideoProvider
    {
        private bool _isInitialized;
        private IVideoManager _videoManager = new IgnoringVideoManager();

        /// <summary>
        /// Initializes a new instance of the <see cref="LanvoRix.Ads.VungleProvider"/> class.
        /// </summary>
        public VungleProvider()
        {
            _isInitialized = false;
        }

        /// <see cref="IVideoProvider.Init"/>
        public void Init()
        {
        }

        private void OnAdViewed(AdFinishedEventArgs args)
        {
        }

        private void OnAdAvailable(bool available)
        {
        }

        /// <see cref="IVideoProvider.VideoWeight"/>
        public int VideoWeight()
        {
            return 0;
        }

        /// <see cref="IVideoProvider.IsVideoAvailable"/>
        public bool IsVideoAvailable()
        {
            return false;
        }

        /// <see cref="IVideoProvider.VideoRewardCurrency"/>
        public string VideoRewardCurrency()
        {
            return string.Empty;
        }

        /// <see cref="IVideoProvider.ShowVideo"/>
        public void ShowVideo()
        {
        }

        /// <see cref="IVideoProvider.SetVideoManager"/>
        public void SetVideoManager(IVideoManager manager)
        {
        }
    }
}
#endif
