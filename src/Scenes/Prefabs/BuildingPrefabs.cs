using System;
using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

namespace Scenes.Prefabs
{
    /// <summary>
    /// The building prefabs of buildings.txt, each named as its row (the prefab name is the
    /// building's storage and localization name): the building class of its kind on a tile of its
    /// size, with the Serializing and GridTileIconManager that Building uses. An unlock building
    /// also gets the vehicle that travels from it once it is activated, that vehicle's path, and
    /// the horn that a tap on it sounds (CIGPlayOnClick).
    /// </summary>
    public static class BuildingPrefabs
    {
        /// <summary>The gold that upgrading an unlock building at once costs (CIGUnlockBuilding._instantGoldCost).</summary>
        private const int UnlockInstantGoldCost = 50;
        /// <summary>How many cells the vehicle of an unlock building travels out to sea.</summary>
        private const int VehiclePathCells = 8;

        public static List<CIGBuilding> Build(List<IslandCatalogue.BuildingRow> rows, List<IslandCatalogue.IslandRow> islands)
        {
            List<CIGBuilding> prefabs = new List<CIGBuilding>();
            foreach (IslandCatalogue.BuildingRow row in rows)
            {
                GameObject prefab = EngineLoop.BuildPrefab(() => Create(row, islands));
                prefabs.Add(prefab.GetComponent<CIGBuilding>());
            }
            return prefabs;
        }

        private static GameObject Create(IslandCatalogue.BuildingRow row, List<IslandCatalogue.IslandRow> islands)
        {
            GridTile tile = TilePrefab.Create(row.Name, row.SizeU, row.SizeV, row.Surface);
            GameObject go = tile.gameObject;
            go.AddComponent<Serializing>();
            go.AddComponent<GridTileIconManager>();

            CIGBuilding building;
            switch (row.Kind)
            {
                case "Residential":
                    CIGResidentialBuilding residential = go.AddComponent<CIGResidentialBuilding>();
                    residential.maxPeopleBaseValue = row.Value;
                    building = residential;
                    break;
                case "Commercial":
                    CIGCommercialBuilding commercial = go.AddComponent<CIGCommercialBuilding>();
                    commercial.maxEmployeesBaseValue = row.Value;
                    commercial.baseProfitCurrencies = row.Profit;
                    commercial.profitTime = row.ProfitSeconds;
                    building = commercial;
                    break;
                case "Community":
                    building = go.AddComponent<CIGCommunityBuilding>();
                    building.baseHappinessValue = row.Value;
                    break;
                case "Decoration":
                    building = go.AddComponent<CIGBuilding>();
                    building.baseHappinessValue = row.Value;
                    break;
                case "Unlock":
                    building = Unlock(go, row, islands);
                    break;
                default:
                    throw new InvalidOperationException(string.Format("Building {0} has an unknown kind {1}.", row.Name, row.Kind));
            }

            building.constructionTime = row.BuildSeconds;
            building.initialPurchasePrice = row.Price;
            building.maximumLevel = row.MaxLevel;
            building.unlockLevels = row.UnlockLevels;
            building.baseUpgradeCost = row.UpgradeCost;
            building.constructionXP = row.Xp;
            building.stringReference = row.Name;
            building.strictMax = row.StrictMax;
            building.checkForRoad = row.NeedsRoad;
            return go;
        }

        /// <summary>
        /// Activated (level 0 to 1) once the block under it is bought; it stands on the island
        /// whose initial tiles hold it.
        /// </summary>
        private static CIGUnlockBuilding Unlock(GameObject go, IslandCatalogue.BuildingRow row, List<IslandCatalogue.IslandRow> islands)
        {
            CIGUnlockBuilding unlock = go.AddComponent<CIGUnlockBuilding>();
            unlock.unlocksIsland = row.Unlocks;
            unlock.activatable = true;
            SceneBuilder.SetField(unlock, "_instantGoldCost", UnlockInstantGoldCost);

            // The vehicle leaves towards the nearer end of the island along u.
            float direction = 1f;
            foreach (IslandCatalogue.IslandRow island in islands)
            {
                GridIndex index;
                if (FindInitialTile(island, row.Name, out index))
                {
                    unlock.island = island.Island;
                    direction = index.u >= island.SizeU / 2 ? 1f : -1f;
                    break;
                }
            }

            GameObject pathObject = new GameObject("VehiclePath");
            pathObject.transform.SetParent(go.transform, false);
            Splines.BezierSpline path = pathObject.AddComponent<Splines.BezierSpline>();
            Vector3 start = new Vector3(0f, TilePrefab.CellHeight * 0.5f, 0f);
            Vector3 step = new Vector3(direction * TilePrefab.CellWidth * 0.5f, -direction * TilePrefab.CellHeight * 0.5f, 0f);
            SceneBuilder.SetField(path, "_points", new Vector3[] { start, start + step * VehiclePathCells });

            SceneBuilder.SetField(unlock, "_vehiclePrefab", Vehicle(row.Name + "Vehicle"));
            SceneBuilder.SetField(unlock, "_vehiclePath", path);

            // A tap on it sounds its horn.
            CIGPlayOnClick horn = go.AddComponent<CIGPlayOnClick>();
            SceneBuilder.SetField(horn, "SoundFx", SceneBuilder.Clip(row.Name + "Horn"));
            SceneBuilder.SetField(horn, "clickable", go.GetComponent<Clickable>());
            return unlock;
        }

        private static PathFollowingVehicle Vehicle(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<SpriteRenderer>().sprite = TilePrefab.Sprite(name, 60f, 40f, new Vector2(0.5f, 0f));
            return go.AddComponent<PathFollowingVehicle>();
        }

        private static bool FindInitialTile(IslandCatalogue.IslandRow island, string prefabName, out GridIndex index)
        {
            foreach (string entry in island.InitialTiles)
            {
                string[] parts = entry.Split('=');
                if (parts.Length == 2 && parts[1].TrimStart('!') == prefabName)
                {
                    string[] uv = parts[0].Split(',');
                    index = new GridIndex(int.Parse(uv[0]), int.Parse(uv[1]));
                    return true;
                }
            }
            index = GridIndex.invalid;
            return false;
        }
    }
}
