/// <summary>
/// Gold prices for skipping waiting time.
/// </summary>
public static class GoldCostUtility
{
    /// <summary>
    /// One gold per started five minutes; nothing for no time. For example, 301 seconds cost 2.
    /// </summary>
    public static int GetSpeedupCostGoldForSeconds(int seconds)
    {
        if (seconds <= 0)
        {
            return 0;
        }
        return (seconds + 299) / 300;
    }
}
