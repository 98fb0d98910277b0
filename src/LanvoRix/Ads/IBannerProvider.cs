namespace LanvoRix.Ads
{
    /// <summary>
    /// A network that shows banner ads.
    /// </summary>
    public interface IBannerProvider
    {
        bool IsBannerAvailable();

        void ShowBanner(int bottomMargin);

        void HideBanner();

        /// <summary>
        /// A null manager stops the callbacks.
        /// </summary>
        void SetBannerManager(IBannerManager manager);
    }
}
