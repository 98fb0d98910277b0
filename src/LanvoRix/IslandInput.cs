/*
 * Turns touch and mouse input into camera panning, pinch zooming, taps and building dragging for
 * an isometric island view, and animates the camera toward a target or glides it after a flick.
 * Each Update runs ProcessTouches, ProcessMouse, ProcessFingers and EndFingers in that order; they
 * share the two-slot fingers array, fingerCount and the Idle/Panning/Pinching/BuildingPanning
 * state. Camera size and position are kept inside the island through RestrictCameraToBounds, whose
 * size limits are computed when the island-loaded event arrives. Drags and animations push a
 * request to FPSLimiter and pop it when they finish.
 */
using UnityEngine;

namespace LanvoRix
{
    public class IslandInput : MonoBehaviour
    {
        #region Attributes
        /// <summary>
        /// Assigned from the loaded island in HandleIslandLoadedEvent; almost every method reads
        /// its camera, grid, bounds or dpi.
        /// </summary>
        public IsometricIsland island;

        #region Pre-allocation
        // Touch input variables
        bool touchesDetected = false;
        /// <summary>
        /// Reset at the start of each ProcessTouches and set only when a touch begins in that
        /// frame; Update uses it to cancel camera animations. touchesDetected above is set once any
        /// touch is seen and only Awake clears it, so from then on the mouse is ignored.
        /// </summary>
        bool newToucheDetected = false;
        /// <summary>
        /// Marks an empty finger slot, is the not-found result of IndexOfFingerID, and is the
        /// starting velocityIndex, so the first velocity sample is written at index 0.
        /// </summary>
        private const int InvalidFingerID = -1;
        
        // Mouse input variables
        private const int MouseFingerID = int.MaxValue;
        
        // General input tracking variables
        private const float MinMovementDistance = 0.15f;
        /// <summary>
        /// Size of each finger's velocity ring buffer; up to this many recent per-frame samples are
        /// averaged when a pan ends to decide whether the camera glides.
        /// </summary>
        private const int VelocityBufferSize = 5;
        int fingerCount = 0;
        /// <summary>
        /// Only two slots exist, so at most two fingers (or the mouse) are tracked; active fingers
        /// are always packed at indices 0 to fingerCount - 1.
        /// </summary>
        Finger[] fingers;
        private enum FingerPhase { Began, Moved, Ended };
        /// <summary>
        /// Panning follows one finger, Pinching follows two and zooms, BuildingPanning drags the
        /// building being placed instead of the camera.
        /// </summary>
        private enum State { Idle, Panning, Pinching, BuildingPanning};
        State state = State.Idle;

        /// <summary>
        /// Positions are screen pixels and times are realtimeSinceStartup seconds. previousPosition
        /// is refreshed by EndFingers at the end of each frame, so previous to current is the
        /// movement within one frame.
        /// </summary>
        private struct Finger
        {
            public int id;
            public FingerPhase phase;
            public Vector2 startPosition;
            public float startPositionTime;
            public Vector2 previousPosition;
            public float previousPositionTime;
            public Vector2 currentPosition;
            public float currentPositionTime;
            public Vector2[] velocities;
            /// <summary>
            /// Index of the newest sample in velocities; velocityCount rises to at most
            /// VelocityBufferSize and tells how many entries are valid.
            /// </summary>
            public int velocityIndex;
            public int velocityCount;
            public float distance;
            public bool hasMoved;
            /// <summary>
            /// Compared with currentFrameIndex at the end of ProcessTouches; a finger not updated
            /// in the current frame is marked Ended.
            /// </summary>
            public int lastSeenFrameIndex;
        }

        /// <summary>
        /// Id of the finger that started the drag; when pinching, pinchingFingerID is the second
        /// finger, and both return to InvalidFingerID when released.
        /// </summary>
        int panningFingerID = InvalidFingerID;
        int pinchingFingerID = InvalidFingerID;

        /// <summary>
        /// World offset between where the drag started and the tile's anchor point, subtracted from
        /// each new touch position so the building keeps the grab point instead of jumping under
        /// the finger.
        /// </summary>
        Vector2 buildingPanningOffset;

        /// <summary>
        /// Incremented at the start of every Update, before input is read.
        /// </summary>
        int currentFrameIndex = 0; // used to determine if a touch is stale

        /// <summary>
        /// Target moves from source to destination along cameraAnimationCurve; Deceleration moves
        /// by cameraAnimationVelocity, which decays every frame.
        /// </summary>
        private enum CameraAnimation { None, Target, Deceleration };
        CameraAnimation cameraAnimation = CameraAnimation.None;
        Vector2 cameraAnimationSource = Vector2.zero;
        Vector2 cameraAnimationDestination = Vector2.zero;
        /// <summary>
        /// For Target this is when the animation began; during Deceleration it is reset every
        /// frame, so it holds the previous frame's time.
        /// </summary>
        float cameraAnimationStart = 0.0f;
        float cameraAnimationDuration = 0.5f;
        /// <summary>
        /// Keyed on absolute realtimeSinceStartup values, not on elapsed time, so Update evaluates
        /// it with the current clock directly.
        /// </summary>
        AnimationCurve cameraAnimationCurve = null;
        /// <summary>
        /// Screen pixels per second, opposite in sign to the finger's flick so the view keeps
        /// sliding the way it was dragged.
        /// </summary>
        Vector2 cameraAnimationVelocity = Vector2.zero;

