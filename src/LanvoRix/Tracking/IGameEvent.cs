using System.Collections.Generic;

namespace LanvoRix.Tracking
{
    /// <summary>
    /// Something that happened in the game, convertible into each tracker's own events.
    /// </summary>
    public interface IGameEvent
    {
        /// <summary>
        /// The tracking event of type's kind, or null if this event has none.
        /// </summary>
        ITrackingEvent Convert(ITrackingEvent type);

        /// <summary>
        /// Several tracking events of type's kind, or null.
        /// </summary>
        List<ITrackingEvent> ConvertToMany(ITrackingEvent type);
    }
}
