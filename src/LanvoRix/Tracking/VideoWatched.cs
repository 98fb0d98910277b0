using System.Collections.Generic;

namespace LanvoRix.Tracking
{
    /// <summary>
    /// A video ad watched to the end, with the name of the provider that showed it.
    /// </summary>
    public class VideoWatched : IGameEvent
    {
        public VideoWatched(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; protected set; }

        public ITrackingEvent Convert(ITrackingEvent type)
        {
            if (type is GoogleEvent)
            {
                return new GoogleEvent("Video events", "Watched", Provider, 1L);
            }
            return null;
        }

        public List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
        {
            return null;
        }
    }
}
