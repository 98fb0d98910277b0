// The start: the Unity player's part. The island's commands: "tap U V" and "drag U V" go through
// the game's own input as a finger would (touches, which IslandInput reads), and "show" lists the
// island's tiles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LanvoRix;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    public static class IslandCommands
    {
        /// <summary>Frames a finger takes to move from where it pressed to where it lifts.</summary>
        private const int MoveFrames = 6;
        /// <summary>
        /// Frames a finger holds still before it lifts: IslandInput averages the last five
        /// movements to decide whether the view glides on.
        /// </summary>
        private const int StillFrames = 8;
        /// <summary>
        /// The first step of a move, in pixels: beyond the distance after which IslandInput takes a
        /// press for a drag (0.15 inch), so that no part of the move is lost.
        /// </summary>
        private const float FirstStep = 80f;
        /// <summary>Pixels from the screen's edge that a finger keeps away from.</summary>
        private const float Margin = 20f;
        /// <summary>IslandInput.RoadSelectionPartOfScreen: the bottom band the road menu covers.</summary>
        private const float RoadSelectionPartOfScreen = 5.625f;
        /// <summary>How far around the building being placed the free spots are listed.</summary>
        private const int FreeSpotRadius = 3;

        /// <summary>
        /// Taps the middle of the cell: a press and a release there. When the cell is off screen,
        /// under the UI or (in road mode) under the road menu, the view is first dragged so that
        /// the cell comes to the middle of the screen. Null when the tap is on its way, else why not.
        /// </summary>
        public static string Tap(int u, int v)
        {
            IsometricIsland island;
            string error = FindIsland(u, v, out island);
            if (error != null)
            {
                return error;
            }

            Vector2 point;
            if (!ReachCell(island, new GridIndex(u, v), out point))
            {
                return string.Format(OverUI(point) ? "cell ({0},{1}) is under the UI" : "cell ({0},{1}) cannot be brought into view", u, v);
            }

            Queue(point, TouchPhase.Began);
            Queue(point, TouchPhase.Ended);
            return null;
        }

        /// <summary>
        /// Drags the building being placed so that its front cell (the cell of its "at" in show)
        /// comes to the cell: a press on the building, a move over a few frames, a release. Null
        /// when the drag is on its way, else why not.
        /// </summary>
        public static string Drag(int u, int v)
        {
            IsometricIsland island;
            string error = FindIsland(u, v, out island);
            if (error != null)
            {
                return error;
            }
            if (!island.Builder.IsBuilding)
            {
                return "no building is being placed";
            }

            GridTile tile = island.Builder.CurrentTile;
            Vector2 press;
            if (!FindPressPointOn(island, tile, out press))
            {
                PanTo(island, CellScreenPoint(island, tile.index), tile);
                if (!FindPressPointOn(island, tile, out press))
                {
                    return string.Format("{0} cannot be brought into view", tile.name);
                }
            }

            // The finger keeps the point it pressed on the building over the same point of the
            // target cell's building.
            Vector3 shift = CellWorldPoint(island, new GridIndex(u, v)) - CellWorldPoint(island, tile.index);
            Vector2 release = WorldToScreen(island, ScreenToWorld(island, press) + shift);
            if (!OnScreen(release))
            {
                Vector2 middle = (press + release) * 0.5f;
                PanTo(island, middle, tile);
                if (!FindPressPointOn(island, tile, out press))
                {
                    return string.Format("{0} cannot be brought into view", tile.name);
                }
                release = WorldToScreen(island, ScreenToWorld(island, press) + shift);
            }

            Move(press, release);
            return null;
        }

        /// <summary>
        /// The current island: its tiles (one line each, front cell first), its expansion blocks,
        /// the chests, the creatures, and the building being placed with the free spots around it.
        /// </summary>
        public static void Print(TextWriter output)
        {
            IsometricIsland island = IsometricIsland.Current;
            if (island == null || island.grid == null)
            {
                return;
            }

            Grid grid = island.grid;
            CityIsland cityIsland = island.GetComponent<CityIsland>();
            CIGIslandsManager manager = CIGIslandsManager.InstanceIfAvailable;
            bool visiting = manager != null && manager.VisitingIslandLoaded;
            Camera camera = island.islandCamera;
            string view = " (hidden by the world map)";
            if (camera != null && camera.enabled)
            {
                GridIndex centre = grid.ConvertIslandCoordinateToGridIndex(camera.transform.position, true);
                view = string.Format(", view on ({0},{1})", centre.u, centre.v);
            }
            output.WriteLine(string.Format("island {0}{1} {2}x{3} cells{4}",
                cityIsland != null ? cityIsland.island.ToString() : island.name, visiting ? " (visiting)" : "",
                grid.Size.u, grid.Size.v, view));

            List<GridTile> tiles = new List<GridTile>(grid.Tiles);
            tiles.Sort((a, b) => a.index.v != b.index.v ? a.index.v.CompareTo(b.index.v) : a.index.u.CompareTo(b.index.u));
            foreach (GridTile tile in tiles)
            {
                if (tile != null && tile != island.Builder.CurrentTile)
                {
                    output.WriteLine("tile " + Describe(tile));
                }
            }

            PrintExpansions(output, island);
            PrintChests(output, island);
            PrintBalloons(output, island);
            PrintDropChest(output, island);
            PrintCreatures(output, island);

            if (island.Builder.IsBuilding)
            {
                PrintPlacing(output, island);
            }
            if (island.RoadBuilder.IsBuildingRoad)
            {
                output.WriteLine("road mode: tap cells to place roads");
            }
        }

        #region Printing

        private static string Describe(GridTile tile)
        {
            GridSize size = tile.currentSize;
            string text = string.Format("{0} at ({1},{2})", tile.name, tile.index.u, tile.index.v);
            if (size.u > 1 || size.v > 1)
            {
                text += string.Format(" cells ({0},{1})-({2},{3}) size {4}x{5}", tile.index.u - size.u + 1, tile.index.v - size.v + 1, tile.index.u, tile.index.v, size.u, size.v);
            }
            if (tile.mirrored)
            {
                text += " mirrored";
            }
            if (tile.hidden)
            {
                text += " hidden";
            }

            Building building = tile.GetComponent<Building>();
            if (building == null)
            {
                return text;
            }

            UpgradableBuilding upgradable = building as UpgradableBuilding;
            if (upgradable != null && upgradable.maximumLevel > 0)
            {
                text += string.Format(" level {0}", upgradable.CurrentLevel);
            }
            ActivatableBuilding activatable = building as ActivatableBuilding;
            if (activatable != null && !activatable.Activated)
            {
                text += " not activated";
            }

            switch (building.State)
            {
                case BuildingState.Inactive:
                    text += " not placed";
                    break;
                case BuildingState.Constructing:
                    text += " constructing " + Seconds(building.ConstructionTimeLeft);
                    break;
                case BuildingState.WaitingForDemolishing:
                    text += " waiting for demolition";
                    break;
                case BuildingState.Demolishing:
                    text += " demolishing " + Seconds(building.DemolishTimeLeft);
                    break;
                default:
                    text += upgradable != null && upgradable.IsUpgrading ? " upgrading " + Seconds(upgradable.UpgradeTimeLeft) : " ready";
                    break;
            }

            CIGBuilding cigBuilding = building as CIGBuilding;
            if (cigBuilding != null && building.State == BuildingState.Normal && cigBuilding.checkForRoad && !cigBuilding.HasRoad)
            {
                text += " no road";
            }
            CIGCommercialBuilding commercial = building as CIGCommercialBuilding;
            if (commercial != null)
            {
                string profit = commercial.TimeLeftString().Translate();
                if (profit.Length > 0)
                {
                    text += " profit " + profit;
                }
            }
            return text;
        }

        private static void PrintExpansions(TextWriter output, IsometricIsland island)
        {
            CIGExpansions expansions = island.GetComponent<CIGExpansions>();
            if (expansions == null)
            {
                return;
            }
            for (int v = 0; v < expansions.BlocksV; v++)
            {
                for (int u = 0; u < expansions.BlocksU; u++)
                {
                    CIGExpansions.ExpansionBlock block = expansions.GetBlock(u, v);
                    if (block == null)
                    {
                        continue;
                    }
                    string text = string.Format("expansion ({0},{1}) cells ({2},{3})-({4},{5})", u, v, block.Origin.u, block.Origin.v,
                        block.Origin.u + block.Size.u - 1, block.Origin.v + block.Size.v - 1);
                    if (block.Unlocked)
                    {
                        text += " unlocked";
                    }
                    else if (block.BuySign != null)
                    {
                        GridTile sign = block.BuySign.GetComponent<GridTile>();
                        text += string.Format(" for sale {0}", block.Price);
                        if (sign != null)
                        {
                            text += string.Format(", buy sign at ({0},{1})", sign.index.u, sign.index.v);
                        }
                    }
                    else
                    {
                        text += block.AutomaticUnlock ? " locked (unlocked by the game)" : " locked";
                    }
                    output.WriteLine(text);
                }
            }
        }

        /// <summary>The speech balloons shown, each with the building it stands over (click the balloon to tap it).</summary>
        private static void PrintBalloons(TextWriter output, IsometricIsland island)
        {
            foreach (BalloonView balloon in UnityEngine.Object.FindObjectsOfType<BalloonView>())
            {
                string over = "";
                foreach (GridTile tile in island.grid.Tiles)
                {
                    if (tile != null && tile.transform.position == balloon.transform.position)
                    {
                        over = string.Format(" over {0} at ({1},{2})", tile.name, tile.index.u, tile.index.v);
                        break;
                    }
                }
                output.WriteLine("balloon " + balloon.name + over);
            }
        }

        /// <summary>The chests of bought blocks, with the cell whose tap reaches them.</summary>
        private static void PrintChests(TextWriter output, IsometricIsland island)
        {
            foreach (CIGBuySignChest chest in island.grid.GetComponentsInChildren<CIGBuySignChest>())
            {
                if (chest.GetComponentInParent<CIGBuySign>() != null)
                {
                    continue;
                }
                Collider2D collider = chest.GetComponent<Collider2D>();
                Vector2 centre = collider != null ? (Vector2)collider.bounds.center : (Vector2)chest.transform.position;
                GridIndex index = island.grid.ConvertIslandCoordinateToGridIndex(centre, true);
                output.WriteLine(string.Format("chest of a bought block, tap ({0},{1})", index.u, index.v));
            }
        }

        /// <summary>The drop chest's state: its timer, ready (the HUD button drops it) or dropped.</summary>
        private static void PrintDropChest(TextWriter output, IsometricIsland island)
        {
            CIGDropChestManager manager = island.GetComponent<CIGDropChestManager>();
            if (manager == null)
            {
                return;
            }
            switch (manager.State)
            {
                case CIGDropChestManager.ChestState.Timer:
                    output.WriteLine("drop chest in " + Seconds(manager.RemainingTimeUntilDrop));
                    break;
                case CIGDropChestManager.ChestState.Ready:
                    output.WriteLine("drop chest ready");
                    break;
                case CIGDropChestManager.ChestState.Dropped:
                    output.WriteLine("drop chest dropped");
                    break;
            }
        }

        /// <summary>The creatures with the cell each stands on.</summary>
        private static void PrintCreatures(TextWriter output, IsometricIsland island)
        {
            foreach (CIGMovingUnit creature in island.grid.GetComponentsInChildren<CIGMovingUnit>())
            {
                GridIndex index = new GridIndex(creature.position);
                output.WriteLine(string.Format("creature at ({0},{1})", index.u, index.v));
            }
        }

        private static void PrintPlacing(TextWriter output, IsometricIsland island)
        {
            Builder builder = island.Builder;
            GridTile tile = builder.CurrentTile;
            Grid grid = island.grid;
            List<string> problems = new List<string>();
            GridSize size = tile.currentSize;
            for (int v = tile.index.v - size.v + 1; v <= tile.index.v; v++)
            {
                for (int u = tile.index.u - size.u + 1; u <= tile.index.u; u++)
                {
                    string problem = CellProblem(grid, tile, u, v);
                    if (problem != null)
                    {
                        problems.Add(string.Format("({0},{1}) {2}", u, v, problem));
                    }
                }
            }

            string state = builder.CanBuild ? "can build here" : "cannot build here";
            if (!builder.CanBuild && problems.Count == 0)
            {
                state += ": no free crane";
            }
            else if (problems.Count > 0)
            {
                state += ": " + string.Join(", ", problems.ToArray());
            }
            output.WriteLine(string.Format("placing {0}: {1}", Describe(tile), state));

            List<string> spots = new List<string>();
            for (int dv = -FreeSpotRadius; dv <= FreeSpotRadius; dv++)
            {
                for (int du = -FreeSpotRadius; du <= FreeSpotRadius; du++)
                {
                    GridIndex anchor = new GridIndex(tile.index.u + du, tile.index.v + dv);
                    if ((du != 0 || dv != 0) && FitsAt(grid, tile, anchor))
                    {
                        spots.Add(string.Format("({0},{1})", anchor.u, anchor.v));
                    }
                }
            }
            output.WriteLine(spots.Count > 0 ? "free spots nearby (drag U V): " + string.Join(" ", spots.ToArray()) : "no free spots nearby");
        }

        /// <summary>Why the tile may not stand on the cell, as the Builder judges it; null when it may.</summary>
        private static string CellProblem(Grid grid, GridTile tile, int u, int v)
        {
            if (!grid.IsWithinBounds(u, v))
            {
                return "off the grid";
            }
            GridElement element = grid[u, v];
            if (!element.Unlocked)
            {
                return "locked";
            }
            bool typeMatches = tile.requiredGridType == (int)CIGEnums.SurfaceType.NONE ? element.Type != GridTypes.empty : element.Type == tile.requiredGridType;
            if (!typeMatches)
            {
                return "is " + (CIGEnums.SurfaceType)element.Type;
            }
            if (element.Tile != null && element.Tile != tile)
            {
                return "taken by " + element.Tile.name;
            }
            return null;
        }

        private static bool FitsAt(Grid grid, GridTile tile, GridIndex anchor)
        {
            GridSize size = tile.currentSize;
            for (int v = anchor.v - size.v + 1; v <= anchor.v; v++)
            {
                for (int u = anchor.u - size.u + 1; u <= anchor.u; u++)
                {
                    if (CellProblem(grid, tile, u, v) != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static string Seconds(double seconds)
        {
            return Math.Ceiling(seconds).ToString(CultureInfo.InvariantCulture) + "s";
        }

        #endregion

        #region Input

        private static string FindIsland(int u, int v, out IsometricIsland island)
        {
            island = IsometricIsland.Current;
            if (island == null || island.grid == null)
            {
                return "no island here";
            }
            if (island.islandCamera == null || !island.islandCamera.enabled)
            {
                return "the island is hidden by the world map";
            }
            if (!island.grid.IsWithinBounds(u, v))
            {
                return string.Format("no cell ({0},{1}) on the island (it has {2}x{3})", u, v, island.grid.Size.u, island.grid.Size.v);
            }
            return null;
        }

        /// <summary>The screen point of the cell's middle, dragging the view there first when a finger could not tap it.</summary>
        private static bool ReachCell(IsometricIsland island, GridIndex index, out Vector2 point)
        {
            point = CellScreenPoint(island, index);
            if (CanTap(island, point))
            {
                return true;
            }
            PanTo(island, point, island.Builder.CurrentTile);
            point = CellScreenPoint(island, index);
            return CanTap(island, point);
        }

        /// <summary>
        /// Drags the view (pressing where neither UI nor the building being placed is) so that
        /// the screen point moves to the middle of the screen, and runs the frames of the drag.
        /// </summary>
        private static void PanTo(IsometricIsland island, Vector2 point, GridTile avoid)
        {
            Vector2 centre = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            Vector2 shift = centre - point;
            Vector2[] starts =
            {
                centre, new Vector2(Screen.width * 0.3f, Screen.height * 0.5f), new Vector2(Screen.width * 0.7f, Screen.height * 0.5f),
                new Vector2(Screen.width * 0.5f, Screen.height * 0.35f), new Vector2(Screen.width * 0.5f, Screen.height * 0.65f)
            };
            foreach (Vector2 start in starts)
            {
                GameObject picked = PickAt(ScreenToWorld(island, start));
                if (!OverUI(start) && (avoid == null || picked == null || picked != avoid.gameObject))
                {
                    Move(start, start + shift);
                    while (Input.HasQueuedInput)
                    {
                        EngineLoop.Frame();
                    }
                    EngineLoop.Frame();
                    return;
                }
            }
        }

        /// <summary>A point of the building a finger can press to drag it: a cell of it that is on screen, not under UI, where the building is what a tap picks.</summary>
        private static bool FindPressPointOn(IsometricIsland island, GridTile tile, out Vector2 press)
        {
            GridSize size = tile.currentSize;
            for (int dv = 0; dv < size.v; dv++)
            {
                for (int du = 0; du < size.u; du++)
                {
                    press = CellScreenPoint(island, new GridIndex(tile.index.u - du, tile.index.v - dv));
                    if (OnScreen(press) && !OverUI(press) && PickAt(ScreenToWorld(island, press)) == tile.gameObject)
                    {
                        return true;
                    }
                }
            }
            press = Vector2.zero;
            return false;
        }

        /// <summary>
        /// Press, move over a few frames (the first step long enough to count as a drag), hold
        /// still a moment so that the view does not glide on, release.
        /// </summary>
        private static void Move(Vector2 from, Vector2 to)
        {
            Queue(from, TouchPhase.Began);
            Vector2 way = to - from;
            Vector2 direction = way.magnitude > 0.01f ? way.normalized : Vector2.right;
            Vector2 first = from + way / MoveFrames;
            if ((first - from).magnitude < FirstStep)
            {
                first = from + direction * FirstStep;
            }
            Queue(first, TouchPhase.Moved);
            for (int i = 1; i <= MoveFrames; i++)
            {
                Queue(Vector2.Lerp(first, to, (float)i / MoveFrames), TouchPhase.Moved);
            }
            for (int i = 0; i < StillFrames; i++)
            {
                Queue(to, TouchPhase.Stationary);
            }
            Queue(to, TouchPhase.Ended);
        }

        /// <summary>
        /// One frame of one finger. The mouse position follows the finger, as Unity has it, since
        /// CIGInput asks the UI about the mouse position.
        /// </summary>
        private static void Queue(Vector2 position, TouchPhase phase)
        {
            Touch touch = new Touch { fingerId = 0, position = position, phase = phase, tapCount = 1 };
            Input.Queue(new Input.FrameInput { MousePosition = new Vector3(position.x, position.y, 0f), Touches = new[] { touch } });
        }

        /// <summary>On screen, not under the UI, and in road mode above the road menu (a tap there does not place a road).</summary>
        private static bool CanTap(IsometricIsland island, Vector2 point)
        {
            if (!OnScreen(point) || OverUI(point))
            {
                return false;
            }
            return !island.RoadBuilder.IsBuildingRoad || point.y > Screen.height / RoadSelectionPartOfScreen;
        }

        private static bool OnScreen(Vector2 point)
        {
            return point.x >= Margin && point.x <= Screen.width - Margin && point.y >= Margin && point.y <= Screen.height - Margin;
        }

        /// <summary>What CIGInput asks before a press reaches the island.</summary>
        private static bool OverUI(Vector2 point)
        {
            EventSystem eventSystem = EventSystem.current != null ? EventSystem.current : UnityEngine.Object.FindObjectOfType<EventSystem>();
            if (eventSystem == null)
            {
                return false;
            }
            PointerEventData eventData = new PointerEventData(eventSystem);
            eventData.position = point;
            List<RaycastResult> results = new List<RaycastResult>();
            eventSystem.RaycastAll(eventData, results);
            return results.Count > 0;
        }

        /// <summary>What IslandInput picks at a point: the collider whose sprite is drawn on top.</summary>
        private static GameObject PickAt(Vector2 world)
        {
            GameObject picked = null;
            int pickedLayer = int.MinValue;
            int pickedOrder = int.MinValue;
            foreach (Collider2D collider in Physics2D.OverlapPointAll(world))
            {
                SpriteRenderer renderer = collider.GetComponentInChildren<SpriteRenderer>();
                if (renderer == null)
                {
                    continue;
                }
                int layer = SortingLayer.GetLayerValueFromID(renderer.sortingLayerID);
                if (picked == null || layer > pickedLayer || (layer == pickedLayer && renderer.sortingOrder > pickedOrder))
                {
                    picked = collider.gameObject;
                    pickedLayer = layer;
                    pickedOrder = renderer.sortingOrder;
                }
            }
            return picked;
        }

        private static Vector3 CellWorldPoint(IsometricIsland island, GridIndex index)
        {
            return island.grid.GetWorldPositionForGridPoint(new GridPoint(index.u + 0.5f, index.v + 0.5f));
        }

        private static Vector2 CellScreenPoint(IsometricIsland island, GridIndex index)
        {
            return WorldToScreen(island, CellWorldPoint(island, index));
        }

        private static Vector2 WorldToScreen(IsometricIsland island, Vector3 world)
        {
            return island.islandCamera.WorldToScreenPoint(world);
        }

        private static Vector3 ScreenToWorld(IsometricIsland island, Vector2 screen)
        {
            Vector3 world = island.islandCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
            world.z = 0f;
            return world;
        }

        #endregion
    }
}
