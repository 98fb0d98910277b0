/*
 * Callbacks a video ad provider makes to its manager: availability changes, an ad about to show,
 * an ad finished with any reward, and failure.
 */
namespace LanvoRix.Ads
{
    /// <summary>
    /// Receives the video providers' callbacks.
    /// </summary>
    public interface IVideoManager
    {
        void OnVideoAvailabilityChanged(IVideoProvider provider, bool available);

        void OnVideoWillAppear(IVideoProvider provider);

        void OnVideoCompleted(IVideoProvider provider, bool fullView, string reward);

        void OnVideoFailed(IVideoProvider provider);
    }
}
