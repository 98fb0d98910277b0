using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Something that drives or walks over the island.
    /// </summary>
    public class Vehicle : MonoBehaviour
    {
        /// <summary>
        /// The four ways along the grid: North is v-1, East u+1, South v+1, West u-1 (as the road
        /// sprites count them). The number is the Animator's "Direction".
        /// </summary>
        public enum Direction
        {
            North,
            East,
            South,
            West
        }
    }
}
