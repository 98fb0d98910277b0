/*
 * Builds the drop chest prefab: a one-by-one grid tile with no surface type, with saving, click
 * handling and a DropChest that knows its tile and gold range.
 */
using LanvoRix;
using UnityEngine;

namespace Scenes.Prefabs
{
    /// <summary>
    /// The chest CIGDropChestManager drops on a cell (Builder.BuildAt): a one-cell tile, saved with
    /// the grid, holding a few gold.
    /// </summary>
    public static class DropChestPrefab
    {
        public const string Name = "DropChest";
        /// <summary>
        /// Passed to the chest as its minimum and maximum gold reward, 5 and 15.
        /// </summary>
        private const int MinGold = 5;
        private const int MaxGold = 15;

        public static GameObject Build()
        {
            return EngineLoop.BuildPrefab(() =>
            {
                GridTile tile = TilePrefab.Create(Name, 1, 1, (int)CIGEnums.SurfaceType.NONE);
                // The tile cannot be mirrored.
                tile.canMirror = false;
                GameObject go = tile.gameObject;
                go.AddComponent<Serializing>();
                go.AddComponent<Clickable>();

                DropChest chest = go.AddComponent<DropChest>();
                SceneBuilder.SetField(chest, "_tile", tile);
                SceneBuilder.SetField(chest, "_minGoldReward", MinGold);
                SceneBuilder.SetField(chest, "_maxGoldReward", MaxGold);
                // The chest's parts are attached through the tile's sprite renderer, at zero
                // offset.
                ChestParts.Add(chest, tile.spriteRenderer, Vector3.zero);
                return go;
            });
        }
    }
}
