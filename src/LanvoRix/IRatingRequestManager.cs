namespace LanvoRix
{
    public interface IRatingRequestManager
    {
        /// <summary>
        /// Tells the manager that something happened that makes this a good moment to ask for a
        /// rating.
        /// </summary>
        void NotifyInterestingEvent();
    }
}
