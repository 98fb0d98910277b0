// Stand-in for the AdColony SDK: the interstitial ad type that AdColonyProvider names (no members are called).
namespace AdColony
{
    public class InterstitialAd
    {
    }
}
