namespace LanvoRix.Tracking
{
    /// <summary>
    /// A tracking service that sends the game's events on.
    /// </summary>
    public interface ITracker
    {
        void Track(IGameEvent gameEvent);
    }
}