        /// <summary>
        /// MinOrthographicSize times the form factor: 240 on phones, 400 on tablets.
        /// </summary>
        float _minOrthographicSize;
        const float MinOrthographicSizeFactorTablet = 1.0f;
        const float MinOrthographicSizeFactorPhone = 0.6f;

        /// <summary>
        /// The smaller of 1000 and the largest size whose view still fits inside the island, see
        /// UpdateMinMaxOrthographicSize.
        /// </summary>
        float _maxOrthographicSize;
        const float MaxOrthographicSize = 1000.0f;
        const float MinOrthographicSize = 400.0f;

        /// <summary>
        /// Screen height is divided by this to get the height of the bottom strip treated as the
        /// road selection menu; a 1080 px tall screen gives 192 px.
        /// </summary>
        const float RoadSelectionPartOfScreen = 5.625f;
        #endregion

        #region For Editor
        /// <summary>
        /// Goes up by one for each accepted left-button press and down by one for each release that
        /// finds the mouse finger; a non-zero value while no button is held triggers a reset.
        /// </summary>
        int _mouseSkewGauge = 0;
        /// <summary>
        /// Both are recomputed every frame; activeTouches being true pauses the deceleration glide
        /// while a finger is on screen.
        /// </summary>
        protected bool activeTouches = false;
        protected bool activeMouse = false;
        #endregion
        #endregion

        #region Life Cycle
        /// <summary>
        /// Allocates each slot's velocity buffer once; EndFingers moves buffers between slots
        /// rather than allocating new ones.
        /// </summary>
        protected virtual void Awake()
        {
            touchesDetected = false;
            newToucheDetected = false;
            activeTouches = false;
            activeMouse = false;
            
            fingerCount = 0;
            fingers = new Finger[2];
            for (int i = 0; i < fingers.Length; ++i) {
                fingers[i].id = InvalidFingerID;
                fingers[i].velocities = new Vector2[VelocityBufferSize];
            }

            state = State.Idle;
            panningFingerID = InvalidFingerID;
            pinchingFingerID = InvalidFingerID;

            _mouseSkewGauge = 0;

            cameraAnimation = CameraAnimation.None;
        }
        /// <summary>
        /// Subscribes to a static event; OnDestroy removes the handler.
        /// </summary>
        protected virtual void Start()
        {
            IsometricIsland.IslandLoadedEvent += HandleIslandLoadedEvent;
        }
        #endregion

        #region Event-Handling

        /// <summary>
        /// Size limits must be computed before SetInitialCameraBounds runs, because it clamps the
        /// camera to them.
        /// </summary>
        protected void HandleIslandLoadedEvent(GameObject loadedIsland)
        {
            island = loadedIsland.GetComponent<IsometricIsland>();
            UpdateMinMaxOrthographicSize();
            
            // Deferred by one frame. It relies on the bounds computed in
            // UpdateMinMaxOrthographicSize, which run first.
            IXBERO.Scheduling.Scheduler.Instance.ExecuteNextFrame(this.SetInitialCameraBounds);
        }
        #endregion

