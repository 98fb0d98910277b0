using System.Collections.Generic;
using CIG.Translation;
using LanvoRix;
using Scenes.Prefabs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The island part of the Game scene, from the island data of src/Data: the island camera with
    /// the input that pans it and taps the island (CIGInput, which asks the EventSystem whether
    /// the pointer is over UI), the islands manager with one prefab per island (and the read-only
    /// copies that show other players' islands), the prefab registry every saved tile is rebuilt
    /// from, the world-space overlay for building buttons, titles, progress bars and plings, and
    /// the world map with its island buttons.
    /// </summary>
    public static class IslandBuilder
    {
        public const string IslandCameraName = "IslandCamera";
        private const float CameraDistance = -10f;
        private const float IslandCameraSize = 500f;

        private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// A prefab built for the scene, by name: a building or road (as GameObjectManager names
        /// them), "DropChest", "Creature", or a balloon ("CashBalloon" ...); null when there is none.
        /// </summary>
        public static GameObject FindPrefab(string name)
        {
            GameObject prefab;
            return _prefabs.TryGetValue(name, out prefab) ? prefab : null;
        }

        public static void Build(GameSceneContext context)
        {
            _prefabs.Clear();
            List<IslandCatalogue.IslandRow> islands = IslandCatalogue.Islands();

            EventSystem eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
            Camera camera = BuildCamera(context.World, eventSystem);

            List<CIGBuilding> buildings = BuildingPrefabs.Build(IslandCatalogue.Buildings(), islands);
            List<Road> roads = RoadPrefabs.Build(IslandCatalogue.Roads());
            GameObject dropChest = DropChestPrefab.Build();
            List<GameObject> tilePrefabs = new List<GameObject>();
            foreach (CIGBuilding building in buildings)
            {
                tilePrefabs.Add(building.gameObject);
            }
            foreach (Road road in roads)
            {
                tilePrefabs.Add(road.gameObject);
            }
            tilePrefabs.Add(dropChest);
            foreach (GameObject prefab in tilePrefabs)
            {
                _prefabs[prefab.name] = prefab;
            }
            foreach (BalloonView balloon in BalloonPrefabs.Build())
            {
                _prefabs[balloon.name] = balloon.gameObject;
            }
            _prefabs[CreaturePrefab.Name] = CreaturePrefab.Build().gameObject;

            GameObjectManager gameObjectManager = WorldChild(context.World, "GameObjectManager").AddComponent<GameObjectManager>();
            SceneBuilder.SetField(gameObjectManager, "_additionalPrefabs", tilePrefabs);

            BuildIslands(context.World, islands, camera, buildings, dropChest);
            BuildOverlay(context.World, camera);
            BuildWorldMap(context);
        }

        /// <summary>
        /// The camera looks at the island from the front; IslandInput frames it once the island
        /// has loaded.
        /// </summary>
        private static Camera BuildCamera(GameObject world, EventSystem eventSystem)
        {
            GameObject cameraObject = WorldChild(world, IslandCameraName);
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0f, -750f, CameraDistance);
            Camera camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = IslandCameraSize;

            CIGInput input = cameraObject.AddComponent<CIGInput>();
            SceneBuilder.SetField(input, "_eventSystem", eventSystem);
            return camera;
        }

        private static void BuildIslands(GameObject world, List<IslandCatalogue.IslandRow> islands, Camera camera, List<CIGBuilding> buildings, GameObject dropChest)
        {
            CIGBuySign buySign = BuySignPrefab.Build();
            ReadOnlyWrapper wrapper = ReadOnlyWrapperPrefab.Build();
            List<CityIsland> islandPrefabs = new List<CityIsland>();
            List<CityIsland> readOnlyPrefabs = new List<CityIsland>();
            foreach (IslandCatalogue.IslandRow row in islands)
            {
                islandPrefabs.Add(IslandPrefab.Build(row, camera, buildings, buySign, dropChest));
                readOnlyPrefabs.Add(IslandPrefab.BuildReadOnly(row, camera, buildings, wrapper));
            }

            GameObject islandsObject = WorldChild(world, "Islands");
            CIGIslandsManager islandsManager = islandsObject.AddComponent<CIGIslandsManager>();
            SceneBuilder.SetField(islandsManager, "_islandPrefabs", islandPrefabs);
            SceneBuilder.SetField(islandsManager, "_islandParent", islandsObject.transform);
            SceneBuilder.SetField(islandsManager, "_startIsland", islands[0].Island);

            CIGVisitingIslandsManager visitingIslands = WorldChild(world, "VisitingIslands").AddComponent<CIGVisitingIslandsManager>();
            SceneBuilder.SetField(visitingIslands, "_readOnlyIslandPrefabs", readOnlyPrefabs);
        }

        /// <summary>
        /// A world-space canvas seen by the island camera, so that the overlays stand over the
        /// buildings they belong to.
        /// </summary>
        private static void BuildOverlay(GameObject world, Camera camera)
        {
            GameObject overlay = new GameObject("Overlay", typeof(RectTransform));
            overlay.transform.SetParent(world.transform, false);
            Canvas canvas = overlay.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.WorldSpace;
            canvas.worldCamera = camera;

            OverlayManager overlayManager = overlay.AddComponent<OverlayManager>();
            SceneBuilder.SetField(overlayManager, "_buttonsPrefab", OverlayPrefabs.Buttons());
            SceneBuilder.SetField(overlayManager, "_titlePrefab", OverlayPrefabs.Title());
            SceneBuilder.SetField(overlayManager, "_progressPrefab", OverlayPrefabs.Progress());
        }

        /// <summary>
        /// The controller in the world; its map under the canvas, hidden until it is shown: a
        /// full-screen map with a button per island, the camera that zooms between the overview
        /// and an island, and the spinner. HudBuilder gives the controller the HUD state and visiting
        /// bar.
        /// </summary>
        private static void BuildWorldMap(GameSceneContext context)
        {
            WorldMapController controller = WorldChild(context.World, "WorldMapController").AddComponent<WorldMapController>();

            GameObject map = SceneBuilder.Child(context.Canvas, "WorldMap");
            RectTransform mapRect = (RectTransform)map.transform;
            mapRect.localPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            mapRect.sizeDelta = new Vector2(Screen.width, Screen.height);
            CanvasGroup canvasGroup = map.AddComponent<CanvasGroup>();

            GameObject background = SceneBuilder.Child(map, "Map");
            ((RectTransform)background.transform).sizeDelta = mapRect.sizeDelta;
            background.AddComponent<Image>().sprite = SceneBuilder.Sprite("WorldMap");

            List<WorldMapIslandButton> buttons = new List<WorldMapIslandButton>();
            Vector2[] positions =
            {
                new Vector2(-500f, -200f), new Vector2(-150f, 150f), new Vector2(250f, -150f),
                new Vector2(550f, 200f), new Vector2(-600f, 250f), new Vector2(100f, -380f)
            };
            int next = 0;
            foreach (Island island in System.Enum.GetValues(typeof(Island)))
            {
                if (island == Island.None)
                {
                    continue;
                }
                buttons.Add(IslandButton(map, island, positions[next % positions.Length]));
                next++;
            }

            GameObject cameraObject = new GameObject("WorldMapCamera");
            cameraObject.transform.SetParent(map.transform, false);
            cameraObject.transform.localPosition = new Vector3(0f, 0f, CameraDistance);
            Camera mapCamera = cameraObject.AddComponent<Camera>();
            mapCamera.orthographic = true;
            mapCamera.orthographicSize = Screen.height * 0.5f;
            CameraTransition transition = cameraObject.AddComponent<CameraTransition>();
            cameraObject.SetActive(false);
            map.SetActive(false);

            SceneBuilder.SetField(controller, "_worldMapCamera", mapCamera);
            SceneBuilder.SetField(controller, "_cameraTransition", transition);
            SceneBuilder.SetField(controller, "_islandButtons", buttons.ToArray());
            SceneBuilder.SetField(controller, "_canvasGroup", canvasGroup);

            // Shown while the map loads an island.
            GameObject spinner = SceneBuilder.Child(context.Canvas, "Spinner");
            PopupParts.Label(spinner, "Text", "social_loading");
            spinner.SetActive(false);
            SceneBuilder.SetField(controller.gameObject.AddComponent<SpinnerManager>(), "_spinner", spinner);
        }

        private static WorldMapIslandButton IslandButton(GameObject map, Island island, Vector2 position)
        {
            GameObject go = SceneBuilder.Child(map, island + "Button");
            RectTransform rect = (RectTransform)go.transform;
            rect.localPosition = position;
            rect.sizeDelta = new Vector2(240f, 140f);
            go.AddComponent<Image>().sprite = SceneBuilder.Sprite("WorldMap" + island);
            WorldMapIslandButton button = go.AddComponent<WorldMapIslandButton>();
            SceneBuilder.SetField(button, "_island", island);
            LocalizedText name = SceneBuilder.Label(go, "Name");
            name.GetComponent<Text>().raycastTarget = false;
            SceneBuilder.SetField(button, "_nameLabel", name);
            go.AddComponent<Button>().onClick.AddPersistentListener(button.OnClicked);
            return button;
        }

        private static GameObject WorldChild(GameObject world, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(world.transform, false);
            return go;
        }
    }
}
