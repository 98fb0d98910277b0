/*
 * Which content a building popup shows: info, preview, upgrade or activate.
 */
namespace CIGEnums
{
    public enum BuildingPopupContent
    {
        Info,
        Preview,
        Upgrade,
        Activate
    }
}
