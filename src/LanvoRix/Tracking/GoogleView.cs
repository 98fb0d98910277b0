/*
 * The screen name of one Google Analytics view; the empty constructor serves as GoogleAnalytics'
 * template.
 */
namespace LanvoRix.Tracking
{
    /// <summary>
    /// Google Analytics screen view.
    /// </summary>
    public class GoogleView : ITrackingEvent
    {
        public GoogleView()
        {
        }

        public GoogleView(string screenName)
        {
            ScreenName = screenName;
        }

        public string ScreenName { get; protected set; }
    }
}
