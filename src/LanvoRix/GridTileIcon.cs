using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// An icon shown above a tile (its level, an upgrade arrow). GridTileIconManager makes them
    /// from GridTileIconAssetCollection; LevelGridTileIcon and ButtonGridTileIcon add their
    /// content.
    /// </summary>
    public class GridTileIcon : MonoBehaviour
    {
    }
}
