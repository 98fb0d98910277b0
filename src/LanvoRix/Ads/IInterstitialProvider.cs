namespace LanvoRix.Ads
{
    /// <summary>
    /// A network that shows full-screen interstitial ads.
    /// </summary>
    public interface IInterstitialProvider
    {
        bool AvailableForInterstitialType(InterstitialType type);

        bool IsInterstitialReady(InterstitialType type);

        void PreloadInterstitial(InterstitialType type);

        void ShowInterstitial(InterstitialType type);

        /// <summary>
        /// Whether the game should pull from its web service after the interstitial closes.
        /// </summary>
        bool PullRequestAfterInterstitial(InterstitialType type);

        /// <summary>
        /// Whether the game should cover the screen with its own overlay while the interstitial
        /// shows.
        /// </summary>
        bool RequireOverlayForInterstitial(InterstitialType type);

        void SetInterstitialManager(IInterstitialManager manager);
    }
}
