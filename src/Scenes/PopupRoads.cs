using LanvoRix;
using Scenes.Prefabs;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The road prefabs of the road tool's buttons: the island part's prefab of the road whose
    /// "tool" in src/Data/roads.txt is the button's.
    /// </summary>
    internal static class PopupRoads
    {
        public static Road Find(string tool)
        {
            foreach (IslandCatalogue.RoadRow row in IslandCatalogue.Roads())
            {
                if (row.Tool == tool)
                {
                    GameObject prefab = IslandBuilder.FindPrefab(row.Name);
                    return prefab != null ? prefab.GetComponent<Road>() : null;
                }
            }
            Debug.LogError(string.Format("No road in {0} for the road tool's {1} button.", IslandCatalogue.RoadsPath, tool));
            return null;
        }
    }
}
