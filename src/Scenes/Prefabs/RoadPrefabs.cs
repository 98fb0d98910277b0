using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using LanvoRix;
using UnityEngine;

namespace Scenes.Prefabs
{
    /// <summary>
    /// The road tool's prefabs of roads.txt: a Road on a one-cell tile with a sprite for each of
    /// the 16 ways it can join its neighbours; a bridge also has the "Walkers" foreground sprites
    /// and a Bridge with its front part. Plain roads name the bridges that replace them.
    /// </summary>
    public static class RoadPrefabs
    {
        private const int SpriteCount = 16;

        public static List<Road> Build(List<IslandCatalogue.RoadRow> rows)
        {
            Dictionary<string, Road> byName = new Dictionary<string, Road>();
            List<Road> prefabs = new List<Road>();
            foreach (IslandCatalogue.RoadRow row in rows)
            {
                Road road = EngineLoop.BuildPrefab(() => Create(row)).GetComponent<Road>();
                byName[row.Name] = road;
                prefabs.Add(road);
            }

            foreach (IslandCatalogue.RoadRow row in rows)
            {
                SetBridges(byName[row.Name], row.Bridges, byName);
            }
            return prefabs;
        }

        private static GameObject Create(IslandCatalogue.RoadRow row)
        {
            GridTile tile = TilePrefab.Create(row.Name, 1, 1, row.Surface);
            tile.canMirror = false;
            GameObject go = tile.gameObject;

            Road road = go.AddComponent<Road>();
            road.type = row.Type;
            road.sprites = Sprites(row.Name);
            if (!road.IsNormalRoad)
            {
                road.foreground = Sprites(row.Name + "Walkers");
                Bridge bridge = go.AddComponent<Bridge>();
                GameObject front = new GameObject("Front");
                front.transform.SetParent(go.transform, false);
                bridge.front = front;
            }
            return go;
        }

        private static Sprite[] Sprites(string name)
        {
            Sprite[] sprites = new Sprite[SpriteCount];
            for (int i = 0; i < SpriteCount; i++)
            {
                sprites[i] = TilePrefab.FootprintSprite(name + "_" + i, 1, 1);
            }
            return sprites;
        }

        /// <summary>
        /// Road.bridgePrefabs, a list of its private BridgePrefab rows (road type, bridge), as the
        /// inspector holds it; empty for a bridge.
        /// </summary>
        private static void SetBridges(Road road, Dictionary<int, string> bridges, Dictionary<string, Road> byName)
        {
            Type rowType = typeof(Road).GetNestedType("BridgePrefab", BindingFlags.NonPublic);
            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(rowType));
            foreach (KeyValuePair<int, string> bridge in bridges)
            {
                object entry = Activator.CreateInstance(rowType, true);
                SceneBuilder.SetField(entry, "_roadType", bridge.Key);
                SceneBuilder.SetField(entry, "_prefab", byName[bridge.Value]);
                list.Add(entry);
            }
            SceneBuilder.SetField(road, "bridgePrefabs", list);
        }
    }
}
