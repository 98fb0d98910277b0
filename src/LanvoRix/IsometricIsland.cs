using System;
using System.Collections.Generic;
using IXBERO.Storage;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// The root of a loaded island: its grid, camera and bounds, and the Builder, RoadBuilder and
    /// Destroyer that change it. The island that woke last is Current; IslandLoadedEvent tells the
    /// input and the islands manager once it has started.
    /// </summary>
    public class IsometricIsland : MonoBehaviour
    {
        /// <summary>
        /// Fired from the island's Start with its root GameObject.
        /// </summary>
        public static event Action<GameObject> IslandLoadedEvent;

        public Grid grid;
        public Camera islandCamera;
        public Destroyer destroyer;
        /// <summary>
        /// The island's land in world units: the camera may not zoom out beyond it, and grid cells
        /// outside it are hidden.
        /// </summary>
        public Bounds islandBounds;

        /// <summary>
        /// The tiles a new game starts with, as the grid stores them: "u,v=Name", or "u,v=!Name"
        /// for a mirrored tile. They are written as the grid's record when it has none yet.
        /// </summary>
        [SerializeField]
        private string[] _initialTiles = new string[0];

        private Builder _builder;
        private RoadBuilder _roadBuilder;
        private IslandInput _input;

        public static IsometricIsland Current { get; private set; }

        public Builder Builder
        {
            get
            {
                if (_builder == null)
                {
                    _builder = GetComponent<Builder>();
                }
                return _builder;
            }
        }

        public RoadBuilder RoadBuilder
        {
            get
            {
                if (_roadBuilder == null)
                {
                    _roadBuilder = GetComponent<RoadBuilder>();
                }
                return _roadBuilder;
            }
        }

        /// <summary>
        /// The scene's input, which moves this island's camera.
        /// </summary>
        public IslandInput input
        {
            get
            {
                if (_input == null)
                {
                    _input = FindObjectOfType<IslandInput>();
                }
                return _input;
            }
        }

        /// <summary>
        /// The area the camera may show: islandBounds moved with the island.
        /// </summary>
        public Bounds islandWorldBounds
        {
            get { return new Bounds(islandBounds.center + transform.position, islandBounds.size); }
        }

        /// <summary>
        /// Screen pixels per inch, used to tell taps from drags.
        /// </summary>
        public float dpi
        {
            get { return Screen.dpi > 0f ? Screen.dpi : 160f; }
        }

        /// <summary>
        /// The island that holds the component, or null.
        /// </summary>
        public static IsometricIsland GetParent(Component component)
        {
            return component == null ? null : component.GetComponentInParent<IsometricIsland>();
        }

        private void Awake()
        {
            if (destroyer == null)
            {
                destroyer = GetComponent<Destroyer>();
            }
            Current = this;
            WriteInitialTiles();
        }

        /// <summary>
        /// Runs before the grid loads its record (in its Start), so a new game loads these tiles.
        /// </summary>
        private void WriteInitialTiles()
        {
            if (_initialTiles.Length == 0 || grid == null || grid.readOnlyGrid || grid.serializing == null || string.IsNullOrEmpty(grid.serializing.StorageKey))
            {
                return;
            }

            Storage storage = Storage.Get(grid.serializing.StorageLifecycle);
            if (storage.Root.ContainsKey(grid.serializing.StorageKey))
            {
                return;
            }

            Dictionary<string, object> record = storage.GetDictionary(grid.serializing.StorageKey);
            foreach (string entry in _initialTiles)
            {
                int separator = entry.IndexOf('=');
                if (separator > 0)
                {
                    record[entry.Substring(0, separator).Trim()] = entry.Substring(separator + 1).Trim();
                }
            }
        }

        private void Start()
        {
            if (IslandLoadedEvent != null)
            {
                IslandLoadedEvent(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (Current == this)
            {
                Current = null;
            }
        }
    }
}
