namespace LanvoRix.Ads
{
    /// <summary>
    /// Ignores all banner ad events.
    /// </summary>
    public class IgnoringBannerManager : IBannerManager
    {
        /// <see cref="IBannerManager.OnBannerShown"/>
        public void OnBannerShown(IBannerProvider provider)
        {
        }

        /// <see cref="IBannerManager.OnBannerFailed"/>
        public void OnBannerFailed(IBannerProvider provider)
        {
        }
    }
}
