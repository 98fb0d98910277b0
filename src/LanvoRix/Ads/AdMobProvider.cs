#if ADMOB_ENABLED
namespace LanvoRix.Ads
{
    using UnityEngine;
    using UnityEngine.Advertisements;
    
    /// <summary>
    /// Interstitial and banner ad provider from Google AdMob.
    /// http://www.google.com/admob
    /// </summary>
    public sealed class AdMobProvider : StatefulAdSingleton<AdMobProvider>, IInterstitialProvider, IBannerProvider
    {
        private const string BannerIndexKey = "BannerIndex";

        private IInterstitialManager _interstitialManager;
        private IBannerManager _bannerManager;

        private bool _showWhenReady;
        private int _bannerOffset;
		private Timer _timer;

        private void OnInterstitialReady ()
        {
        }

        /// <summary>
        /// Called when an ad request failed to load.
        /// </summary>
        private void OnInterstitialFailed(string message)
        {
        }
        
        private void OnAdReceived()
        {
        }

        private void OnAdReceiveFailed(string message)
        {
        }

        private void RepositionBanner()
        {
        }


        /// <see cref="IInterstitialProvider.AvailableForInterstitialType"/>
		public bool AvailableForInterstitialType(InterstitialType type)
        {
			return false;
        }

        /// <see cref="IInterstitialProvider.IsInterstitialReady"/>
		public bool IsInterstitialReady(InterstitialType type)
        {
			return false;
        }

        /// <see cref="IInterstitialProvider.PreloadInterstitial"/>
		public void PreloadInterstitial(InterstitialType type)
        {
        }

        /// <see cref="IInterstitialProvider.ShowInterstitial"/>
		public void ShowInterstitial(InterstitialType type)
        {
        }

        /// <see cref="IInterstitialProvider.PullRequestAfterInterstitial"/>
		public bool PullRequestAfterInterstitial(InterstitialType type)
        {
			return false;
        }

        /// <see cref="IInterstitialProvider.RequireOverlayForInterstitial"/>
		public bool RequireOverlayForInterstitial(InterstitialType type)
        {
            return false;
        }

        /// <see cref="IInterstitialProvider.SetInterstitialManager"/>
        public void SetInterstitialManager(IInterstitialManager manager)
        {
        }

        /// <see cref="IBannerProvider.IsBannerAvailable"/>
        public bool IsBannerAvailable()
        {
            return false;
        }

        /// <see cref="IBannerProvider.ShowBanner"/>
        public void ShowBanner(int bottomMargin)
        {
        }

        /// <see cref="IBannerProvider.HideBanner"/>
        public void HideBanner()
        {
        }

        /// <see cref="IBannerProvider.SetBannerManager"/>
        public void SetBannerManager(IBannerManager manager)
        {
            _bannerManager = manager == null ? new IgnoringBannerManager() : manager;
        }
    }
}
#endif
