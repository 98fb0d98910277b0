using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// The road tool. Between BeginRoad and CancelRoad every tapped cell gets the chosen road,
    /// walkway or river (a bridge where it crosses another kind), or, when no prefab was chosen,
    /// loses its road. Neighbouring roads then join up their sprites.
    /// </summary>
    [RequireComponent(typeof(IsometricIsland))]
    public class RoadBuilder : MonoBehaviour
    {
        /// <summary>
        /// Matches every road type, for finding the neighbours whose sprites must be updated.
        /// </summary>
        private const int AnyRoadType = 0xff;

        private IsometricIsland _island;
        private Road _roadPrefab;
        private bool _isBuildingRoad;

        public bool IsBuildingRoad
        {
            get { return _isBuildingRoad; }
        }

        private IsometricIsland Island
        {
            get
            {
                if (_island == null)
                {
                    _island = GetComponent<IsometricIsland>();
                }
                return _island;
            }
        }

        private Grid Grid
        {
            get { return Island.grid; }
        }

        /// <summary>
        /// Starts placing roads of the prefab's kind; null removes roads instead.
        /// </summary>
        public void BeginRoad(Road roadPrefab)
        {
            _roadPrefab = roadPrefab;
            _isBuildingRoad = true;
        }

        public void CancelRoad()
        {
            _roadPrefab = null;
            _isBuildingRoad = false;
        }

        /// <summary>
        /// Builds (or removes) a road on a tapped cell. Only unlocked cells change; a road goes on
        /// a free cell of its surface type, or over a road of another kind where the two make a
        /// bridge.
        /// </summary>
        public void PlaceRoad(GridIndex index)
        {
            if (!_isBuildingRoad || !Grid.IsWithinBounds(index))
            {
                return;
            }

            GridElement element = Grid[index];
            if (!element.Unlocked)
            {
                return;
            }

            GridTile existingTile = element.Tile;
            Road existingRoad = existingTile != null ? existingTile.GetComponent<Road>() : null;

            if (_roadPrefab == null)
            {
                if (existingRoad != null)
                {
                    RemoveRoad(existingRoad);
                    UpdateSpritesAround(index);
                }
                return;
            }

            if (existingTile == null)
            {
                int requiredType = _roadPrefab.gridTile.requiredGridType;
                bool typeMatches = requiredType == (int)CIGEnums.SurfaceType.NONE ? element.Type != GridTypes.empty : element.Type == requiredType;
                if (typeMatches)
                {
                    BuildAt(_roadPrefab, index, true);
                }
                return;
            }

            if (existingRoad != null && existingRoad.IsNormalRoad && existingRoad.type != _roadPrefab.type)
            {
                Road bridgePrefab = existingRoad.GetBridgePrefab(_roadPrefab.type);
                if (bridgePrefab != null)
                {
                    RemoveRoad(existingRoad);
                    BuildAt(bridgePrefab, index, true);
                }
            }
        }

        /// <summary>
        /// Places a copy of the road prefab on a free cell and joins it to its neighbours. With
        /// serialize the tile gets its storage key.
        /// </summary>
        public bool BuildAt(Road roadPrefab, GridIndex index, bool serialize)
        {
            if (!Grid.IsWithinBounds(index) || Grid[index].Tile != null)
            {
                Debug.LogWarning(string.Format("Road {0} cannot be built at {1}.", roadPrefab.name, index));
                return false;
            }

            GameObject instance = Instantiate(roadPrefab.gameObject, Grid.transform);
            instance.name = roadPrefab.name;
            instance.SetActive(true);

            GridTile tile = instance.GetComponent<GridTile>();
            tile.index = index;
            Grid.AddTileAt(tile, index, serialize);
            tile.UpdateTransform();
            tile.status = GridTile.Status.Created;

            UpdateSpritesAround(index);
            return true;
        }

        private void RemoveRoad(Road road)
        {
            Island.destroyer.DestroyTile(road.gridTile);
        }

        /// <summary>
        /// Updates the sprites of the road on the cell and of the roads beside it.
        /// </summary>
        private void UpdateSpritesAround(GridIndex index)
        {
            UpdateSpriteAt(index);
            UpdateSpriteAt(new GridIndex(index.u, index.v - 1));
            UpdateSpriteAt(new GridIndex(index.u + 1, index.v));
            UpdateSpriteAt(new GridIndex(index.u, index.v + 1));
            UpdateSpriteAt(new GridIndex(index.u - 1, index.v));
        }

        private void UpdateSpriteAt(GridIndex index)
        {
            Road road = Road.GetRoadOfTypeAt(Grid, index, AnyRoadType, true);
            if (road != null)
            {
                road.UpdateSprite();
            }
        }
    }
}
