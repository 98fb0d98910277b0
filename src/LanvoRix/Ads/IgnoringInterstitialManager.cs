namespace LanvoRix.Ads
{
    /// <summary>
    /// Ignores all interstitial events.
    /// </summary>
    public class IgnoringInterstitialManager : IInterstitialManager
    {
        /// <see cref="IInterstitialManager.OnInterstitialWillAppear"/>
        public void OnInterstitialWillAppear(IInterstitialProvider provider)
        {
        }

        /// <see cref="IInterstitialManager.OnInterstitialDidDisappear"/>
        public void OnInterstitialDidDisappear(IInterstitialProvider provider)
        {
        }

        /// <see cref="IInterstitialManager.OnInterstitialReceived"/>
        public void OnInterstitialReceived(IInterstitialProvider provider)
        {
        }

        /// <see cref="IInterstitialManager.OnInterstitialRequestFailed"/>
        public void OnInterstitialRequestFailed(IInterstitialProvider provider)
        {
        }
    }
}
