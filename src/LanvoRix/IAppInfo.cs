/*
 * Reports the running application's build number, id, URL scheme and version string.
 */
namespace LanvoRix
{
    public interface IAppInfo
    {
        int GetApplicationBuildNumber();

        string GetApplicationId();

        string GetApplicationUrlScheme();

        string GetApplicationVersion();
    }
}
