#if ADCOLONY_ENABLED
namespace LanvoRix.Ads
{
    using System.Collections.Generic;
    using UnityEngine;
    using AdColony;

    /// <summary>
    /// Video ad provider from adcolony service.
    /// http://www.adcolony.com/
    /// </summary>
    public sealed class AdColonyProvider : Singleton<AdColonyProvider>, IVideoProvider
    {
        private const double RetryDelay = 60.0;

        private bool _isInitialized;
        private InterstitialAd _requestedAd;
        private bool _isRequesting;
        private double _retryTimestamp = double.MinValue;

        private IVideoManager _videoManager = new IgnoringVideoManager();

        /// <summary>
        /// Initializes a new instance of the <see cref="LanvoRix.Ads.AdColonyProvider"/> class.
        /// </summary>
        public AdColonyProvider()
        {
            _isInitialized = false;
        }

        /// <see cref="IVideoProvider.Init"/>
        public void Init()
        {
        }

        private void RequestAd()
        {
        }

        private void OnConfigurationCompleted(List<Zone> obj)
        {
        }

        private void OnInterstitialRequested(InterstitialAd ad)
        {
        }

        private void OnInterstitialRequestFailed(string zoneId)
        {
        }

        private void OnAdOpened(InterstitialAd ad)
        {
        }

        private void OnAdClosed(InterstitialAd ad)
        {
        }

        private void OnAdExpired(InterstitialAd ad)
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
