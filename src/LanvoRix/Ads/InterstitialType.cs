namespace LanvoRix.Ads
{
    /// <summary>
    /// The moments at which an interstitial may be shown.
    /// </summary>
    public enum InterstitialType
    {
        PopupClosed
    }
}
