/*
 * Holds an isometric U/V grid of cells for one island. Awake fills each cell's surface type from a
 * tab-separated text asset. Each tile is stored under its anchor index and covers the cells from
 * that index back by its size. AddTileAt, RemoveAtIndex and MoveTileFrom keep the cell array and
 * the index dictionary in step, save the grid and raise the matching event. Saving writes prefab
 * names keyed by "u,v". Loading rebuilds tiles through the island's builders with the
 * deserializing flag set, which stops AddTileAt and MoveTileFrom from saving until the load ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LanvoRix
{

    [RequireComponent(typeof(LanvoRix.Serializing))]
    public class Grid : MonoBehaviour
    {
        //========================================
        #region Inspector Variables

        public int sizeU = 100;
        public int sizeV = 100;

        /// <summary>
        /// Width and height of one diamond cell. The inverse conversions use only y with a fixed
        /// half factor on x, so they undo GetPositionForGridIndex only when x is twice y, as with
        /// the default 100 by 50.
        /// </summary>
        public Vector2 elementSize = new Vector2(100f, 50f);

        /// <summary>
        /// GetZForGridPoint blends between zFar at index (0,0) and zNear toward the far corner.
        /// </summary>
        public float zNear = -2f;
        public float zFar = -1f;
        public float zRoadOffset = 1f;

        /// <summary>
        /// One text line per v row, with one tab-separated integer per u column; it is read once in
        /// Awake.
        /// </summary>
        public TextAsset elementTypes;

        /// <summary>
        /// When set, loaded buildings are wrapped by readOnlyWapper and OnSerialize writes nothing.
        /// </summary>
        public bool readOnlyGrid;
        public ReadOnlyWrapper readOnlyWapper;

        public IsometricIsland island;
        public LanvoRix.Serializing serializing;
        public LanvoRix.GridOverlay overlay;

        #endregion Inspector Variables
        //========================================


        //========================================
        #region Properties & Variables


        protected LanvoRix.GridSize size;

        /// <summary>
        /// Indexed [u, v]; Awake creates an element for every cell, so the indexers below never
        /// return null within bounds.
        /// </summary>
        protected LanvoRix.GridElement[,] elements;
        /// <summary>
        /// Keyed by each tile's anchor index, the cell with the highest u and v in its footprint;
        /// the other cells point to the tile only through elements.
        /// </summary>
        protected Dictionary<LanvoRix.GridIndex, LanvoRix.GridTile> tiles;

        /// <summary>
        /// Indexed by surface type number; an entry is true when at least one cell of the grid has
        /// that type.
        /// </summary>
        protected bool[] _availableElementTypes;

        /// <summary>
        /// While true, AddTileAt and MoveTileFrom skip saving the whole grid; OnDeserialize and
        /// StartImport set it.
        /// </summary>
        protected bool deserializing;


        public bool[] AvailableElementTypes
        {
            get
            {
                return _availableElementTypes;
            }
        }

        /// <summary>
        /// Built from the inspector fields on every call rather than from the size field set in
        /// Awake.
        /// </summary>
        public LanvoRix.GridSize Size
        {
            get
            {
                return new LanvoRix.GridSize(this.sizeU, this.sizeV);
            }
        }


        /// <summary>
        /// No bounds check; an index outside the array throws from the array access.
        /// </summary>
        public LanvoRix.GridElement this [int u, int v]
        {
            get
            {
                return this.elements[u, v];
            }
        }

        public LanvoRix.GridElement this [LanvoRix.GridIndex index]
        { 
            get
            {
                return this.elements[index.u, index.v];
            }
        }

        public LanvoRix.GridOverlay Overlay
        { 
            get
            {
                return this.overlay;
            }
        }

        public ICollection<GridTile> Tiles
        { 
            get
            {
                return tiles.Values;
            }
        }

        #endregion Properties & Variables
        //========================================


        //========================================
        #region Constructor and Destructors


        private void Awake () {
            
            if (this.sizeU <= 0 || this.sizeV <= 0) {
                // The parameter name reports sizeV when sizeU is already positive, otherwise
                // sizeU.
                throw new ArgumentException("Grid size must be positive integers", this.Size.u > 0 ? "sizeV" : "sizeU");
            }

            // Only logged, so Awake goes on; createReadOnlyPrefab would then fail when a read-only
            // grid loads a building.
            if (this.readOnlyGrid && this.readOnlyWapper == null) {
                Debug.LogError("The grid " + this.gameObject.name + " is marked read only but does not have a readonly building wapper!");
            }

            
            this.size = new GridSize(this.sizeU, this.sizeV);
            this.elements = new GridElement[this.size.u, this.size.v];
            this.tiles = new Dictionary<GridIndex, GridTile>();
            this.deserializing = false;
            

            var newAvailableElementTypes = new List<bool>();

            GridIndex index;


            string[] typeLines = new string[] {};

            if (this.elementTypes != null) {
                // Lines ending in CRLF keep a trailing '\r' after this split; the Trim before
                // parsing removes it.
                typeLines = this.elementTypes.text.Split(new char[] {'\n'});
            } else {
                Debug.LogWarning("elementTypes is null!");
            }


            for (index.v = 0; index.v < this.size.v; index.v++) {
                String[] types = new string[] {};

                // Rows past the end of the text get no columns, so every cell in them keeps the
                // empty type.
                if (index.v < typeLines.Length) {
                    types = typeLines[index.v].Split(new char[] {'\t'});
                } else {
                    Debug.LogWarning(string.Format("index.v ({0}) >= typeLines.Length ({1})", index.v, typeLines.Length));
                }

                for (index.u = 0; index.u < this.size.u; index.u++) {
                    // Stays at the empty type when the column is missing or its text fails to
                    // parse; both cases only log.
                    int type = GridTypes.empty;

                    if (index.u < types.Length) {
                        try {
                            type = Int32.Parse(types[index.u].Trim());
                        } catch (System.Exception e) {
                            Debug.LogError(string.Format("Unable to parse '{0}' at {1},{2} on {3}: {4}", types[index.u], index.u, index.v, this.island.name, e.StackTrace));
                        }
                    } else {
                        Debug.LogWarning(string.Format("[index.v ({0})] index.u ({1}) >= types.Length ({2})", index.v, index.u, types.Length));
                    }

                    GridElement element = new GridElement(this, index, type);

                    this.elements[index.u, index.v] = element;

                    // Grows the list so that the type is a valid index. For example, if the only
                    // types are 0 and 3, the array ends as [true, false, false, true].
                    while (newAvailableElementTypes.Count <= type) {
                        newAvailableElementTypes.Add(false);
                    }

                    newAvailableElementTypes[type] = true;
                }
            }

            this._availableElementTypes = newAvailableElementTypes.ToArray();
        }


        #endregion Constructor and Destructors
        //========================================


        //========================================
        #region Serialization

        public delegate void GridDeserializedEventHandler(UnityEngine.Object sender);
        public event GridDeserializedEventHandler GridDeserializedEvent;
        protected virtual void FireGridDeserializedEvent(UnityEngine.Object sender)
        {
            if (GridDeserializedEvent != null) {
                GridDeserializedEvent(sender);
            }
        }

        /// <summary>
        /// Rebuilds the saved map from scratch: values is cleared and refilled with one entry per
        /// known tile. For example, a mirrored tile named House at (5,7) is written as "5,7" =&gt;
        /// "!House". A read-only grid leaves values untouched.
        /// </summary>
        private void OnSerialize(Dictionary<string, System.Object> values)
        {
            if (!this.readOnlyGrid) {

                GameObjectManager gom = IXBERO.Core.SingletonMonobehaviour<GameObjectManager>.Instance;

                if (gom == null) {
                    Debug.LogError("Cannot serialize grid without GameObjectManager.");

                    return;
                }

                values.Clear();

                foreach (GridTile tile in this.tiles.Values) {
                    // Only prefab names the GameObjectManager knows are written, since
                    // OnDeserialize can rebuild nothing else.
                    if (gom.HavePrefabWithName(tile.name)) {
                        string key = string.Format("{0},{1}", tile.index.u, tile.index.v);
                        string val = tile.name;

                        if (tile.mirrored) {
                            val = "!" + val;
                        }

                        values[key] = val;
                    }
                }
            }
        }

        /// <summary>
        /// Roads are returned unchanged. Any other building is wrapped by the single
        /// readOnlyWapper, and that wrapper's object is built in place of the prefab.
        /// </summary>
        private GameObject createReadOnlyPrefab(GameObject buildingPrefab)
        {
            if (buildingPrefab.GetComponent<Road>() != null) {
                return buildingPrefab;
            }

            readOnlyWapper.WrapAround(buildingPrefab);
            return readOnlyWapper.gameObject;
        }

        /// <summary>
        /// Parses each "u,v" =&gt; name entry, strips the mirror mark, and builds the prefab at
        /// that index through the island's road or building builder. Once the build succeeds, it
        /// lets the new tile restore its own saved data. The event fires after all entries are
        /// done.
        /// </summary>
        private void OnDeserialize(Dictionary<string, System.Object> values)
        {
            GameObjectManager gom = IXBERO.Core.SingletonMonobehaviour<GameObjectManager>.Instance;

            if (gom == null) {
                Debug.LogError("Cannot deserialize grid without GameObjectManager.");

                return;
            }

            // Set for the whole loop so that AddTileAt or MoveTileFrom calls made while rebuilding
            // do not save the grid after every tile.
            deserializing = true;

            foreach (var pair in values) {
                bool mirrored = false;
                string name = (string)pair.Value;

                // A leading "!" marks a mirrored tile, matching what OnSerialize writes.
                if (name.StartsWith("!")) {
                    mirrored = true;
                    name = name.Substring(1);
                }
                
                if (gom.HavePrefabWithName(name)) {
                    var tokens = pair.Key.Split(new char[] {','});
                    // int.Parse throws on a key that is not two integers separated by a comma; no
                    // check is made here.
                    GridIndex index = new GridIndex(int.Parse(tokens[0]), int.Parse(tokens[1]));

                    if (index.isInvalid) {
                        Debug.LogWarning(string.Format("Grid entry {0} => {1} has invalid index.", pair.Key, pair.Value));
                    } else {
                        GameObject gameObject = gom.GetPrefabWithName(name);

                        if (readOnlyGrid) {
                            gameObject = createReadOnlyPrefab(gameObject);
                        }

                        Road road = gameObject.GetComponent<Road>();

                        // Roads go through RoadBuilder, which takes no mirror flag; everything
                        // else goes through Builder with the stored mirror flag.
                        if ((road != null && island.RoadBuilder.BuildAt(road, index, true)) || (road == null && island.Builder.BuildAt(gameObject, index, mirrored, true))) {
							// Reads the tile registered under the same index so it can reload its
							// own stored state under its per-tile key.
							GridTile tile = this.tiles[index];
                            var serializing = tile.GetComponent<LanvoRix.Serializing>();
                            if (serializing != null) {
                                serializing.Deserialize();
                            }
                        }
                    }
                } else {
                    Debug.LogWarning(string.Format("GameObjectManager does not have prefab with name {0}.", name));
                }
            }

            // Cleared before the event fires, so handlers that add or move tiles save normally.
            deserializing = false;
            this.FireGridDeserializedEvent(this);
        }

        protected void OnDeserialized()
        {
            this.island.BroadcastMessage("OnGridDeserialized", SendMessageOptions.DontRequireReceiver);
        }

        protected string GetKeyForIndex(LanvoRix.GridIndex index)
        {
            // The tile's storage key is the grid's own key plus "_Tile" and the index text, so
            // each anchor cell gets its own entry.
            return string.Format(this.serializing.StorageKey + "_Tile{0}", index.ToString());
        }

        #endregion Serialization
        //========================================


        //========================================
        #region Public Methods


        public void StartImport()
        {
            // Must be paired with FinishImport, which clears the flag and writes a single save for
            // everything added in between.
            this.deserializing = true;
        }

        public LanvoRix.GridIndex ConvertIslandCoordinateToGridIndex (Vector2 islandCoordinate, bool clamp = false) {
            GridIndex result;
           
            Vector3 pos = this.transform.position;

            // Reverses GetPositionForGridIndex relative to the grid's origin. With the origin at
            // zero and cells of 100 by 50, the point (100, -50) gives 50 + 0.5 * 100 = 100 here,
            // so u = floor(100 / 50) = 2. The v line gives 50 - 50 = 0, so v = 0, and (2,0) maps
            // forward back to (100, -50).
            float u = pos.y - islandCoordinate.y + 0.5f * (+islandCoordinate.x - pos.x);
            result.u = Mathf.FloorToInt(u / this.elementSize.y);
            // With clamp, an outside point snaps to the nearest edge cell; without it, either axis
            // out of range returns GridIndex.invalid.
            if (clamp) {
                result.u = Mathf.Clamp(result.u, 0, this.size.u - 1);
            } else if (result.u < 0 || result.u >= this.size.u) {
                return GridIndex.invalid;
            }

            float v = pos.y - islandCoordinate.y - 0.5f * (+islandCoordinate.x - pos.x);
            result.v = Mathf.FloorToInt(v / this.elementSize.y);
            if (clamp) {
                result.v = Mathf.Clamp(result.v, 0, this.size.v - 1);
            } else if (result.v < 0 || result.v >= this.size.v) {
                return GridIndex.invalid;
            }

            return result;
        }

        /// <summary>
        /// Same mapping without flooring or bounds checks, so the result can be fractional and can
        /// lie outside the grid.
        /// </summary>
        public GridPoint ConvertIslandCoordinateToGridPoint (Vector2 islandCoordinate) {
            GridPoint result;

            Vector3 pos = this.transform.position;

            float u = pos.y - islandCoordinate.y + 0.5f * (+islandCoordinate.x - pos.x);
            result.u = u / this.elementSize.y;

            float v = pos.y - islandCoordinate.y - 0.5f * (+islandCoordinate.x - pos.x);
            result.v = v / this.elementSize.y;

            return result;
        }

        public void FinishImport()
        {
            deserializing = false;
            // Saves the grid once after an import; AddTileAt skipped its per-tile saves while the
            // flag was set.
            serializing.Serialize();
        }


        /// <summary>
        /// Forward isometric mapping. With cells of 100 by 50, the point (2,0) gives ((2 - 0) * 50,
        /// (2 + 0) * -25) = (100, -50), so larger u moves right and down, and larger v moves left
        /// and down.
        /// </summary>
        public Vector2 GetPositionForGridPoint (GridPoint point)
        {
            return new Vector2(
                (point.u - point.v) * this.elementSize.x * 0.5f,
                (point.u + point.v) * this.elementSize.y * -0.5f
            );
        }

        public Vector3 GetWorldPositionForGridPoint(GridPoint point)
        {
            return this.transform.position + (Vector3)this.GetPositionForGridPoint(point);
        }

        public Vector2 GetPositionForGridIndex (GridIndex index) {
            return new Vector2(
                (index.u - index.v) * this.elementSize.x * 0.5f,
                (index.u + index.v) * this.elementSize.y * -0.5f
            );
        }

        public Vector3 GetWorldPositionForGridIndex (GridIndex index) {
            return this.transform.position + (Vector3)this.GetPositionForGridIndex(index);
        }

        public float GetZForGridIndex (GridIndex index) {
            return this.GetZForGridPoint(new GridPoint(index));
        }

        public float GetZForGridPoint (GridPoint point) {
            // The point's coordinate sum over the grid's size sum: 0 gives zFar, the far corner zNear.
            float retval = (point.u + point.v) / (this.size.u + this.size.v);
            // With a 100 by 100 grid, the point (50,50) gives 100 / 200 = 0.5, and the defaults
            // then yield -1 + (-2 + 1) * 0.5 = -1.5.
            retval = this.zFar + (this.zNear - this.zFar) * retval;

            return retval;
        }


        public delegate void GridTileAddedEventHandler(GridTile tile);
        public event GridTileAddedEventHandler GridTileAddedEvent;
        private void FireGridTileAddedEvent(GridTile tile)
        {
            if (GridTileAddedEvent != null) {
                GridTileAddedEvent(tile);
            }
        }

        public delegate void GridTileRemovedEventHandler(GridTile tile);
        public event GridTileRemovedEventHandler GridTileRemovedEvent;
        private void FireGridTileRemovedEvent(GridTile tile)
        {
            if (GridTileRemovedEvent != null) {
                GridTileRemovedEvent(tile);
            }
        }

        public delegate void GridTileMovedEventHandler(GridTile to, GridIndex from);
        public event GridTileMovedEventHandler GridTileMovedEvent;
        private void FireGridTileMovedEvent(GridTile to, GridIndex from)
        {
            if (GridTileMovedEvent != null) {
                GridTileMovedEvent(to, from);
            }
        }

        /// <summary>
        /// Uses the same prefab-name test as OnSerialize, so a save is only triggered for tiles
        /// that will appear in the saved data.
        /// </summary>
        public bool CanSerialize(GridTile tile)
        {
            GameObjectManager gom = IXBERO.Core.SingletonMonobehaviour<GameObjectManager>.Instance;

            return gom.HavePrefabWithName(tile.name);
        }

        /// <summary>
        /// Marks every cell of the tile's current footprint, which runs from index back by
        /// currentSize. For example, index (5,7) with size (2,3) fills u 5 and 4 with v 7, 6 and 5.
        /// The footprint must lie inside the grid, since the array access is not checked.
        /// </summary>
        public void AddTileAt(GridTile tile, GridIndex index, bool serialize) {
            for (int v = index.v; v > index.v - tile.currentSize.v; v--) {
                for (int u = index.u; u > index.u - tile.currentSize.u; u--) {
                    GridElement element = this.elements[u, v];

                    element.Tile = tile;
                }
            }

            if (serialize) {
                var serializing = tile.GetComponent<Serializing>();
                if (serializing != null) {
                    // Gives the tile's own data a Game storage lifecycle and a key derived from
                    // its anchor index; MoveTileFrom renames that key.
                    serializing.StorageLifecycle = IXBERO.Storage.StorageLifecycle.Game;
                    serializing.StorageKey = this.GetKeyForIndex(index);
                }
            }

            // Stored by anchor index only; FindTileAt reaches the tile through any of its cells.
            tiles[index] = tile;

            // Not saved during a load or an import, or for tiles whose prefab name the
            // GameObjectManager lacks.
            if (serialize && !deserializing && this.serializing != null && this.CanSerialize(tile)) {
                this.serializing.Serialize();
            }

            FireGridTileAddedEvent(tile);
        }

        /// <summary>
        /// The size comes from the caller, not the tile, and must match the footprint AddTileAt
        /// filled, or some cells keep pointing at the removed tile.
        /// </summary>
        public void RemoveAtIndex(GridIndex index, GridSize size, bool serialize) {
            if (!tiles.ContainsKey(index)) {
                Debug.LogWarning(string.Format("Tile does not exist at {0}.", index));

                return;
            }

            for (int v = index.v; v > index.v - size.v; v--) {
                for (int u = index.u; u > index.u - size.u; u--) {
                    GridElement element = this.elements[u, v];

                    element.Tile = null;
                }
            }

            var tile = tiles[index];

            if (serialize) {
                var serializing = tile.GetComponent<Serializing>();
                if (serializing != null) {
                    // Removes the tile's own stored data under its per-index key.
                    serializing.Delete();
                }
            }

            tiles.Remove(index);

            // Saves even while deserializing is set, unlike AddTileAt and MoveTileFrom.
            if (serialize && this.serializing != null && this.CanSerialize(tile)) {
                this.serializing.Serialize();
            }

            FireGridTileRemovedEvent(tile);
        }

        /// <summary>
        /// tile.index must already hold the new anchor when this is called, and oldIndex must hold
        /// the anchor it was registered under. The old footprint is cleared only if oldIndex is
        /// registered.
        /// </summary>
        public void MoveTileFrom(GridTile tile, GridIndex oldIndex, bool serialize) {
            int notMatchCount = 0;

            if (tiles.ContainsKey(oldIndex)) {

                // Clears the old footprint with currentSize, the shape AddTileAt filled.
                for (int v = oldIndex.v; v > oldIndex.v - tile.currentSize.v; v--) {
                    for (int u = oldIndex.u; u > oldIndex.u - tile.currentSize.u; u--) {
                        GridElement element = this.elements[u, v];

                        // Counts old cells held by some other tile or by none; the count is only
                        // reported as a warning below.
                        if (!System.Object.ReferenceEquals(element.Tile, tile)) {
                            ++notMatchCount;
                        }

                        element.Tile = null;
                    }
                }

                this.tiles.Remove (oldIndex);
            }


            if (notMatchCount > 0) {
                Debug.LogWarning(string.Format("While moving {0} from {1} to {2}, notMatchCount is {3}.", tile.name, oldIndex, tile.index, notMatchCount));
            }


            int max_u, max_v;

            // The loops stop just above max, so the anchor (5,7) with currentSize (2,3) gives max
            // (3,4) and fills u 5 and 4 with v 7, 6 and 5.
            max_v = tile.index.v - tile.currentSize.v;
            max_u = tile.index.u - tile.currentSize.u;
            for (int v = tile.index.v; v > max_v; v--) {
                for (int u = tile.index.u; u > max_u; u--) {
                    // Only logged; the assignment below is still attempted for this cell.
                    if (u < 0 || u >= size.u || v < 0 || v >= size.v) {
                        Debug.LogWarning(string.Format("While moving {0} from {1} to {2}, ({3},{4}) is oob.", tile.name, oldIndex, tile.index, u, v));
                    }

                    GridElement element = this.elements[u, v];

                    element.Tile = tile;
                }
            }

            if (serialize) {
                var serializing = tile.GetComponent<Serializing>();
                if (serializing != null) {
                    // Moves the tile's stored data to the key for its new anchor so that later
                    // loads find it there.
                    serializing.Rename(this.GetKeyForIndex(tile.index));
                }
            }

            if (tiles.ContainsKey(tile.index)) {
                Debug.LogWarning(string.Format("While moving {0} from {1} to {2}, tile.index already exists in this.tiles.", tile.name, oldIndex, tile.index));
            }

            // Overwrites any tile already registered at the new anchor after the warning above.
            tiles[tile.index] = tile;

            if (serialize && !deserializing && this.serializing != null && this.CanSerialize(tile)) {
                this.serializing.Serialize();
            }

            FireGridTileMovedEvent(tile, oldIndex);
        }

        /// <summary>
        /// Scans the footprint from the anchor downward, row by row, and returns the first tile
        /// found. It returns null only when every cell is empty, and nothing is bounds-checked.
        /// </summary>
        public LanvoRix.GridTile FindTileAt (LanvoRix.GridIndex index, LanvoRix.GridSize size) {
            GridTile retval;
            
            for (int v = index.v; v > index.v - size.v; v--) {
                for (int u = index.u; u > index.u - size.u; u--) {
                    GridElement element = this.elements[u, v];

                    retval = element.Tile;

                    if (retval != null) {
                        return retval;
                    }
                }
            }

            return null;
        }

        public IEnumerator<GridTile> GetTileEnumerator () {
            return this.tiles.Values.GetEnumerator();
        }

        /// <summary>
        /// Collects the tiles in the cells bordering the footprint's four sides; diagonal corner
        /// cells are not checked. A neighbour that touches several border cells is added once per
        /// cell, so the list can hold duplicates.
        /// </summary>
        public List<GridTile> GetNeighbourTiles (LanvoRix.GridTile tile) {
            List<GridTile> retval = new List<GridTile>();

            GridIndex index = tile.index;
            GridSize size = tile.size;

            for (int v = index.v; v > index.v - size.v; v--) {
                // The column just past the anchor side (u + 1) and the column just before the far
                // side (u - size.u), for each row of the footprint.
                foreach (int u in (new int[] {index.u + 1, index.u - size.u})) {
                    GridIndex i = new GridIndex(u, v);

                    if (!this.IsWithinBounds(i)) {
                        continue;
                    }

                    GridElement element = this.elements[u, v];

                    if (element.Tile != null) {
                        retval.Add(element.Tile);
                    }
                }
            }

            for (int u = index.u; u > index.u - size.u; u--) {
                // The same check for the rows just past each v edge, for each column of the
                // footprint.
                foreach (int v in (new int[] {index.v + 1, index.v - size.v})) {
                    var i = new GridIndex(u, v);

                    if (!this.IsWithinBounds(i)) {
                        continue;
                    }

                    GridElement element = this.elements[u, v];

                    if (element.Tile != null) {
                        retval.Add(element.Tile);
                    }
                }
            }

            return retval;
        }


        public bool IsWithinBounds(LanvoRix.GridIndex index) {
            return !index.isInvalid && index.u < Size.u && index.v < Size.v;
        }
        /// <summary>
        /// Checks raw coordinates directly, including the lower bound, without building a
        /// GridIndex.
        /// </summary>
        public bool IsWithinBounds(int u, int v) {
            return u >= 0 && v >= 0 && u < Size.u && v < Size.v;
        }

        #endregion Public Methods
        //========================================
    }

} // namespace LanvoRix
