/*
 * A road tile whose sprite depends on which neighbouring cells hold connecting roads. Types are
 * bit flags (road 1, path 2, water 4), so combined values such as 3, 5 and 6 describe tiles where
 * two types cross. Neighbour lookups go through GetRoadOfTypeAt, which bounds-checks the grid and
 * reads the tile's Road component. UpdateSprite turns the four neighbour results into a 4-bit
 * index into the sprite arrays, and IsAccessableFrom uses that index to decide which vehicles may
 * enter a crossing tile.
 */
using System;
using System.Collections.Generic;
using QUAMEZA.ExtensionMethods;
using UnityEngine;

namespace LanvoRix
{
    public class Road : MonoBehaviour
    {
        [Serializable]
        private class BridgePrefab
        {
            [SerializeField]
            private int _roadType;
            [SerializeField]
            private Road _prefab;

            public int RoadType { get { return _roadType; } }
            public Road Prefab { get { return _prefab; } }
        }

        public const int TypeRoad = 1;
        public const int TypePath = 2;
        public const int TypeWater = 4;
        /// <summary>
        /// Both arrays are indexed by the 4-bit neighbour mask, one entry for each of the 16
        /// combinations.
        /// </summary>
        public Sprite[] sprites = new Sprite[16];
        public Sprite[] foreground = new Sprite[16];
        /// <summary>
        /// ANDed with the neighbour's type and this road's type when testing connections. The
        /// default 0xff lets every type bit connect.
        /// </summary>
        [Tooltip("Used to mask interaction with other road tiles. Needed for bridges.")]
        public int interactionMask = 0xff;
        public int type;

        [SerializeField]
        private List<BridgePrefab> bridgePrefabs;

        private int _spriteIndex;
        private SpriteRenderer _foregroundRenderer;
        private GridTile _gridTile;

        //Returns null if there is no matching road
        //If includeBridges is true, returns all types of bridges that intersect the given search type
        public static Road GetRoadOfTypeAt(Grid grid, GridIndex index, int type, bool includeBridges)
        {
            // An out-of-range index returns null, so edge cells read as having no neighbour there.
            if (index.u < 0 || index.u >= grid.Size.u || index.v < 0 || index.v >= grid.Size.v)
            {
                return null;
            }

            GridTile tile = grid[index].Tile;
            if (tile != null)
            {
                try
                {
                    Road roadObject = tile.GetComponent<Road>();
                    if (roadObject != null && RoadsMatch(roadObject.type, type, includeBridges))
                    {
                        return roadObject;
                    }
                }
                catch (UnityException) // tile destroyed
                {
                    return null;
                }
            }

            return null;
        }

        public static bool RoadExists(Grid grid, GridIndex index, int type, bool includeBridges)
        {
            return GetRoadOfTypeAt(grid, index, type, includeBridges) != null;
        }

        public static bool RoadExists(Grid grid, GridIndex index, int type)
        {
            return RoadExists(grid, index, type, false);
        }

        /// <summary>
        /// With bridges included, any shared bit matches: 3 and 1 match because 3&amp;1 = 1.
        /// Without them, only equal types match.
        /// </summary>
        public static bool RoadsMatch(int type1, int type2, bool includeBridges)
        {
            if (includeBridges)
                return ((type1 & type2) > 0);

            return (type1 == type2);
        }

        public GridTile gridTile
        {
            get
            {
                if (_gridTile == null)
                    _gridTile = GetComponent<GridTile>();
                return _gridTile;
            }
        }

        public bool IsNormalRoad
        {
            // Combined types such as 3 are not normal roads and go through the direction checks in
            // IsAccessableFrom.
            get { return type == TypeRoad || type == TypePath || type == TypeWater; }
        }

        public Road GetBridgePrefab(int roadType)
        {
            // Takes the first entry whose RoadType equals the requested type, and returns null
            // when none matches.
            var matchingBridge = bridgePrefabs.Find(b => b.RoadType == roadType);

            if (matchingBridge != null)
                return matchingBridge.Prefab;
            else
                return null;
        }

        public bool CanBuildBridgeOver(int roadType)
        {
            return GetBridgePrefab(roadType) != null;
        }

        public void UpdateSprite()
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

            if (spriteRenderer == null)
                return;

            _spriteIndex = 0;

