/*
 * Assembles one island's object tree as a prefab. Build and BuildReadOnly both run Create inside
 * EngineLoop.BuildPrefab and return the CityIsland on the result. Create adds the root's
 * components and calls CreateGrid for the child Grid and its GridOverlay. It then fills the
 * components' fields from the catalogue row, many of them private fields set by name through
 * SceneBuilder.SetField. Whether a ReadOnlyWrapper was passed is the one switch between the two
 * kinds of island. It decides the storage keys, the grid's mode, and whether initial tiles, drop
 * chests, creatures and balloons are set up.
 */
using System.Collections.Generic;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

namespace Scenes.Prefabs
{
    /// <summary>
    /// An island of islands.txt as CIGIslandsManager loads it: the root with IsometricIsland,
    /// CityIsland (the shop's buildings), CIGExpansions (its blocks and buy signs), the Builder,
    /// RoadBuilder and Destroyer, its IslandState, the drop chest's manager, the spawner of its
    /// creatures, its speech balloons and a Serializing keyed "&lt;Island&gt;Island"; below it the
    /// Grid of the island's cell types, saved under "&lt;Island&gt;Grid", with its GridOverlay. The
    /// read-only copy shows another player's island: its grid builds ReadOnlyWrapper copies, it
    /// sells no blocks, drops no chests and has no creatures or balloons, and it keeps its records
    /// apart ("Visiting&lt;Island&gt;...").
    /// </summary>
    public static class IslandPrefab
    {
        /// <summary>
        /// Put in front of the island name in every storage key of a read-only copy, so the visited
        /// island's island, grid and expansion records sit under keys apart from the player's own
        /// island of the same name.
        /// </summary>
        private const string ReadOnlyPrefix = "Visiting";

        public static CityIsland Build(IslandCatalogue.IslandRow row, Camera camera, List<CIGBuilding> buildings, CIGBuySign buySign, GameObject dropChest)
        {
            // A null wrapper selects the player's-island path in Create; buySign and dropChest are
            // read only on that path.
            GameObject prefab = EngineLoop.BuildPrefab(() => Create(row, camera, buildings, buySign, dropChest, null));
            return prefab.GetComponent<CityIsland>();
        }

        public static CityIsland BuildReadOnly(IslandCatalogue.IslandRow row, Camera camera, List<CIGBuilding> buildings, ReadOnlyWrapper wrapper)
        {
            // With no buy sign, the read-only island's expansions get a null _buySignPrefab;
            // dropChest is never read when a wrapper is given.
            GameObject prefab = EngineLoop.BuildPrefab(() => Create(row, camera, buildings, null, null, wrapper));
            return prefab.GetComponent<CityIsland>();
        }

