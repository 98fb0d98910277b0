namespace LanvoRix.Ads
{
    /// <summary>
    /// Base of the ad providers that keep their own state between calls; one instance per type.
    /// </summary>
    public abstract class StatefulAdSingleton<T> : Singleton<T> where T : StatefulAdSingleton<T>, new()
    {
    }
}