            if (gridTile != null)
            {
                var element = gridTile.element;
                if (element != null)
                {
                    var grid = element.Grid;
                    if (grid != null)
                    {
                        var index = element.Index;
                        // The index is walked around the cell and restored by the final u++. North
                        // (v-1) sets bit 0 (1), east (u+1) bit 1 (2), south (v+1) bit 2 (4) and
                        // west (u-1) bit 3 (8). For example, roads to the north and south give 1|4
                        // = 5.
                        index.v--; // search north
                        if (InteractsWithNeighbour(grid, index, type, interactionMask))
                            _spriteIndex |= 1 << 0;

                        index.v++; // search east
                        index.u++;
                        if (InteractsWithNeighbour(grid, index, type, interactionMask))
                            _spriteIndex |= 1 << 1;

                        index.u--; // search south
                        index.v++;
                        if (InteractsWithNeighbour(grid, index, type, interactionMask))
                            _spriteIndex |= 1 << 2;

                        index.v--; // search west
                        index.u--;
                        if (InteractsWithNeighbour(grid, index, type, interactionMask))
                            _spriteIndex |= 1 << 3;

                        index.u++;
                    }
                }
            }

            Sprite sprite = null;
            // If the index falls outside the sprites array, the sprite stays null and the main
            // renderer is cleared.
            if (sprites != null && _spriteIndex < sprites.Length)
            {
                sprite = sprites[_spriteIndex];
                if (foreground != null && _spriteIndex < foreground.Length && foreground[_spriteIndex] != null)
                {
                    // The foreground renderer is created once and reused. Its sprite is cleared
                    // when this index has no foreground sprite.
                    if (_foregroundRenderer == null)
                        _foregroundRenderer = CreateSpriteRendererAt(gridTile.index.u, gridTile.index.v);
                    _foregroundRenderer.sprite = foreground[_spriteIndex];
                }
                else if (_foregroundRenderer != null)
                    _foregroundRenderer.sprite = null;
            }
            spriteRenderer.sprite = sprite;
        }

        public bool IsAccessableFrom(Vehicle.Direction dir, int vehicleType)
        {
            if (IsNormalRoad)
            {
                return true;
            }

            // Indices 2 (east only), 8 (west only) and 10 (east and west) mean the tile runs east
            // to west.
            bool runsEastWest = (_spriteIndex == 2 || _spriteIndex == 8 || _spriteIndex == 10);
            bool movingEastWest = (dir == Vehicle.Direction.East || dir == Vehicle.Direction.West);
            // For this combined type, the listed vehicle type may enter only across the tile's run
            // (XOR), and every other vehicle type only along it. For example, on a tile with index
            // 10, vehicle type 1 heading North gives true XOR false = true, so it is allowed,
            // while any other vehicle type heading North is refused.
            if (type == 3)
            {
                if (vehicleType == 1)
                {
                    return runsEastWest ^ movingEastWest;
                }
                return (runsEastWest == movingEastWest);
            }
            else if (type == 5)
            {
                if (vehicleType == 4)
                {
                    return runsEastWest ^ movingEastWest;
                }
                return (runsEastWest == movingEastWest);
            }
            else if (type == 6)
            {
                if (vehicleType == 4)
                {
                    return runsEastWest ^ movingEastWest;
                }
                return (runsEastWest == movingEastWest);
            }
            // Any other combined type refuses every vehicle.
            return false;
        }

        private SpriteRenderer CreateSpriteRendererAt(int u, int v)
        {
            GameObject go = new GameObject("RoadForeground" + u + "." + v);
            go.transform.SetParent(transform, false);

            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            renderer.sharedMaterial = GetComponent<SpriteRenderer>().sharedMaterial;

            // Sorted 3 above the tile's own order on the Walkers layer, so the foreground draws
            // over things at that cell.
            renderer.sortingOrder = GridTile.GetSortingOrder(gridTile.index, gridTile.size) + 3;
            renderer.sortingLayerName = "Walkers";

            return renderer;
        }

        private bool InteractsWithNeighbour(Grid grid, GridIndex index, int type, int mask)
        {
            // The lookup includes bridges, so any neighbour sharing a type bit is found; the mask
            // then narrows it. For example, own type 1, mask 0xff and neighbour type 3 give
            // 3&1&0xff = 1, so they connect.
            var neighbour = Road.GetRoadOfTypeAt(grid, index, type, true);
            if (neighbour == null)
                return false;
            else
                return ((neighbour.type & type & mask) > 0);
        }
    }
}
