/*
 * Demolishes buildings one at a time. Waiting buildings sit in a priority queue ordered by
 * SpotInDestroyQueue. The head is dequeued and started, and that building's DestroyedEvent calls
 * back to end the demolition and start the next one. If time has passed since the previous
 * demolition ended, the next one starts backdated by that gap. Single grid tiles are removed at
 * once and raise TileDestroyedEvent, which is hooked to the game stats in OnGridDeserialized and
 * unhooked in OnDestroy. Every queue change refreshes the HUD bulldozer badge with the number of
 * queued buildings plus the current one.
 */
using Engine.Models;
using IXBERO.Core;
using IXBERO.Scheduling;
using CIG;
using UnityEngine;
using System.Collections.Generic;

namespace LanvoRix
{

    [RequireComponent(typeof(Serializing))]
    [RequireComponent (typeof(Builder))]
    public class Destroyer : MonoBehaviour
    {
        /// <summary>
        /// Compares buildings by SpotInDestroyQueue only, so two buildings with the same spot
        /// compare as equal.
        /// </summary>
        private class DestroyBuildingComparer : IComparer<Building>
        {
            public int Compare(Building x, Building y)
            {
                return x.SpotInDestroyQueue.CompareTo(y.SpotInDestroyQueue);
            }
        }

        public delegate void TileDestroyedEventHandler(GridTile tile, GridTile.Status priorStatus);

        public event TileDestroyedEventHandler TileDestroyedEvent;

        private void FireTileDestroyedEvent(GridTile tile, GridTile.Status priorStatus)
        {
            if (TileDestroyedEvent != null)
                TileDestroyedEvent(tile, priorStatus);
        }

        private Building _currentlyDestroying;
        private readonly PriorityQueue<Building> _destroyQueue = new PriorityQueue<Building>(new DestroyBuildingComparer());
        public bool IsDestroying
        {
            get { return _currentlyDestroying != null; }
        }

        void OnDestroy()
        {
            if (SingletonMonobehaviour<GameStats>.IsAvailable)
            {
                TileDestroyedEvent -= SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>().OnTileDestroyed;
            }
        }

        /// <summary>
        /// Preview tiles skip grid removal. Other tiles are cleared from their grid over
        /// tile.currentSize, or just unlinked from their element when it has no grid.
        /// </summary>
        public void DestroyTile(GridTile tile)
        {
            if (tile == null)
                return;

            if (tile.status != GridTile.Status.Preview)
            {
                var element = tile.element;
                if (element != null)
                {
                    var grid = element.Grid;
                    if (grid != null)
                    {
                        grid.RemoveAtIndex(element.Index, tile.currentSize, true);
                    }
                    else
                    {
                        element.Tile = null;
                    }
                }
            }

            // The prior status is captured before it is overwritten, so listeners can tell what
            // state the tile was in.
            var priorStatus = tile.status;
            tile.status = GridTile.Status.Destroyed;

            FireTileDestroyedEvent(tile, priorStatus);
            // The event fires before the GameObject is destroyed, so handlers can still read the
            // tile.
            Destroy(tile.gameObject);
        }

        public void DestroyBuilding(Building building)
        {
            // The spot is 1 when idle; otherwise it is one past the last building in the queue's
            // list, or one past the current building if the queue is empty. For example, if the
            // list ends with spot 5, the new building gets 6.
            int spot = (IsDestroying == false) ? 1 : GetLastInDestroyQueue().SpotInDestroyQueue + 1;
            building.SetInDemolishingState(spot);
            EnqueueBuilding(building, true);
        }

        public void EnqueueBuilding(Building building, bool startDestroyingIfPossible)
        {
            _destroyQueue.Enqueue(building);
            // Starts the new building only when idle and asked to. Otherwise only the badge is
            // refreshed.
            if (!IsDestroying && startDestroyingIfPossible != false)
            {
                DestroyNext(Timing.time);
            }
            else
            {
                UpdateNotification();
            }
        }

        public void CancelDestroyBuilding(Building building)
        {
            if (_currentlyDestroying == building)
            {
                // Cancelling the current building ends it through the normal end path, which
                // starts the next queued building.
                EndCurrentDestroyAction(Timing.time);
            }
            else
            {
                _destroyQueue.Remove(building);
            }

            UpdateNotification();
        }

