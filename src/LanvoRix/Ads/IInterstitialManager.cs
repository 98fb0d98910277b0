/*
 * Providers report an interstitial's arrival, failure, appearance and disappearance through these
 * callbacks, passing themselves.
 */
namespace LanvoRix.Ads
{
    /// <summary>
    /// Receives the interstitial providers' callbacks.
    /// </summary>
    public interface IInterstitialManager
    {
        void OnInterstitialWillAppear(IInterstitialProvider provider);

        void OnInterstitialDidDisappear(IInterstitialProvider provider);

        void OnInterstitialReceived(IInterstitialProvider provider);

        void OnInterstitialRequestFailed(IInterstitialProvider provider);
    }
}