        #region Life Cycle
        /// <summary>
        /// The frame counter is incremented before input is read, so a finger updated this frame
        /// has lastSeenFrameIndex equal to currentFrameIndex.
        /// </summary>
        protected virtual void Update()
        {
            currentFrameIndex++;
            
            // Subclasses can suppress input through ShouldProcessInput; camera animations below
            // still advance either way.
            if (ShouldProcessInput()) {
                ProcessInput();
            }

            // update screen center animation if it's running
            if (cameraAnimation == CameraAnimation.Target) {
                // The curve is clamped with ClampForever, so progress stays at 1 after the 0.5 s
                // end time; reaching 1 snaps exactly to the destination, stops the animation and
                // pops the FPS request pushed by CenterViewOn.
                Camera camera = island.islandCamera;
                Vector3 newPosition = camera.transform.position;
                float cameraAnimationProgress = cameraAnimationCurve.Evaluate(Time.realtimeSinceStartup);
                if (cameraAnimationProgress >= 1.0f) {
                    // time over
                    newPosition.x = cameraAnimationDestination.x;
                    newPosition.y = cameraAnimationDestination.y;
                    cameraAnimation = CameraAnimation.None;
                    
                    FPSLimiter.Instance.PopUnlimitedFPSRequest(this);
                } else {
                    // interpolate
                    newPosition.x = cameraAnimationSource.x + (cameraAnimationDestination.x - cameraAnimationSource.x) * cameraAnimationProgress;
                    newPosition.y = cameraAnimationSource.y + (cameraAnimationDestination.y - cameraAnimationSource.y) * cameraAnimationProgress;
                }
                camera.transform.position = newPosition;
            }
            // Glide after a flick, skipped while any touch is active. The velocity is scaled by
            // 0.05 to the power of the frame time, so it keeps 5% per second; at 60 fps one frame
            // scales it by about 0.951.
            if (! activeTouches && cameraAnimation == CameraAnimation.Deceleration) {
                Camera camera = island.islandCamera;
                float elapsedTime = Time.realtimeSinceStartup - cameraAnimationStart;
                const float decelerationPerSecond = 0.05f;
                float deceleration = Mathf.Pow(decelerationPerSecond, elapsedTime);

                Bounds bounds = island.islandWorldBounds;
                // Divides pixel velocity by island half-height over view half-height; with
                // extents.y 2000 and size 500 the ratio is 4, so 800 px/s moves the camera 200
                // world units per second.
                float ratio = bounds.extents.y / camera.orthographicSize;

                cameraAnimationVelocity *= deceleration;
                float speed = Mathf.Sqrt(cameraAnimationVelocity.x * cameraAnimationVelocity.x + cameraAnimationVelocity.y * cameraAnimationVelocity.y);
                Vector3 newPosition = camera.transform.position;
                newPosition.x += cameraAnimationVelocity.x / ratio * elapsedTime;
                newPosition.y += cameraAnimationVelocity.y / ratio * elapsedTime;
                camera.transform.position = newPosition;
                // The position is clamped every frame, so a glide toward an edge stops there while
                // its velocity keeps decaying.
                RestrictCameraToBounds();
                
                // Below 10 pixels per second the glide ends and its FPS request is popped;
                // otherwise the start time is reset so the next frame's elapsed time is one frame.
                if (speed < 10) {
                    cameraAnimation = CameraAnimation.None;
                    FPSLimiter.Instance.PopUnlimitedFPSRequest(this);
                } else {
                    cameraAnimationStart = Time.realtimeSinceStartup;
                }
            } else if (newToucheDetected) {
                CancelCameraAnimation();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Starts halfway between the min and max size at the island center (both overridable),
        /// keeps the camera's z, then clamps.
        /// </summary>
        public void SetInitialCameraBounds()
        {
            Camera camera = island.islandCamera;
            camera.orthographicSize = GetInitialCameraSize();
            Vector3 cameraPosition = GetInitialCameraPosition();
            cameraPosition.z = camera.transform.position.z;
            camera.transform.position = cameraPosition;
            RestrictCameraToBounds();
        }

        /// <summary>
        /// Clamps the size first, then the position, using half-width size * aspect and half-height
        /// size. Left and bottom edges are pushed in first, then right and top; if the view is
        /// wider than the bounds, the right check centers it. Example: bounds x from -1000 to 1000,
        /// half-width 1200, camera x 0: the left check sets x to 200, then the right check sees
        /// 1400 &gt; 1000 and centers x at 0.
        /// </summary>
        public void RestrictCameraToBounds()
        {
            Camera camera = island.islandCamera;
            camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, _minOrthographicSize, _maxOrthographicSize);

            Bounds bounds = island.islandWorldBounds;
            Vector3 point = camera.transform.position;

            if ((point.x - camera.orthographicSize * camera.aspect) < bounds.min.x) {
                point.x = bounds.min.x + camera.orthographicSize * camera.aspect;
            }
            if ((point.y - camera.orthographicSize) < bounds.min.y) {
                point.y = bounds.min.y + camera.orthographicSize;
            }
            if ((point.x + camera.orthographicSize * camera.aspect) > bounds.max.x) {
                if ((camera.orthographicSize * camera.aspect) > bounds.extents.x) {
                    // Keep Center if the Camera's width is larger than the bound.
                    point.x = bounds.center.x;
                } else {
                    point.x = bounds.max.x - camera.orthographicSize * camera.aspect;
                }
            }
            if ((point.y + camera.orthographicSize) > bounds.max.y) {
                if (camera.orthographicSize > bounds.extents.y) {
                    point.y = bounds.center.y;
                } else {
                    point.y = bounds.max.y - camera.orthographicSize;
                }
            }

            camera.transform.position = point;
        }

        /// <summary>
        /// Shifts the point half a step along u and v, then goes through the GridPoint and
        /// world-position overloads.
        /// </summary>
        public void CenterViewOn(GridIndex index, bool animated)
        {
            GridPoint point = new GridPoint(index);
            point.u += 0.5f;
            point.v += 0.5f;
            CenterViewOn(point, animated);
        }

        /// <summary>
        /// GetPositionForGridPoint is relative to the grid, so the grid transform's position is
        /// added to get a world position.
        /// </summary>
        public void CenterViewOn(GridPoint point, bool animated)
        {
            Vector2 origin = island.grid.transform.position;
            Vector2 pointPosition = island.grid.GetPositionForGridPoint(point);
            pointPosition += origin;

            CenterViewOn(pointPosition, animated);
        }

        /// <summary>
        /// Uses the sprite's bounds center when a SpriteRenderer is present, otherwise the
        /// transform position.
        /// </summary>
        public void CenterViewOn(GameObject gameObject, bool animated)
        {
            SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            if (spriteRenderer == null) {
                CenterViewOn((Vector2)gameObject.transform.position, animated);
            } else {
                CenterViewOn((Vector2)spriteRenderer.bounds.center, animated);
            }
        }

        /// <summary>
        /// Does nothing unless Idle, so it never fights a drag or pinch. The target is clamped with
        /// the current size before any animation, so the animation itself ends inside the bounds;
        /// here the wider-than-bounds check is tested first on each axis.
        /// </summary>
        public void CenterViewOn(Vector2 target, bool animated)
        {
            if (state != State.Idle) {
                return;
            }

            Camera camera = island.islandCamera;
            Bounds bounds = island.islandWorldBounds;

            Vector2 screenCenterDelta;
            screenCenterDelta.x = camera.orthographicSize * camera.aspect;
            screenCenterDelta.y = camera.orthographicSize;

            if (screenCenterDelta.x > bounds.extents.x) {
                target.x = bounds.center.x;
            } else if (target.x - screenCenterDelta.x < bounds.min.x) {
                target.x = bounds.min.x + screenCenterDelta.x;
            } else if (target.x + screenCenterDelta.x > bounds.max.x) {
                target.x = bounds.max.x - screenCenterDelta.x;
            }
            if (screenCenterDelta.y > bounds.extents.y) {
                target.y = bounds.center.y;
            } else if (target.y - screenCenterDelta.y < bounds.min.y) {
                target.y = bounds.min.y + screenCenterDelta.y;
            } else if (target.y + screenCenterDelta.y > bounds.max.y) {
                target.y = bounds.max.y - screenCenterDelta.y;
            }

            // An animated move lasts 0.5 s on an ease-in-out curve and holds an FPS request until
            // Update finishes it or CancelCameraAnimation runs.
            if (animated) {
                // animate

                cameraAnimationSource = camera.transform.position;
                cameraAnimationDestination = target;
                cameraAnimationStart = Time.realtimeSinceStartup;
                cameraAnimationDuration = 0.5f;

                cameraAnimationCurve = AnimationCurve.EaseInOut(this.cameraAnimationStart, 0, this.cameraAnimationStart + this.cameraAnimationDuration, 1.0f);
                cameraAnimationCurve.preWrapMode = WrapMode.ClampForever;
                cameraAnimationCurve.postWrapMode = WrapMode.ClampForever;

                cameraAnimation = CameraAnimation.Target;
                FPSLimiter.Instance.PushUnlimitedFPSRequest(this);
            } else {
                // don't animate

                Vector3 position = camera.transform.position;
                position.x = target.x;
                position.y = target.y;
                camera.transform.position = position;
            }
        }

        /// <summary>
        /// Called by Update when a touch begins and by ProcessFingers when a drag starts; it pops
        /// an FPS request whatever the current animation is.
        /// </summary>
        public void CancelCameraAnimation()
        {
            cameraAnimation = CameraAnimation.None;
            FPSLimiter.Instance.PopUnlimitedFPSRequest(this);
        }
        #endregion

        #region Overrideable Methods
        /// <summary>
        /// Hook for subclasses to block input processing; the base always allows it.
        /// </summary>
        protected virtual bool ShouldProcessInput()
        {
            return true;
        }
        /// <summary>
        /// Order matters: ProcessFingers needs both input readers' updates and the previous
        /// positions from the last frame, and EndFingers must run last so Ended fingers are seen
        /// once before removal.
        /// </summary>
        protected void ProcessInput()
        {
            ProcessTouches();
            ProcessMouse();
            ProcessFingers();
            EndFingers();
        }

        /// <summary>
        /// Returns true when the tap was consumed; ProcessFingers sends an overlay-close event for
        /// a false result. While building, a tap outside the bottom menu strip either places a road
        /// (when building roads) or is ignored; taps on the strip fall through to normal picking.
        /// Otherwise the topmost collider's Clickable wins, then the clicked grid tile's Clickable,
        /// and if nothing handles it nearby boids flee from that cell.
        /// </summary>
        protected virtual bool HandleTapAt(Vector2 position)
        {
            if (island == null || island.islandCamera == null) {
                return false; // we can't raycast this point yet
            }
            
            // raycast
            Vector2 islandCoordinate = island.islandCamera.ScreenToWorldPoint(position);
            #region Disable game operation when touching road selection menu
            if(island.Builder.IsBuilding || island.RoadBuilder.IsBuildingRoad)
            {
                if(!IsPointerOverRoadSelectionMenu(position))
                {
                    if(island.RoadBuilder.IsBuildingRoad)
                    {
                        GridIndex index = island.grid.ConvertIslandCoordinateToGridIndex(islandCoordinate, false);
                        if (index.isInvalid) 
                            return false;

                        island.RoadBuilder.PlaceRoad(index);
                        return true;
                    }
                    return false;
                }
            }
            #endregion
            // If a collider is hit but has no Clickable, the tile check is skipped and the tap
            // goes straight to the boids.
            GameObject closestObject = GetClosestGameObjectAt(islandCoordinate);
            if (closestObject != null) {
                Clickable clickable = closestObject.GetComponent<Clickable>();
                if (clickable != null) {
                    clickable.OnClick(clickable.gameObject);
                    return true;
                }
            } else {
                // maybe they clicked a grid and the GridTile is a child of the grid
                GridIndex index = island.grid.ConvertIslandCoordinateToGridIndex(islandCoordinate, false);
                if (!index.isInvalid) {
                    GridElement element = island.grid [index];
                    if (element != null) {
                        GridTile tile = element.Tile;
                        if (tile != null) {
                            Clickable clickable = tile.GetComponent<Clickable>();
                            if (clickable != null) {
                                clickable.OnClick(tile.gameObject);
                                return true;
                            }
                        }

                    }
                }
            }

            // if nothing else was hit, let nearby boids run away
            Boid.RunAwayFrom(island.grid.ConvertIslandCoordinateToGridIndex(islandCoordinate, false));

            return false;
        }

        /// <summary>
        /// Among colliders at the world point, picks the one whose own or child SpriteRenderer has
        /// the highest sorting layer value, then the highest sortingOrder; on ties the earlier
        /// collider stays. Colliders without a renderer are skipped, and null is returned when none
        /// qualify.
        /// </summary>
        protected GameObject GetClosestGameObjectAt(Vector2 position)
        {
            GameObject pickedObject = null;
            int currentSortingOrder = int.MinValue;
            int currentLayerIndex = int.MinValue;
            Collider2D[] colliders = Physics2D.OverlapPointAll(position);
            foreach (Collider2D collider in colliders) {
                SpriteRenderer spriteRenderer = collider.GetComponentInChildren<SpriteRenderer>();
                if (spriteRenderer == null) {
                    continue;
                }
                int layerIndex = SortingLayer.GetLayerValueFromID(spriteRenderer.sortingLayerID);
                if (pickedObject == null || layerIndex > currentLayerIndex || (layerIndex == currentLayerIndex && spriteRenderer.sortingOrder > currentSortingOrder)) {
                    pickedObject = collider.gameObject;
                    currentLayerIndex = layerIndex;
                    currentSortingOrder = spriteRenderer.sortingOrder;
                }
            }
            return pickedObject;
        }

        /// <summary>
        /// Midpoint of the allowed range; with limits 240 and 1000 the camera starts at size 620.
        /// </summary>
        protected virtual float GetInitialCameraSize()
        {
            return (_minOrthographicSize + _maxOrthographicSize) / 2f;
        }

        protected virtual Vector2 GetInitialCameraPosition()
        {
            return island.islandWorldBounds.center;
        }
        #endregion

        #region Private Methods
        #region Input-Storing Methods
        /// <summary>
        /// A touch that begins is only tracked when a slot is free and it lands inside the camera's
        /// pixel rect; otherwise later events with its id find no slot and are ignored. Ended or
        /// canceled touches are marked Ended but still get this frame's position, and other phases
        /// are just looked up.
        /// </summary>
        void ProcessTouches()
        {
            newToucheDetected = false;
            activeTouches = false;
            if (Input.touchCount > 0) {
                touchesDetected = true;
                Touch[] touches = Input.touches;
                for (int i = 0; i < touches.Length; ++i) {
                    int fingerIndex = InvalidFingerID;
                    if (touches [i].phase == TouchPhase.Began) {
                        // if we pick up a new finger, insert a new Finger
                        newToucheDetected = true;
                        activeTouches = true;
                        if (fingerCount < fingers.Length) {
                            if (this.island.islandCamera.pixelRect.Contains(touches[i].position)) {
                                fingerIndex = fingerCount;
                                fingers [fingerIndex].id = touches [i].fingerId;
                                fingers [fingerIndex].phase = FingerPhase.Began;
                                fingers [fingerIndex].startPosition = touches [i].position;
                                fingers [fingerIndex].startPositionTime = Time.realtimeSinceStartup;
                                fingers [fingerIndex].previousPosition = touches [i].position;
                                fingers [fingerIndex].previousPositionTime = Time.realtimeSinceStartup;
                                fingers [fingerIndex].hasMoved = false;
                                // Starting at -1 makes the first sample land at index 0.
                                fingers [fingerIndex].velocityIndex = InvalidFingerID; // invalid
                                fingers [fingerIndex].velocityCount = 0;
                                fingerCount++;
                            }
                        }
                    } else if (touches [i].phase == TouchPhase.Ended || touches [i].phase == TouchPhase.Canceled) {
                        fingerIndex = IndexOfFingerID(touches [i].fingerId);
                        if (fingerIndex >= 0) {
                            fingers [fingerIndex].phase = FingerPhase.Ended;
                        }
                    } else {
                        activeTouches = true;
                        fingerIndex = IndexOfFingerID(touches [i].fingerId);
                    }

                    if (fingerIndex >= 0) {
                        // update Finger with the new value
                        fingers [fingerIndex].lastSeenFrameIndex = currentFrameIndex;
                        fingers [fingerIndex].currentPosition = touches [i].position;
                        fingers [fingerIndex].currentPositionTime = Time.realtimeSinceStartup;
                        fingers [fingerIndex].distance = (fingers [fingerIndex].currentPosition - fingers [fingerIndex].startPosition).magnitude;
                        // The touch threshold is 0.15 inch in pixels; at 320 dpi that is 48 px.
                        // Once set, hasMoved never clears, and only a Began finger becomes Moved,
                        // so an Ended finger stays Ended.
                        if (!fingers [fingerIndex].hasMoved && fingers [fingerIndex].distance > MinMovementDistance * island.dpi) {
                            fingers [fingerIndex].hasMoved = true;
                            if (fingers [fingerIndex].phase == FingerPhase.Began) {
                                fingers [fingerIndex].phase = FingerPhase.Moved;
                            }
                        }
                        // On the frame a finger begins, previous and current times are equal, so
                        // dt is 0 and no sample is recorded; samples are pixels per second.
                        float dt = fingers [fingerIndex].currentPositionTime - fingers [fingerIndex].previousPositionTime;
                        if (dt > 0.0f) {
                            Vector2 velocity;
                            velocity.x = (fingers [fingerIndex].currentPosition.x - fingers [fingerIndex].previousPosition.x) / dt;
                            velocity.y = (fingers [fingerIndex].currentPosition.y - fingers [fingerIndex].previousPosition.y) / dt;
                            // Ring buffer step: -1 goes to 0, and 4 wraps to 0, overwriting the
                            // oldest sample once five are stored.
                            fingers [fingerIndex].velocityIndex = (fingers [fingerIndex].velocityIndex + 1) % VelocityBufferSize;
                            fingers [fingerIndex].velocities [fingers [fingerIndex].velocityIndex] = velocity;
                            if (fingers [fingerIndex].velocityCount < VelocityBufferSize) {
                                fingers [fingerIndex].velocityCount++;
                            }
                        }
                    }
                }
            }
            // Manually send the phase cancelled message for fingers that didn't have the same finger ID as any of the touches
            for (int i = 0; i < fingerCount; ++i) {
                // Catches fingers the touch list no longer reports; when no touches remain every
                // touch finger is ended. Mouse fingers avoid this because ProcessMouse marks them
                // one frame ahead.
                if (currentFrameIndex - fingers [i].lastSeenFrameIndex > 0) {
                    fingers [i].phase = FingerPhase.Ended;
                }
            }
        }
        /// <summary>
        /// Runs only until a touch has ever been seen. The left button acts as a finger with
        /// MouseFingerID; a press pushes an FPS request and a release pops one, whether or not the
        /// press was accepted.
        /// </summary>
        void ProcessMouse()
        {
            activeMouse = false;
            if ( ! touchesDetected) {
                // mouse
                int fingerIndex = InvalidFingerID;
                if (Input.GetMouseButtonDown(0)) {
                    // main button (left button on a mouse)
                    FPSLimiter.Instance.PushUnlimitedFPSRequest(this);
                    if (fingerCount < fingers.Length) {
                        if (this.island.islandCamera.pixelRect.Contains(Input.mousePosition)) {
                            _mouseSkewGauge++;
                            fingerIndex = fingerCount;
                            fingers [fingerIndex].id = MouseFingerID;
                            fingers [fingerIndex].phase = FingerPhase.Began;
                            fingers [fingerIndex].startPosition = Input.mousePosition;
                            fingers [fingerIndex].startPositionTime = Time.realtimeSinceStartup;
                            fingers [fingerIndex].previousPosition = Input.mousePosition;
                            fingers [fingerIndex].previousPositionTime = Time.realtimeSinceStartup;
                            fingers [fingerIndex].hasMoved = false;
                            fingers [fingerIndex].velocityIndex = InvalidFingerID; // invalid
                            fingers [fingerIndex].velocityCount = 0;
                            fingerCount++;
                            activeMouse = true;
                        }
                    }
                }
                // On release the finger is marked Ended but fingerIndex stays set, so it still
                // gets a final position update below.
                if (Input.GetMouseButtonUp(0)) {
                    FPSLimiter.Instance.PopUnlimitedFPSRequest(this);
                    // main button (left button on a mouse)
                    fingerIndex = IndexOfFingerID(MouseFingerID);
                    if (fingerIndex >= 0) {
                        _mouseSkewGauge--;
                        fingers [fingerIndex].phase = FingerPhase.Ended;
                    }
                    activeMouse = false;
                } else if (Input.GetMouseButton(0)) {
                    fingerIndex = IndexOfFingerID(MouseFingerID);
                    activeMouse = true;
                } else {
                    // Mouse skew may occur whenever a mouse button is down.
                    // For instance, hold left button down and press right button,
                    // and there're both 0 and 1 button events turned up.
                    // We just use left button.
                    if (_mouseSkewGauge != 0) {
                        Debug.LogWarning("Mouse skew! Resetting mouse");
                        _mouseSkewGauge = 0;
                        
                        fingerIndex = IndexOfFingerID(MouseFingerID);
                        if (fingerIndex < 0) {
                            Debug.LogError("fingerIndex of MouseFingerID < 0");
                        } else {
                            fingers[fingerIndex].phase = FingerPhase.Ended;
                        }
                    }
                }
                // Positive scroll shrinks the orthographic size, zooming in; an axis value of 0.1
                // takes 30 off the size before clamping.
                if ( ! Mathf.Approximately(0, Input.GetAxis("Mouse ScrollWheel"))) {
                    // Scroll
                    float rate = 300.0f;
                    
                    island.islandCamera.orthographicSize += -Input.GetAxis("Mouse ScrollWheel") * rate;
                    RestrictCameraToBounds();
                }
                if (fingerIndex >= 0) {
                    // One frame ahead: the next frame's touch check, which ends unseen fingers,
                    // runs before this.
                    fingers [fingerIndex].lastSeenFrameIndex = currentFrameIndex + 1;
                    fingers [fingerIndex].currentPosition = Input.mousePosition;
                    fingers [fingerIndex].currentPositionTime = Time.realtimeSinceStartup;
                    fingers [fingerIndex].distance = (fingers [fingerIndex].currentPosition - fingers [fingerIndex].startPosition).magnitude;
                    // The mouse uses 0.12 inch and an inclusive test, unlike the touch path's
                    // 0.15. The mouse path records no velocity samples, so releasing a mouse drag
                    // never starts a glide.
                    if (!fingers [fingerIndex].hasMoved && fingers [fingerIndex].distance >= 0.12f * island.dpi) {
                        // mouse has moved from start position
                        fingers [fingerIndex].hasMoved = true;
                        if (fingers [fingerIndex].phase == FingerPhase.Began) {
                            fingers [fingerIndex].phase = FingerPhase.Moved;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moved fingers drive state changes, Ended fingers end drags and count as taps if they
        /// never moved, then the camera or building is moved for this frame. A finger stays Moved
        /// every later frame, so the Idle case fires only once, when the first finger passes the
        /// threshold.
        /// </summary>
        void ProcessFingers()
        {
            Camera camera = island.islandCamera;
            bool overlayShouldClose = false;

            for (int i = 0; i < fingerCount; ++i) {
                if (fingers [i].phase == FingerPhase.Moved) {
                    switch (state) {
                    case State.Idle:
                        CancelCameraAnimation();
                        state = State.Panning;
                        FPSLimiter.Instance.PushUnlimitedFPSRequest(this);
                        panningFingerID = fingers [i].id;

                        // If the drag started on the building currently being placed, the building
                        // is dragged instead of the camera.
                        if (island.Builder.IsBuilding) {
                            GameObject hitGameObject = GetClosestGameObjectAt(camera.ScreenToWorldPoint(fingers[i].startPosition));
                            if (hitGameObject != null) {
                                GridTile tile = hitGameObject.GetComponent<GridTile>();
                                if (tile != null && tile == island.Builder.CurrentTile) {
                                    state = State.BuildingPanning;
                                    // The anchor is the grid position plus the element origin plus
                                    // half an element height; later positions subtract this offset
                                    // so the anchor follows the finger.
                                    buildingPanningOffset = (Vector2)camera.ScreenToWorldPoint(fingers[i].startPosition) - ((Vector2)tile.grid.transform.position + tile.element.Origin + new Vector2(0f, island.grid.elementSize.y * 0.5f));
                                }
                            }
                        }

                        break;
                    case State.Panning:
                        // A second finger becomes the pinch finger only after it passes the
                        // movement threshold itself.
                        if (fingers [i].id != panningFingerID) {
                            state = State.Pinching;
                            FPSLimiter.Instance.PushUnlimitedFPSRequest(this);
                            pinchingFingerID = fingers [i].id;
                        }
                        break;
                    default:
                        break;
                    }
                } else if (fingers [i].phase == FingerPhase.Ended) {
                    switch (state) {
                    case State.Panning:
                    case State.BuildingPanning:
                        if (fingers [i].id == panningFingerID) {
                            // Averages samples from the newest backward with wraparound; with
                            // velocityIndex 1 and count 3 it reads indices 1, 0 and 4.
                            if (fingers [i].velocityCount > 0) {
                                Vector2 averageVelocity = Vector2.zero;
                                int firstSample = 0;
                                int sampleCount = fingers [i].velocityCount;
                                for (int n = firstSample; n < sampleCount; ++n) {
                                    int index = fingers [i].velocityIndex - n;
                                    if (index < 0) {
                                        index += VelocityBufferSize;
                                    }
                                    averageVelocity += fingers [i].velocities [index];
                                }
                                averageVelocity /= (sampleCount - firstSample);
                                // Velocity is in pixels per second, so dividing by dpi gives
                                // inches per second. A flick only glides above 0.2 inch/s, and
                                // only when it panned the camera, not a building.
                                if (state == State.Panning && averageVelocity.magnitude / island.dpi > 0.2f) {
                                    cameraAnimation = CameraAnimation.Deceleration;
                                    cameraAnimationStart = Time.realtimeSinceStartup;
                                    // The glide keeps the FPS request pushed when panning began;
                                    // Update pops it when the glide stops.
                                    cameraAnimationVelocity = -averageVelocity;
                                } else {
                                    FPSLimiter.Instance.PopUnlimitedFPSRequest(this);
                                }
                            }
                            // Places the building at the release point with a false flag, where
                            // the per-frame drag passes true.
                            if (state == State.BuildingPanning) {
                                Vector2 position = (Vector2)camera.ScreenToWorldPoint(fingers[i].currentPosition) - buildingPanningOffset;
                                island.Builder.UpdatePosition(position, false);
                            }

                            state = State.Idle;
                            panningFingerID = InvalidFingerID;
                        }
                        break;
                    case State.Pinching:
                        // Lifting either pinch finger returns to Panning with the remaining
                        // finger; if the panning finger left, the pinching finger takes over as
                        // panner.
                        if (fingers [i].id == panningFingerID) {
                            state = State.Panning;
                            panningFingerID = pinchingFingerID;
                            pinchingFingerID = InvalidFingerID;
                        } else if (fingers [i].id == pinchingFingerID) {
                            state = State.Panning;
                            pinchingFingerID = InvalidFingerID;
                        }
                        break;
                    default:
                        break;
                    }
                    
                    // Any Ended finger that never passed the threshold is a tap at its last
                    // position, whatever the state was.
                    if ( ! fingers [i].hasMoved) {
                        // a tap that nothing in the simulation handled closes the open building menus
                        if ( ! HandleTapAt(fingers [i].currentPosition)) {
                            overlayShouldClose = true;
                        }
                    }
                }
            }
            // Converts the pixel delta to world units with the visible world width over the pixel
            // width and moves the camera the other way. Example: 1920 px wide, size 500 and aspect
            // 16/9 give a 1777.8 unit view, so a 96 px drag moves the camera about 88.9 units.
            if (state == State.Panning || state == State.Pinching) {
                // move camera to the new position
                Vector2 previousPosition;
                Vector2 currentPosition;
                int panningFingerIndex = IndexOfFingerID(panningFingerID);
                // Pinching pans by the midpoint of both fingers, so moving both together pans
                // while spreading them zooms.
                int pinchingFingerIndex = (state == State.Pinching ? IndexOfFingerID(pinchingFingerID) : -1);
                if (state == State.Pinching) {
                    previousPosition.x = (fingers [panningFingerIndex].previousPosition.x + fingers [pinchingFingerIndex].previousPosition.x) * 0.5f;
                    previousPosition.y = (fingers [panningFingerIndex].previousPosition.y + fingers [pinchingFingerIndex].previousPosition.y) * 0.5f;
                    currentPosition.x = (fingers [panningFingerIndex].currentPosition.x + fingers [pinchingFingerIndex].currentPosition.x) * 0.5f;
                    currentPosition.y = (fingers [panningFingerIndex].currentPosition.y + fingers [pinchingFingerIndex].currentPosition.y) * 0.5f;
                } else {
                    previousPosition = fingers [panningFingerIndex].previousPosition;
                    currentPosition = fingers [panningFingerIndex].currentPosition;
                }
                Vector3 newPosition;
                // adjust the camera position to counteract the change in the mouse position
                // since the finger is "stuck" at a point, this creates a dragging effect
                newPosition.x = -(currentPosition.x - previousPosition.x) / camera.pixelRect.width * (camera.orthographicSize * 2 * camera.aspect);
                newPosition.y = -(currentPosition.y - previousPosition.y) / camera.pixelRect.height * (camera.orthographicSize * 2);
                newPosition.z = 0.0f;
                camera.transform.position += newPosition;
                if (state == State.Pinching) {
                    // do zoom only if the state is pinching
                    // pinch-zoom
                    float prevDistance = (fingers [panningFingerIndex].previousPosition - fingers [pinchingFingerIndex].previousPosition).magnitude;
                    float currDistance = (fingers [panningFingerIndex].currentPosition - fingers [pinchingFingerIndex].currentPosition).magnitude;
                    // zoom until the prev distance between the fingers is the same as the distance between the new finger positions
                    camera.orthographicSize *= prevDistance / currDistance;
                    // adjust camera for zoom focusing around the midpoint between the fingers 
                    newPosition.x = (currentPosition.x - camera.pixelRect.center.x) / camera.pixelRect.width * (camera.orthographicSize * 2 * camera.aspect) * ((currDistance - prevDistance) / prevDistance);
                    newPosition.y = (currentPosition.y - camera.pixelRect.center.y) / camera.pixelRect.height * (camera.orthographicSize * 2) * ((currDistance - prevDistance) / prevDistance);
                    newPosition.z = 0.0f;
                    camera.transform.position += newPosition;
                }
                // One clamp covers both the pan and the zoom, including the size limits.
                RestrictCameraToBounds();
            } else if (state == State.BuildingPanning) {
                int index = IndexOfFingerID(panningFingerID);
                Vector2 position = (Vector2)camera.ScreenToWorldPoint(fingers[index].currentPosition) - buildingPanningOffset;
                island.Builder.UpdatePosition(position, true);
            } else if (overlayShouldClose) {
                GameEvents.Invoke<OverlayShouldCloseEvent>(new OverlayShouldCloseEvent(this));
            }
        }

        /// <summary>
        /// Removes Ended fingers by shifting later slots down; i is not advanced after a removal,
        /// so the finger shifted into slot i is checked next. Surviving fingers copy current into
        /// previous, so next frame's deltas start here.
        /// </summary>
        void EndFingers()
        {
            int i = 0;
            while (i < fingerCount) {
                if (fingers [i].phase == FingerPhase.Ended) {
                    // remove the finger from the array
                    Vector2[] velocities = fingers [i].velocities;
                    for (int j = i; j < fingerCount - 1; j++) {
                        fingers [j] = fingers [j + 1];
                    }
                    // IndexOfFingerID scans the whole array, not just the first fingerCount
                    // entries. The slot vacated by the shift still holds a copy of the last
                    // finger, so its id must be invalidated, and it takes the removed finger's
                    // velocity buffer so that no two slots share one.
                    fingers [fingerCount - 1].id = InvalidFingerID;
                    fingers [fingerCount - 1].velocities = velocities;
                    fingerCount--;
                } else {
                    // store up previous state of finger
                    fingers [i].previousPosition = fingers [i].currentPosition;
                    fingers [i].previousPositionTime = fingers [i].currentPositionTime;

                    i++;
                }
            }
        }

        /// <summary>
        /// Returns the first slot with that id across both slots, or -1; MouseFingerID is
        /// int.MaxValue, so it cannot collide with that marker.
        /// </summary>
        int IndexOfFingerID(int id)
        {
            for (int i = 0; i < fingers.Length; ++i) {
                if (fingers [i].id == id) {
                    return i;
                }
            }
            return InvalidFingerID; // id not found! Finger must not be active
        }
        #endregion

        #region Camera-Restructure-Methods
        /// <summary>
        /// The largest size keeps the view inside the island: when the island is wider than the
        /// camera the half-height limits it, otherwise half-width over aspect. Extents 3000 by 1000
        /// on a 16:9 camera give 1000; extents 1000 by 1000 give about 562.5; either is then capped
        /// at 1000.
        /// </summary>
        void UpdateMinMaxOrthographicSize()
        {
            float islandRatio = island.islandBounds.extents.x / island.islandBounds.extents.y;
            float cameraRatio = island.islandCamera.pixelRect.width / island.islandCamera.pixelRect.height;
            float maxHeight;
            if (islandRatio > cameraRatio) {
                maxHeight = island.islandBounds.extents.y;
            } else {
                maxHeight = island.islandBounds.extents.x / cameraRatio;
            }
            _maxOrthographicSize = Mathf.Min(maxHeight, MaxOrthographicSize);

            float minOrthographicSizeFactor = (Singleton<MultiplatformManager>.Instance.NativeBindings.DeviceFormFactor == DeviceFormFactor.Phone) ? MinOrthographicSizeFactorPhone : MinOrthographicSizeFactorTablet;
            _minOrthographicSize = MinOrthographicSize * minOrthographicSizeFactor;
        }
        #endregion

        /// <summary>
        /// Removes the handler from the static event so a destroyed component is not called on a
        /// later island load.
        /// </summary>
        protected virtual void OnDestroy()
        {
            IsometricIsland.IslandLoadedEvent -= HandleIslandLoadedEvent;
        }

        #region Helper-Functions

        /// <summary>
        /// Unity's screen y starts at the bottom, so this is true for points in the bottom strip of
        /// Screen.height / 5.625 pixels, 192 px on a 1080 px screen.
        /// </summary>
        bool IsPointerOverRoadSelectionMenu(Vector2 touchPos)
        {
            float roadSelectionPartOfScreen = Screen.height / RoadSelectionPartOfScreen;

            if(touchPos.y <= roadSelectionPartOfScreen)
                return true;

            return false;
        }
        #endregion
        #endregion
    }
}