        /// <summary>
        /// Only records the building and subscribes to it. Unlike DestroyNext, it does not call
        /// StartDemolishing.
        /// </summary>
        public void SetCurrentlyDestroying(Building building)
        {
            if (IsDestroying)
            {
                Debug.LogWarning("Cant set a new building to be destroyed. The destroyer is already destroying another building");
                _currentlyDestroying.DestroyedEvent -= EndCurrentDestroyAction;
            }
            // The previous building is overwritten even after the warning; its DestroyedEvent
            // handler is detached so that its end does not end the new demolition.
            _currentlyDestroying = building;
            _currentlyDestroying.DestroyedEvent += EndCurrentDestroyAction;
        }

        public void FinishAll()
        {
            // The loop ends only when _currentlyDestroying becomes null, which
            // EndCurrentDestroyAction does when the building raises DestroyedEvent. Because that
            // handler starts the next queued building, this loop can also work through the queue.
            while (IsDestroying)
            {
                _currentlyDestroying.FinishDemolishing();
            }

            foreach (Building building in _destroyQueue)
            {
                building.StartDemolishing(Timing.time);
                building.FinishDemolishing();
            }
        }

        /// <summary>
        /// Sums the current building's remaining time and the demolishTime of each listed building
        /// up to and including b. For example, 30 s left on the current building and a queue of
        /// [60, 40 (b)] gives 130.
        /// </summary>
        public double GetTimeTillDestroyed(Building b)
        {
            if (_currentlyDestroying != b && !_destroyQueue.List.Contains(b))
            {
                // Returns 0 with an error when b is neither current nor queued.
                Debug.LogError("The Building is not in the destroyQueue");
                return 0;
            }
            if (_currentlyDestroying == b)
            {
                return _currentlyDestroying.DemolishTimeLeft;
            }
            double timeTillDestroyed = _currentlyDestroying.DemolishTimeLeft;
            for (int i = 0; i < _destroyQueue.Count; i++)
            {
                timeTillDestroyed += _destroyQueue.List[i].demolishTime;
                if (_destroyQueue.List[i] == b)
                {
                    break;
                }
            }
            return timeTillDestroyed;
        }

        private Building GetLastInDestroyQueue()
        {
            return (_destroyQueue.Count == 0) ? _currentlyDestroying : _destroyQueue.List[_destroyQueue.Count - 1];
        }

        /// <summary>
        /// Detaches the handler and clears the current building first, so the IsDestroying check in
        /// DestroyNext passes.
        /// </summary>
        private void EndCurrentDestroyAction(double endedAtTime)
        {
            if (_currentlyDestroying != null)
            {
                _currentlyDestroying.DestroyedEvent -= EndCurrentDestroyAction;
                _currentlyDestroying = null;
            }
            if (_destroyQueue != null && _destroyQueue.Count > 0)
            {
                // The gap since endedAtTime is truncated to whole seconds. For example, an end at
                // 100 read at 105.7 gives 5, so the next building starts at 100. A gap under 1 s
                // starts it now.
                if (((int)(Timing.time - endedAtTime)) > 0)
                {
                    FastForward(Timing.time - endedAtTime);
                }
                else
                {
                    DestroyNext(Timing.time);
                }

            }
            else
            {
                UpdateNotification();
            }

        }

        private void DestroyNext(double startTime)
        {
            if (IsDestroying || _destroyQueue.Count == 0)
            {
                Debug.LogWarning("Cant destroy next building. " + (IsDestroying == false ? "Queue is empty!" : "The destroyer hasnt finished destroying yet"));
                return;
            }

            _currentlyDestroying = _destroyQueue.Dequeue();

            _currentlyDestroying.StartDemolishing(startTime);
            _currentlyDestroying.DestroyedEvent += EndCurrentDestroyAction;

            UpdateNotification();
        }

        private void FastForward(double time)
        {
            if (IsDestroying || _destroyQueue.Count == 0)
            {
                Debug.LogWarning("Cant fastforward since " + (IsDestroying == true ? "there is a destroyment in progress!!" : "the destroyqueue is empty"));
                return;
            }

            // Timing.time minus the gap gives back endedAtTime, so the next demolition counts the
            // time already elapsed.
            DestroyNext(Timing.time - time);
        }

        private void UpdateNotification()
        {
            // Searches the scene on every call. If no HUDState exists, the badge is simply not
            // updated.
            HUDState hud = FindObjectOfType<HUDState>();
            if (hud != null)
            {
                int num = _destroyQueue.Count;
                if (_currentlyDestroying != null)
                {
                    num++;
                }
                hud.SetBulldozerBadge(num);
            }
        }

        private void OnGridDeserialized()
        {
            UpdateNotification();
            // Pairs with the removal in OnDestroy, so stats receive tile events only after the
            // grid has loaded.
            TileDestroyedEvent += SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>().OnTileDestroyed;
        }
    }
}
