using System;
using System.Collections;
using System.Collections.Generic;
using CIG.Translation;
using IXBERO.Core;
using IXBERO.Scheduling;
using LanvoRix.Tracking;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LanvoRix
{
    /// <summary>
    /// Reports the game time (Timing.time) at which something ended.
    /// </summary>
    public delegate void TimedBuildingEventHandler(double time);

    public enum BuildingState
    {
        /// <summary>
        /// Not placed yet: a prefab, or the preview the Builder drags around.
        /// </summary>
        Inactive,
        Constructing,
        Normal,
        WaitingForDemolishing,
        Demolishing
    }

    /// <summary>
    /// A building on the grid: it is constructed (with a crane) once the Builder places it, stands
    /// in Normal state, and is demolished through the island's Destroyer. Tapping it shows its
    /// overlay buttons (info, move, upgrade, demolish), or the crane or bulldozer queue while it is
    /// being built or demolished. Its state is saved under its tile's storage key.
    /// </summary>
    [RequireComponent(typeof(GridTile))]
    [RequireComponent(typeof(Serializing))]
    public class Building : MonoBehaviour
    {
        private const string StateKey = "buildingState";
        private const string ConstructionEndKey = "constructionEnd";
        private const string DemolishEndKey = "demolishEnd";
        private const string SpotInDestroyQueueKey = "spotInDestroyQueue";

        /// <summary>
        /// The building whose overlay buttons are open; one at a time.
        /// </summary>
        private static Building _openOverlayBuilding;

        /// <summary>
        /// Seconds from placing to completion; the tutorial shortens it.
        /// </summary>
        public int constructionTime = 60;
        /// <summary>
        /// Seconds the bulldozer needs once it starts on this building.
        /// </summary>
        public int demolishTime = 10;
        public Currencies initialPurchasePrice = new Currencies();

        protected Serializing serializing;
        protected GridTileIconManager _gridTileIconManager;

        private GridTile _tile;
        private string _cachedName;
        private BuildingState _state = BuildingState.Inactive;
        private double _constructionEnd = -1d;
        private double _demolishEnd = -1d;
        private int _spotInDestroyQueue;
        private IEnumerator _timerRoutine;
        private OverlayProgress _progressBar;
        private OverlayButtons _overlayButtons;
        private OverlayTitle _overlayTitle;

        public event TimedBuildingEventHandler DestroyedEvent;

        #region Properties

        public GridTile tile
        {
            get
            {
                if (_tile == null)
                {
                    _tile = GetComponent<GridTile>();
                }
                return _tile;
            }
        }

        /// <summary>
        /// The prefab name, which is also the name of every placed copy.
        /// </summary>
        public string CachedName
        {
            get
            {
                if (_cachedName == null)
                {
                    _cachedName = name;
                }
                return _cachedName;
            }
        }

        public BuildingState State
        {
            get { return _state; }
        }

        public bool IsConstructed
        {
            get { return _state != BuildingState.Inactive && _state != BuildingState.Constructing; }
        }

        public double ConstructionTimeLeft
        {
            get { return _state == BuildingState.Constructing ? Math.Max(0d, _constructionEnd - Timing.time) : 0d; }
        }

        public double DemolishTimeLeft
        {
            get
            {
                if (_state == BuildingState.WaitingForDemolishing)
                {
                    return Destroyer.GetTimeTillDestroyed(this);
                }
                return _state == BuildingState.Demolishing ? Math.Max(0d, _demolishEnd - Timing.time) : 0d;
            }
        }

        /// <summary>
        /// The place in the Destroyer's queue given by SetInDemolishingState; lower goes first.
        /// </summary>
        public int SpotInDestroyQueue
        {
            get { return _spotInDestroyQueue; }
        }

        public virtual string LocalizationKey
        {
            get { return CachedName; }
        }

        public virtual ILocalizedString LocalName
        {
            get { return Localization.Key(LocalizationKey); }
        }

        public virtual bool InfoRequiresFrequentRefresh
        {
            get { return _state == BuildingState.Constructing || _state == BuildingState.Demolishing || _state == BuildingState.WaitingForDemolishing; }
        }

        public virtual bool CanSpeedup
        {
            get { return _state == BuildingState.Constructing; }
        }

        /// <summary>
        /// The lines the building popup shows; a new list on every read, so overrides may add to
        /// it.
        /// </summary>
        public virtual List<CIGEnums.BuildingProperty> ShownProperties
        {
            get
            {
                List<CIGEnums.BuildingProperty> properties = new List<CIGEnums.BuildingProperty>();
                if (_state != BuildingState.Normal && _state != BuildingState.Inactive)
                {
                    properties.Add(CIGEnums.BuildingProperty.Text);
                }
                return properties;
            }
        }

        #endregion

        #region Life cycle

        protected virtual void Awake()
        {
            _tile = GetComponent<GridTile>();
            serializing = GetComponent<Serializing>();
            _gridTileIconManager = GetComponent<GridTileIconManager>();
            if (_gridTileIconManager == null)
            {
                _gridTileIconManager = gameObject.AddComponent<GridTileIconManager>();
            }

            Clickable.Instance(gameObject).OnClickEvent += ClickHandler;
            GameEvents.Subscribe<OverlayShouldCloseEvent>(OnOverlayShouldClose);
        }

        protected virtual void OnDestroy()
        {
            StopTimerRoutine();
            HideProgressBar();
            CloseOverlay();

            GameEvents.Unsubscribe<OverlayShouldCloseEvent>(OnOverlayShouldClose);
            Clickable clickable = GetComponent<Clickable>();
            if (clickable != null)
            {
                clickable.OnClickEvent -= ClickHandler;
            }
        }

        #endregion

        #region Serialization

        protected virtual void OnSerialize(Dictionary<string, object> values)
        {
            values[StateKey] = (int)_state;

            if (_state == BuildingState.Constructing)
            {
                values[ConstructionEndKey] = _constructionEnd;
            }
            else
            {
                values.Remove(ConstructionEndKey);
            }

            if (_state == BuildingState.Demolishing)
            {
                values[DemolishEndKey] = _demolishEnd;
            }
            else
            {
                values.Remove(DemolishEndKey);
            }

            if (_state == BuildingState.Demolishing || _state == BuildingState.WaitingForDemolishing)
            {
                values[SpotInDestroyQueueKey] = _spotInDestroyQueue;
            }
            else
            {
                values.Remove(SpotInDestroyQueueKey);
            }
        }

        /// <summary>
        /// A tile stored in the grid without a record of its own is a finished building.
        /// </summary>
        protected virtual void OnDeserialize(Dictionary<string, object> values)
        {
            object value;
            _state = values.TryGetValue(StateKey, out value) ? (BuildingState)Convert.ToInt32(value) : BuildingState.Normal;
            if (_state == BuildingState.Inactive)
            {
                _state = BuildingState.Normal;
            }
            _constructionEnd = values.TryGetValue(ConstructionEndKey, out value) ? Convert.ToDouble(value) : -1d;
            _demolishEnd = values.TryGetValue(DemolishEndKey, out value) ? Convert.ToDouble(value) : -1d;
            _spotInDestroyQueue = values.TryGetValue(SpotInDestroyQueueKey, out value) ? Convert.ToInt32(value) : 0;
        }

        /// <summary>
        /// Resumes the construction or demolition timers; a timer that ran out while the game was
        /// closed ends at once. Buildings waiting for the bulldozer rejoin the Destroyer's queue.
        /// </summary>
        protected virtual void OnDeserialized()
        {
            switch (_state)
            {
                case BuildingState.Constructing:
                    if (SingletonMonobehaviour<CIGBuilderManager>.Instance.IsSpeedupped(this))
                    {
                        _constructionEnd = Timing.time;
                    }
                    StartTimerRoutine(ConstructionRoutine());
                    SetProgressBar(_constructionEnd, constructionTime);
                    break;
                case BuildingState.WaitingForDemolishing:
                    Destroyer.EnqueueBuilding(this, false);
                    break;
                case BuildingState.Demolishing:
                    Destroyer.SetCurrentlyDestroying(this);
                    StartTimerRoutine(DemolishRoutine());
                    SetProgressBar(_demolishEnd, demolishTime);
                    break;
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Called by the Builder once the building is placed and paid for. It takes one crane until
        /// constructionTime has passed; immediately (paid with gold) completes it now.
        /// </summary>
        public void StartConstruction(bool immediately)
        {
            _state = BuildingState.Constructing;
            if (immediately || constructionTime <= 0)
            {
                _constructionEnd = Timing.time;
                CompleteConstruction();
                return;
            }

            _constructionEnd = Timing.time + constructionTime;
            SingletonMonobehaviour<CIGBuilderManager>.Instance.StartTracking(this, _constructionEnd, 1);
            serializing.Serialize();

            StartTimerRoutine(ConstructionRoutine());
            SetProgressBar(_constructionEnd, constructionTime);
        }

        /// <summary>
        /// Ends a running construction now (a speed-up).
        /// </summary>
        public void FinishConstruction()
        {
            if (_state != BuildingState.Constructing)
            {
                return;
            }

            StopTimerRoutine();
            _constructionEnd = Timing.time;
            CompleteConstruction();
        }

        private void CompleteConstruction()
        {
            HideProgressBar();
            _state = BuildingState.Normal;

            OnConstructionCompleted();

            SingletonMonobehaviour<CIGBuilderManager>.Instance.FinishTracking(this);
            serializing.Serialize();
        }

        protected virtual void OnConstructionCompleted()
        {
        }

        private IEnumerator ConstructionRoutine()
        {
            yield return _constructionEnd;

            _timerRoutine = null;
            CompleteConstruction();
        }

        #endregion

        #region Demolition

        /// <summary>
        /// Queued for the bulldozer at the given spot; from now on the building gives nothing.
        /// </summary>
        public void SetInDemolishingState(int spot)
        {
            CloseOverlay();
            _spotInDestroyQueue = spot;
            _state = BuildingState.WaitingForDemolishing;

            OnDemolishStarted();
            serializing.Serialize();
        }

        /// <summary>
        /// The bulldozer starts; startTime may lie in the past when the one before it ended while
        /// the game was closed.
        /// </summary>
        public void StartDemolishing(double startTime)
        {
            _state = BuildingState.Demolishing;
            _demolishEnd = startTime + demolishTime;
            serializing.Serialize();

            StartTimerRoutine(DemolishRoutine());
            SetProgressBar(_demolishEnd, demolishTime);
        }

        /// <summary>
        /// Ends a running demolition now (a speed-up).
        /// </summary>
        public void FinishDemolishing()
        {
            if (_state != BuildingState.Demolishing)
            {
                return;
            }

            StopTimerRoutine();
            CompleteDemolishing(Timing.time);
        }

        /// <summary>
        /// Takes the building out of the bulldozer queue and back to Normal with what it gave
        /// before. The Destroyer is told separately.
        /// </summary>
        public void CancelDemolishment()
        {
            if (_state != BuildingState.WaitingForDemolishing && _state != BuildingState.Demolishing)
            {
                return;
            }

            StopTimerRoutine();
            HideProgressBar();
            _state = BuildingState.Normal;

            OnDemolishCancelled();
            serializing.Serialize();
        }

        protected virtual void OnDemolishStarted()
        {
        }

        protected virtual void OnDemolishCancelled()
        {
        }

        /// <summary>
        /// DestroyedEvent lets the Destroyer start the next building; then the tile is removed.
        /// </summary>
        private void CompleteDemolishing(double endedAtTime)
        {
            HideProgressBar();
            Singleton<Trackers>.Instance.Track(new BuildingAction(BuildingAction.Actions.Destroy, CachedName));

            if (DestroyedEvent != null)
            {
                DestroyedEvent(endedAtTime);
            }

            Destroyer.DestroyTile(tile);
        }

        private IEnumerator DemolishRoutine()
        {
            yield return _demolishEnd;

            _timerRoutine = null;
            CompleteDemolishing(_demolishEnd);
        }

        private Destroyer Destroyer
        {
            get { return IsometricIsland.GetParent(this).destroyer; }
        }

        #endregion

        #region Info

        /// <summary>
        /// While being built or demolished: what happens and the time left; otherwise nothing.
        /// </summary>
        public virtual ILocalizedString InfoText()
        {
            switch (_state)
            {
                case BuildingState.Constructing:
                    return TimedInfo("building_under_construction", ConstructionTimeLeft);
                case BuildingState.Demolishing:
                    return TimedInfo("building_being_demolished", DemolishTimeLeft);
                case BuildingState.WaitingForDemolishing:
                    return TimedInfo("building_waiting_for_demolition", Destroyer.GetTimeTillDestroyed(this));
                default:
                    return Localization.EmptyLocalizedString;
            }
        }

        protected static ILocalizedString TimedInfo(string key, double secondsLeft)
        {
            return Localization.Concat(
                Localization.Key(key),
                Localization.LiteralNewLineString,
                Localization.TimeSpan(TimeSpan.FromSeconds(Math.Ceiling(secondsLeft)), false));
        }

        #endregion

        #region Tapping

        /// <summary>
        /// A finished building opens or closes its overlay buttons; one being built or demolished
        /// opens the crane or bulldozer queue. Taps are ignored while the player places a building
        /// or roads.
        /// </summary>
        protected virtual void ClickHandler(GameObject target)
        {
            IsometricIsland island = IsometricIsland.GetParent(this);
            if (island != null && (island.Builder.IsBuilding || island.RoadBuilder.IsBuildingRoad))
            {
                return;
            }
            if (tile.status != GridTile.Status.Created)
            {
                return;
            }

            switch (_state)
            {
                case BuildingState.Normal:
                    if (_overlayButtons != null)
                    {
                        CloseOverlay();
                    }
                    else
                    {
                        OpenOverlay();
                    }
                    break;
                case BuildingState.Constructing:
                    PopupManager.Instance.RequestPopup(new CraneQueuePopupRequest());
                    break;
                case BuildingState.Demolishing:
                case BuildingState.WaitingForDemolishing:
                    PopupManager.Instance.RequestPopup(new BulldozerQueuePopupRequest());
                    break;
            }
        }

        private void OpenOverlay()
        {
            if (_openOverlayBuilding != null && _openOverlayBuilding != this)
            {
                _openOverlayBuilding.CloseOverlay();
            }

            UpgradableBuilding upgradable = this as UpgradableBuilding;
            bool busy = upgradable != null && upgradable.IsUpgrading;

            _overlayButtons = OverlayButtons.Get(this);
            SetOverlayButton(_overlayButtons.InfoButton, true, OnInfoClicked);
            SetOverlayButton(_overlayButtons.MoveButton, !busy, OnMoveClicked);
            SetOverlayButton(_overlayButtons.UpgradeButton, upgradable != null && upgradable.maximumLevel > 0 && !busy, OnUpgradeClicked);
            SetOverlayButton(_overlayButtons.DemolishButton, true, OnDemolishClicked);
            _overlayButtons.ShowOpenAnimation();

            _overlayTitle = OverlayTitle.Get(this);
            _overlayTitle.Initialize(LocalName);
            _overlayTitle.ShowOpenAnimation();

            _openOverlayBuilding = this;
        }

        private static void SetOverlayButton(OverlayButton overlayButton, bool shown, UnityAction action)
        {
            if (overlayButton == null)
            {
                return;
            }

            overlayButton.gameObject.SetActive(shown);
            Button button = overlayButton.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(action);
            }
        }

        private void CloseOverlay()
        {
            if (_overlayButtons != null)
            {
                Destroy(_overlayButtons.gameObject);
                _overlayButtons = null;
            }
            if (_overlayTitle != null)
            {
                Destroy(_overlayTitle.gameObject);
                _overlayTitle = null;
            }
            if (_openOverlayBuilding == this)
            {
                _openOverlayBuilding = null;
            }
        }

        private void OnOverlayShouldClose(OverlayShouldCloseEvent e)
        {
            CloseOverlay();
        }

        private void OnInfoClicked()
        {
            CloseOverlay();
            PopupManager.Instance.RequestPopup(new BuildingPopupRequest(this, CIGEnums.BuildingPopupContent.Info));
        }

        private void OnMoveClicked()
        {
            CloseOverlay();
            PopupManager.Instance.RequestPopup(new BuildConfirmPopupRequest(gameObject, true));
        }

        /// <summary>
        /// An activatable building that is not activated yet shows the activation, others the
        /// next level.
        /// </summary>
        private void OnUpgradeClicked()
        {
            CloseOverlay();
            ActivatableBuilding activatable = this as ActivatableBuilding;
            CIGEnums.BuildingPopupContent content = (activatable != null && !activatable.Activated) ? CIGEnums.BuildingPopupContent.Activate : CIGEnums.BuildingPopupContent.Upgrade;
            PopupManager.Instance.RequestPopup(new BuildingPopupRequest(this, content));
        }

        private void OnDemolishClicked()
        {
            CloseOverlay();
            if (_state == BuildingState.Normal)
            {
                Destroyer.DestroyBuilding(this);
            }
        }

        #endregion

        #region Timers and progress bar

        private void StartTimerRoutine(IEnumerator routine)
        {
            StopTimerRoutine();
            _timerRoutine = routine;
            SingletonMonobehaviour<Scheduler>.Instance.StartRoutine(routine, gameObject);
        }

        private void StopTimerRoutine()
        {
            if (_timerRoutine != null && SingletonMonobehaviour<Scheduler>.IsAvailable)
            {
                SingletonMonobehaviour<Scheduler>.Instance.StopRoutine(_timerRoutine);
            }
            _timerRoutine = null;
        }

        private void SetProgressBar(double endTime, int duration)
        {
            if (_progressBar == null)
            {
                _progressBar = OverlayProgress.Create(gameObject);
            }
            _progressBar.Initialize(endTime, duration);
        }

        private void HideProgressBar()
        {
            if (_progressBar != null)
            {
                Destroy(_progressBar.gameObject);
                _progressBar = null;
            }
        }

        #endregion
    }
}