        private static GameObject Create(IslandCatalogue.IslandRow row, Camera camera, List<CIGBuilding> buildings, CIGBuySign buySign, GameObject dropChest, ReadOnlyWrapper wrapper)
        {
            // The read-only mode is decided solely by whether a wrapper was passed.
            bool readOnly = wrapper != null;
            // For an island <Island>, the player's keys become "<Island>Island", "<Island>Grid"
            // and "<Island>Expansions", and the read-only copy's keys become
            // "Visiting<Island>Island" and so on.
            string keyPrefix = readOnly ? ReadOnlyPrefix + row.Island : row.Island.ToString();

            // The object name takes a "ReadOnly" suffix, while the storage keys take the
            // "Visiting" prefix; the two are separate.
            GameObject root = new GameObject(readOnly ? row.Island + "ReadOnly" : row.Island.ToString());
            // This Serializing is kept in a local because the drop chest manager is later given
            // the same one, so its records go under the island's key.
            Serializing serializing = root.AddComponent<Serializing>();
            serializing.StorageKey = keyPrefix + "Island";
            serializing.StorageLifecycle = StorageLifecycle.Game;
            IsometricIsland isometricIsland = root.AddComponent<IsometricIsland>();
            Builder builder = root.AddComponent<Builder>();
            root.AddComponent<RoadBuilder>();
            Destroyer destroyer = root.AddComponent<Destroyer>();
            root.AddComponent<IslandState>();
            CIGExpansions expansions = root.AddComponent<CIGExpansions>();
            CityIsland cityIsland = root.AddComponent<CityIsland>();

            // The grid is built only after IsometricIsland exists, because CreateGrid stores that
            // component in grid.island; the island's own grid field is filled right after.
            Grid grid = CreateGrid(root, row, keyPrefix, isometricIsland, wrapper);

            isometricIsland.grid = grid;
            isometricIsland.islandCamera = camera;
            isometricIsland.destroyer = destroyer;
            isometricIsland.islandBounds = GridBounds(row);
            // A read-only copy leaves _initialTiles unset.
            if (!readOnly)
            {
                SceneBuilder.SetField(isometricIsland, "_initialTiles", row.InitialTiles);
            }

            // Blocks are square: the same BlockSize is used for both the u and v sides.
            SceneBuilder.SetField(expansions, "_blockSizeU", row.BlockSize);
            SceneBuilder.SetField(expansions, "_blockSizeV", row.BlockSize);
            SceneBuilder.SetField(expansions, "_definitions", Definitions(row));
            SceneBuilder.SetField(expansions, "_buySignPrefab", buySign);
            SceneBuilder.SetField(expansions, "_basePriceCash", row.BlockPrice);
            SceneBuilder.SetField(expansions, "_buySignChestGold", row.ChestGold);
            SceneBuilder.SetField(expansions, "_storageKey", keyPrefix + "Expansions");
            SceneBuilder.SetField(expansions, "_storageLifecycle", StorageLifecycle.Game);

            cityIsland.island = row.Island;
            cityIsland.isometricIsland = isometricIsland;
            cityIsland.expansions = expansions;
            // Buildings are sorted into shop lists by type test. A CIGResidentialBuilding,
            // CIGCommercialBuilding or CIGCommunityBuilding (or a subclass of one) goes to its own
            // list. Only an object whose exact type is CIGBuilding becomes decoration, so a
            // subclass of CIGBuilding outside those three lands in no list.
            SceneBuilder.SetField(cityIsland, "_residential", Shop(buildings, b => b is CIGResidentialBuilding));
            SceneBuilder.SetField(cityIsland, "_commercial", Shop(buildings, b => b is CIGCommercialBuilding));
            SceneBuilder.SetField(cityIsland, "_community", Shop(buildings, b => b is CIGCommunityBuilding));
            SceneBuilder.SetField(cityIsland, "_decoration", Shop(buildings, b => b.GetType() == typeof(CIGBuilding)));

            if (!readOnly)
            {
                // The drop chest manager reuses the grid, expansions, builder and Serializing made
                // above, rather than finding them itself.
                CIGDropChestManager dropChests = root.AddComponent<CIGDropChestManager>();
                SceneBuilder.SetField(dropChests, "_grid", grid);
                SceneBuilder.SetField(dropChests, "_expansions", expansions);
                SceneBuilder.SetField(dropChests, "_builder", builder);
                SceneBuilder.SetField(dropChests, "_dropChestPrefab", dropChest);
                SceneBuilder.SetField(dropChests, "_serializing", serializing);
                // Only one fallback location is given: the middle of the first unlocked block,
                // from FallbackDropChestLocation.
                SceneBuilder.SetField(dropChests, "_defaultFallbackDropChestLocations", new GridIndex[] { FallbackDropChestLocation(row) });

                CIGCreatureSpawner creatures = root.AddComponent<CIGCreatureSpawner>();
                // Looks up the creature prefab by its name when this island is built, so that
                // prefab must already be findable at that point.
                SceneBuilder.SetField(creatures, "_creaturePrefab", IslandBuilder.FindPrefab(CreaturePrefab.Name).GetComponent<CIGMovingUnit>());

                BalloonPrefabs.AddTo(root, isometricIsland);
            }
            return root;
        }

        private static Grid CreateGrid(GameObject root, IslandCatalogue.IslandRow row, string keyPrefix, IsometricIsland isometricIsland, ReadOnlyWrapper wrapper)
        {
            // The grid sits on its own child object so that it can carry a second Serializing with
            // its own key.
            GameObject gridObject = new GameObject("Grid");
            // With worldPositionStays false, the child keeps its default local position, so the
            // grid's origin is at the root's origin.
            gridObject.transform.SetParent(root.transform, false);
            Serializing serializing = gridObject.AddComponent<Serializing>();
            serializing.StorageKey = keyPrefix + "Grid";
            serializing.StorageLifecycle = StorageLifecycle.Game;

            Grid grid = gridObject.AddComponent<Grid>();
            grid.sizeU = row.SizeU;
            grid.sizeV = row.SizeV;
            // The cell size comes from TilePrefab, the same size that GridBounds uses, so the grid
            // and the island bounds agree.
            grid.elementSize = new Vector2(TilePrefab.CellWidth, TilePrefab.CellHeight);
            // Resources.Load gives null when nothing is found at row.GridPath, so a wrong path
            // leaves the grid without element types.
            grid.elementTypes = Resources.Load<TextAsset>(row.GridPath);
            // Both fields come from the same wrapper: readOnlyGrid is true exactly when a wrapper
            // is set.
            grid.readOnlyGrid = wrapper != null;
            grid.readOnlyWapper = wrapper;
            grid.island = isometricIsland;
            grid.serializing = serializing;

            GameObject overlayObject = new GameObject("GridOverlay");
            overlayObject.transform.SetParent(gridObject.transform, false);
            GridOverlay overlay = overlayObject.AddComponent<GridOverlay>();
            overlay.grid = grid;
            // Each island's overlay gets its own new 1×1 texture.
            overlay.tileTexture = new Texture2D(1, 1);
            overlay.tileTexture.name = "GridOverlayTile";
            // The grid and the overlay point at each other; each side is assigned here.
            grid.overlay = overlay;
            return grid;
        }

