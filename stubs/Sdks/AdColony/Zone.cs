// Stand-in for the AdColony SDK: the ad zone type that AdColonyProvider names (no members are called).
namespace AdColony
{
    public class Zone
    {
    }
}
