/*
 * Road kinds on a tile: none, road, walkway or river.
 */
namespace CIGEnums
{
    public enum RoadType
    {
        None,
        Road,
        Walkway,
        River
    }
}