        /// <summary>
        /// The box around the grid's diamond: the cell (0,0) is at the top, u runs down to the
        /// right and v down to the left.
        /// </summary>
        private static Bounds GridBounds(IslandCatalogue.IslandRow row)
        {
            // Cell (0,0) is at y 0. Each step in u moves half a cell right and down, and each step
            // in v moves half a cell left and down. So the diamond spans (SizeU+SizeV) half-cells
            // across and down, from x = -SizeV·halfWidth to x = SizeU·halfWidth.
            float halfWidth = TilePrefab.CellWidth * 0.5f;
            float halfHeight = TilePrefab.CellHeight * 0.5f;
            // Worked example: a 4×2 grid with cells 2 wide and 1 high gives halfWidth 1 and
            // halfHeight 0.5. The centre is ((4-2)·1·0.5, -(6)·0.5·0.5) = (1, -1.5). The size is
            // (6·1, 6·0.5) = (6, 3). The depth is always 100.
            Vector3 centre = new Vector3((row.SizeU - row.SizeV) * halfWidth * 0.5f, -(row.SizeU + row.SizeV) * halfHeight * 0.5f, 0f);
            Vector3 size = new Vector3((row.SizeU + row.SizeV) * halfWidth, (row.SizeU + row.SizeV) * halfHeight, 100f);
            return new Bounds(centre, size);
        }

        /// <summary>
        /// One definition per block islands.txt names: unlocked in a new game, or unlocked only by
        /// the game.
        /// </summary>
        private static CIGExpansionDefinition[] Definitions(IslandCatalogue.IslandRow row)
        {
            // Unlocked blocks are processed before automatic ones. Definition reuses an entry with
            // the same (u, v), so a block listed in both lists gets one definition with both flags
            // set. A block repeated within one list is not duplicated either. The array keeps the
            // order in which blocks first appear.
            List<CIGExpansionDefinition> definitions = new List<CIGExpansionDefinition>();
            foreach (GridIndex block in row.UnlockedBlocks)
            {
                Definition(definitions, row, block).initiallyUnlocked = true;
            }
            foreach (GridIndex block in row.AutomaticBlocks)
            {
                Definition(definitions, row, block).automaticUnlock = true;
            }
            return definitions.ToArray();
        }

        private static CIGExpansionDefinition Definition(List<CIGExpansionDefinition> definitions, IslandCatalogue.IslandRow row, GridIndex block)
        {
            // This is a linear search by coordinates; the first match is returned and changed by
            // the caller.
            foreach (CIGExpansionDefinition existing in definitions)
            {
                if (existing.u == block.u && existing.v == block.v)
                {
                    return existing;
                }
            }
            // Each definition is a new runtime ScriptableObject instance.
            CIGExpansionDefinition definition = ScriptableObject.CreateInstance<CIGExpansionDefinition>();
            // For example, block (2,3) of <Island> is named "<Island>Block2_3".
            definition.name = string.Format("{0}Block{1}_{2}", row.Island, block.u, block.v);
            definition.u = block.u;
            definition.v = block.v;
            definition.island = row.Island;
            definitions.Add(definition);
            return definition;
        }

        private static CIGBuilding[] Shop(List<CIGBuilding> buildings, System.Predicate<CIGBuilding> kind)
        {
            // FindAll returns a new list, so each shop array is independent of the others; a kind
            // with no matches gives an empty array.
            return buildings.FindAll(kind).ToArray();
        }

        /// <summary>The middle of the first block a new game starts with.</summary>
        private static GridIndex FallbackDropChestLocation(IslandCatalogue.IslandRow row)
        {
            // With no unlocked blocks, the block at (0,0) is used instead.
            GridIndex block = row.UnlockedBlocks.Count > 0 ? row.UnlockedBlocks[0] : new GridIndex(0, 0);
            // Integer division: a BlockSize of 5 gives half 2.
            int half = row.BlockSize / 2;
            // Example: BlockSize 8, first unlocked block (1,0) and a 20×20 grid give (min(8+4,
            // 19), min(0+4, 19)) = (12, 4). The Min calls keep the cell inside the grid when a
            // block reaches past its edge.
            return new GridIndex(Mathf.Min(block.u * row.BlockSize + half, row.SizeU - 1), Mathf.Min(block.v * row.BlockSize + half, row.SizeV - 1));
        }
    }
}
