using System.Collections.Generic;
using IXBERO.Core;

namespace LanvoRix.Ads
{
    /// <summary>
    /// Receives the banner providers' callbacks until UnregisterBannerEvent, which hides their
    /// banners and detaches them.
    /// </summary>
    public class DefaultBannerManager : Singleton<DefaultBannerManager>, IBannerManager
    {
        private readonly List<IBannerProvider> _providers = new List<IBannerProvider>();

        public DefaultBannerManager()
        {
            IGameInterface gameInterface = ServiceLocator.Find<IGameInterface>();
            if (gameInterface != null)
            {
                _providers.AddRange(gameInterface.GetProviders<IBannerProvider>());
            }

            foreach (IBannerProvider provider in _providers)
            {
                provider.SetBannerManager(this);
            }
        }

        /// <summary>
        /// Hides every provider's banner and stops their callbacks to this manager.
        /// </summary>
        public void UnregisterBannerEvent()
        {
            foreach (IBannerProvider provider in _providers)
            {
                provider.HideBanner();
                provider.SetBannerManager(null);
            }
        }

        /// <summary>
        /// Nothing follows from a shown or failed banner: the game's banners are placed by the
        /// channel SDK (YcoolSDKManager.ShowBanner).
        /// </summary>
        public void OnBannerShown(IBannerProvider provider)
        {
        }

        public void OnBannerFailed(IBannerProvider provider)
        {
        }
    }
}
