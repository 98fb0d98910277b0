/*
 * Turns each game event into Google tracking calls. Track offers the event one empty template per
 * Google event kind. The event converts itself into zero, one or several tracking events, and each
 * result goes to the matching native binding call.
 */
using System.Collections.Generic;

namespace LanvoRix.Tracking
{
    /// <summary>
    /// Sends game events to Google Analytics and AdWords through the native bindings.
    /// </summary>
    public sealed class GoogleAnalytics : Singleton<GoogleAnalytics>, ITracker
    {
        public void Track(IGameEvent gameEvent)
        {
            // Each template asks the game event for one kind of Google event.
            Send(gameEvent, new GoogleEvent());
            Send(gameEvent, new GoogleView());
            Send(gameEvent, new GoogleConversion());
        }

        private void Send(IGameEvent gameEvent, ITrackingEvent template)
        {
            // Both the single and the list conversion are asked, so one template can yield one
            // event, a list, both, or nothing when each returns null.
            ITrackingEvent trackingEvent = gameEvent.Convert(template);
            if (trackingEvent != null)
            {
                Send(trackingEvent);
            }

            List<ITrackingEvent> trackingEvents = gameEvent.ConvertToMany(template);
            if (trackingEvents != null)
            {
                foreach (ITrackingEvent e in trackingEvents)
                {
                    Send(e);
                }
            }
        }

        private void Send(ITrackingEvent trackingEvent)
        {
            INativeBindings nativeBindings = Singleton<MultiplatformManager>.Instance.NativeBindings;
            if (nativeBindings == null)
            {
                // Without native bindings the event is dropped without any notice.
                return;
            }

            // Dispatch is by runtime type; a tracking event of any other type is ignored.
            if (trackingEvent is GoogleEvent)
            {
                GoogleEvent e = (GoogleEvent)trackingEvent;
                nativeBindings.GoogleAnalyticsSendEvent(e.Category, e.Action, e.Label, e.Value);
            }
            else if (trackingEvent is GoogleView)
            {
                nativeBindings.GoogleAnalyticsSendView(((GoogleView)trackingEvent).ScreenName);
            }
            else if (trackingEvent is GoogleConversion)
            {
                GoogleConversion e = (GoogleConversion)trackingEvent;
                nativeBindings.AdWordsReportConversion(e.ConversionId, e.Label, e.Value, e.IsRepeatable);
            }
        }
    }
}
