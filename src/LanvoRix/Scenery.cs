using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// A piece of landscape (a tree, a rock) on the island's grid.
    /// </summary>
    [RequireComponent(typeof(GridTile))]
    public class Scenery : MonoBehaviour
    {
    }
}
