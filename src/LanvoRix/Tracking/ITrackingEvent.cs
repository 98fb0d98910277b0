namespace LanvoRix.Tracking
{
    /// <summary>
    /// An event in the form one tracker sends. Trackers pass an empty instance of their own kind
    /// to IGameEvent.Convert to ask for it.
    /// </summary>
    public interface ITrackingEvent
    {
    }
}
