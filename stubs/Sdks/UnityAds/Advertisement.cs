// Stand-in for the Unity Ads SDK: the platform is supported and an ad is always ready.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isSupported
        {
            get { return true; }
        }

        public static bool IsReady()
        {
            return true;
        }
    }
}
