using System.Collections.Generic;
using IXBERO.Core;
using LanvoRix.Tracking;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Places buildings on the island's grid. While the player places a new building or moves one,
    /// the Builder holds its tile (CurrentTile), moves it to the cell under the finger and tints
    /// the cells below it green where it may stand and red where not; FinishBuild puts it on the
    /// grid and starts its construction. BuildAt places a tile straight away (loading a save, a
    /// drop chest).
    /// </summary>
    [RequireComponent(typeof(IsometricIsland))]
    public class Builder : MonoBehaviour
    {
        private static readonly Color AllowedColor = new Color(0f, 1f, 0f, 0.5f);
        private static readonly Color DeniedColor = new Color(1f, 0f, 0f, 0.5f);

        private IsometricIsland _island;
        private GridTile _currentTile;
        private bool _isMoving;
        private GridIndex _originalIndex;
        private bool _originalMirrored;
        private bool _canBuild;
        private readonly List<GridElement> _tintedElements = new List<GridElement>();

        public bool IsBuilding
        {
            get { return _currentTile != null; }
        }

        public GridTile CurrentTile
        {
            get { return _currentTile; }
        }

        /// <summary>
        /// True while the tile being placed stands on free, unlocked cells of its surface type and,
        /// for a new building that takes time to build, a crane is free (looked at anew on every
        /// read, so a placement waiting for a crane may finish once one is free).
        /// </summary>
        public bool CanBuild
        {
            get { return IsBuilding && _canBuild && HasFreeCrane(); }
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
        /// Starts placing a copy of a building prefab, or moving a building that stands on the
        /// grid (isMoving, where the object itself is passed).
        /// </summary>
        public void BeginBuild(GameObject building, bool isMoving)
        {
            if (IsBuilding)
            {
                CancelBuild();
            }

            GridTile tile;
            if (isMoving)
            {
                tile = building.GetComponent<GridTile>();
                if (tile == null || tile.status != GridTile.Status.Created)
                {
                    Debug.LogWarning(string.Format("{0} cannot be moved.", building.name));
                    return;
                }
                _isMoving = true;
                _originalIndex = tile.index;
                _originalMirrored = tile.mirrored;
                _currentTile = tile;
                tile.status = GridTile.Status.Moving;
                PlaceAt(tile.index);
            }
            else
            {
                GameObject instance = Instantiate(building, Grid.transform);
                instance.name = building.name;
                instance.SetActive(true);
                tile = instance.GetComponent<GridTile>();
                _isMoving = false;
                _currentTile = tile;
                tile.status = GridTile.Status.Preview;
                PlaceAt(FindStartIndex(tile));
            }
        }

        /// <summary>
        /// Moves the tile so that its front cell is the one under the island position. The drag
        /// passes true while the finger moves and false when it lifts; both place the tile.
        /// </summary>
        public void UpdatePosition(Vector2 position, bool dragging)
        {
            if (!IsBuilding)
            {
                return;
            }
            PlaceAt(Grid.ConvertIslandCoordinateToGridIndex(position, true));
        }

        /// <summary>
        /// Mirrors the tile being placed, if it may be mirrored.
        /// </summary>
        public void Mirror()
        {
            if (!IsBuilding || !_currentTile.canMirror)
            {
                return;
            }
            _currentTile.mirrored = !_currentTile.mirrored;
            PlaceAt(_currentTile.index);
        }

        /// <summary>
        /// Drops a new building, or puts a moved one back where it was.
        /// </summary>
        public void CancelBuild()
        {
            if (!IsBuilding)
            {
                return;
            }

            ClearTint();
            GridTile tile = _currentTile;
            _currentTile = null;

            if (_isMoving)
            {
                _isMoving = false;
                tile.mirrored = _originalMirrored;
                tile.index = _originalIndex;
                tile.UpdateTransform();
                tile.status = GridTile.Status.Created;
            }
            else
            {
                Island.destroyer.DestroyTile(tile);
            }
        }

        /// <summary>
        /// Puts the tile on the grid where it stands (the caller has paid for a new building). A
        /// new building then starts its construction, at once when immediately.
        /// </summary>
        public void FinishBuild(bool immediately)
        {
            if (!CanBuild)
            {
                return;
            }

            ClearTint();
            GridTile tile = _currentTile;
            _currentTile = null;

            if (_isMoving)
            {
                _isMoving = false;
                if (tile.mirrored == _originalMirrored)
                {
                    Grid.MoveTileFrom(tile, _originalIndex, true);
                }
                else
                {
                    // The grid frees the cells of the shape the tile has now, so a tile flipped
                    // while moving leaves in its old shape and comes back, saved anew, in the new.
                    GridSize oldSize = new GridSize(tile.currentSize.v, tile.currentSize.u);
                    Grid.RemoveAtIndex(_originalIndex, oldSize, true);
                    Grid.AddTileAt(tile, tile.index, true);
                    tile.GetComponent<Serializing>().Serialize();
                }
                tile.status = GridTile.Status.Created;
                return;
            }

            tile.status = GridTile.Status.Created;
            Grid.AddTileAt(tile, tile.index, true);

            Building building = tile.GetComponent<Building>();
            if (building != null)
            {
                CIGBuilding cigBuilding = building as CIGBuilding;
                if (cigBuilding != null && CIGTutorialManager.IsAvailable)
                {
                    CIGTutorialManager.Instance.OverrideBuildingConstructionTime(cigBuilding);
                }
                Singleton<Trackers>.Instance.Track(new BuildingAction(BuildingAction.Actions.Construction, building.CachedName));
                building.StartConstruction(immediately);
            }
        }

        /// <summary>
        /// Places a copy of the prefab with its front cell at index, without any check but that
        /// the cells are inside the grid and free. With serialize the tile gets its storage key.
        /// </summary>
        public bool BuildAt(GameObject prefab, GridIndex index, bool mirrored, bool serialize)
        {
            GridTile prefabTile = prefab.GetComponent<GridTile>();
            if (prefabTile == null)
            {
                Debug.LogWarning(string.Format("{0} has no GridTile and cannot be built.", prefab.name));
                return false;
            }

            GridSize size = mirrored ? new GridSize(prefabTile.gridSizeV, prefabTile.gridSizeU) : new GridSize(prefabTile.gridSizeU, prefabTile.gridSizeV);
            if (!Grid.IsWithinBounds(index) || index.u - size.u + 1 < 0 || index.v - size.v + 1 < 0)
            {
                Debug.LogWarning(string.Format("{0} does not fit on the grid at {1}.", prefab.name, index));
                return false;
            }
            if (Grid.FindTileAt(index, size) != null)
            {
                Debug.LogWarning(string.Format("{0} cannot be built at {1}: the cells are taken.", prefab.name, index));
                return false;
            }

            GameObject instance = Instantiate(prefab, Grid.transform);
            instance.name = prefab.name;
            instance.SetActive(true);

            GridTile tile = instance.GetComponent<GridTile>();
            tile.mirrored = mirrored;
            tile.index = index;
            Grid.AddTileAt(tile, index, serialize);
            tile.UpdateTransform();
            tile.status = GridTile.Status.Created;
            return true;
        }

        /// <summary>
        /// Whether a tile may stand on the cell: unlocked, of the tile's surface type (any land
        /// when it asks for none) and free of other tiles.
        /// </summary>
        private static bool IsAllowed(GridElement element, GridTile tile)
        {
            if (!element.Unlocked)
            {
                return false;
            }
            bool typeMatches = tile.requiredGridType == (int)CIGEnums.SurfaceType.NONE ? element.Type != GridTypes.empty : element.Type == tile.requiredGridType;
            return typeMatches && (element.Tile == null || element.Tile == tile);
        }

        private bool IsAllowedAt(GridTile tile, GridIndex index)
        {
            GridSize size = tile.currentSize;
            for (int v = index.v; v > index.v - size.v; v--)
            {
                for (int u = index.u; u > index.u - size.u; u--)
                {
                    if (!Grid.IsWithinBounds(u, v) || !IsAllowed(Grid[u, v], tile))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The allowed cell nearest to the middle of the camera's view, or that middle cell when
        /// none is allowed.
        /// </summary>
        private GridIndex FindStartIndex(GridTile tile)
        {
            Vector2 centre = Island.islandCamera != null ? (Vector2)Island.islandCamera.transform.position : (Vector2)Grid.transform.position;
            GridIndex start = Grid.ConvertIslandCoordinateToGridIndex(centre, true);
            int maxRadius = Mathf.Max(Grid.Size.u, Grid.Size.v);

            for (int radius = 0; radius <= maxRadius; radius++)
            {
                for (int du = -radius; du <= radius; du++)
                {
                    for (int dv = -radius; dv <= radius; dv++)
                    {
                        if (Mathf.Max(Mathf.Abs(du), Mathf.Abs(dv)) != radius)
                        {
                            continue;
                        }
                        GridIndex index = new GridIndex(start.u + du, start.v + dv);
                        if (Grid.IsWithinBounds(index) && IsAllowedAt(tile, index))
                        {
                            return index;
                        }
                    }
                }
            }
            return start;
        }

        /// <summary>
        /// Moves the tile to index, kept inside the grid, and tints the cells it covers.
        /// </summary>
        private void PlaceAt(GridIndex index)
        {
            GridTile tile = _currentTile;
            GridSize size = tile.currentSize;
            index.u = Mathf.Clamp(index.u, size.u - 1, Grid.Size.u - 1);
            index.v = Mathf.Clamp(index.v, size.v - 1, Grid.Size.v - 1);

            tile.index = index;
            tile.UpdateTransform();

            ClearTint();
            _canBuild = true;
            for (int v = index.v; v > index.v - size.v; v--)
            {
                for (int u = index.u; u > index.u - size.u; u--)
                {
                    GridElement element = Grid[u, v];
                    bool allowed = IsAllowed(element, tile);
                    element.Color = allowed ? AllowedColor : DeniedColor;
                    _tintedElements.Add(element);
                    _canBuild &= allowed;
                }
            }
        }

        private bool HasFreeCrane()
        {
            Building building = _currentTile.GetComponent<Building>();
            if (_isMoving || building == null || building.constructionTime <= 0)
            {
                return true;
            }
            CIGBuilderManager builderManager = SingletonMonobehaviour<CIGBuilderManager>.Instance;
            return builderManager.CurrentBuildCount < builderManager.MaxBuildCount;
        }

        private void ClearTint()
        {
            for (int i = 0; i < _tintedElements.Count; i++)
            {
                _tintedElements[i].Color = GridOverlay.TransparentColor;
            }
            _tintedElements.Clear();
        }
    }
}
