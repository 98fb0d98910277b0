namespace LanvoRix.Ads
{
    /// <summary>
    /// Ignores all video events.
    /// </summary>
    public class IgnoringVideoManager : IVideoManager
    {
        /// <see cref="IVideoManager.OnVideoAvailabilityChanged"/>
        public void OnVideoAvailabilityChanged(IVideoProvider provider, bool available)
        {
        }

        /// <see cref="IVideoManager.OnVideoWillAppear"/>
        public void OnVideoWillAppear(IVideoProvider provider)
        {
        }

        /// <see cref="IVideoManager.OnVideoCompleted"/>
        public void OnVideoCompleted(IVideoProvider provider, bool fullView, string reward)
        {
        }

        /// <see cref="IVideoManager.OnVideoFailed"/>
        public void OnVideoFailed(IVideoProvider provider)
        {
        }
    }
}
