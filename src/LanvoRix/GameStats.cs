namespace LanvoRix
{
    /// <summary>
    /// The player's persistent counters (things done, spent, watched); the goal tree reads them by
    /// key. Stored under "GameStats" -> "dictionary".
    /// </summary>
    public class GameStats : DailyAbstractState<GameStats>
    {
        /// <summary>
        /// Adds amount to an int counter.
        /// </summary>
        protected void AddInt(string key, int amount)
        {
            SetValue(key, GetValue<int>(key, 0) + amount);
        }
    }
}
