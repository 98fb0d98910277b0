namespace LanvoRix.Ads
{
    /// <summary>
    /// Receives the banner providers' callbacks.
    /// </summary>
    public interface IBannerManager
    {
        void OnBannerShown(IBannerProvider provider);

        void OnBannerFailed(IBannerProvider provider);
    }
}
