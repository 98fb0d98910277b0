/*
 * Icons a grid tile can show: its level or an upgrade arrow.
 */
namespace CIGEnums
{
    public enum GridTileIconType
    {
        Level,
        UpgradeArrow
    }
}
