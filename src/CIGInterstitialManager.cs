/*
 * Interstitial ad manager that takes all of its behaviour from DefaultInterstitialManager, with
 * itself as the type argument.
 */
using LanvoRix.Ads;

public class CIGInterstitialManager : DefaultInterstitialManager<CIGInterstitialManager>
{
}
