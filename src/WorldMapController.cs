/*
 * Switches the view between a world map and the current island using two cameras, a fading canvas
 * group and a camera transition. Showing and hiding happen either at once through SetWorldMapShown
 * and SetWorldMapHidden, or through SwitchRoutine run on the scheduler, whose handle is kept so a
 * new switch can stop the one still running. Island loads are requested from the islands manager,
 * and the _loading flag blocks further requests until OnIslandChanged reports the change and
 * animates the map away. Visiting mode stores another player's leaderboard entry, retargets the
 * island buttons and loads that player's GoneGreenlands island once its data is available. Every
 * visibility change is announced through WorldMapVisibilityEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CIG;
using CIGEnums;
using CIG.Translation;
using IXBERO.Cloud;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBERO.Storage;
using LanvoRix;
using QUAMEZA.ExtensionMethods;
using UnityEngine;

/// <summary>
/// Singleton component; WorldMapShownKey is the entry written to the persistent dictionary the
/// first time OnIslandChanged handles a change that this controller did not start.
/// </summary>
public sealed class WorldMapController : SingletonMonobehaviour<WorldMapController>
{    public const string WorldMapShownKey = "WorldMapShown";

    [SerializeField]
    private Camera _worldMapCamera;

    [SerializeField]
    private CameraTransition _cameraTransition;

    [SerializeField]
    private WorldMapIslandButton[] _islandButtons;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private string _storageKey = "WorldMapController";

    [SerializeField]
    private StorageLifecycle _storageLifecycle = StorageLifecycle.Game;

    [SerializeField]
    private float _transitionTimeSeconds = 1.0f;

    [SerializeField]
    private VisitingIslandHUDBar _visitingHUDBarInstance = null;

    [SerializeField]
    private HUDState _hudStateInstance = null;

    /// <summary>
    /// Static, so the request outlives any one instance; it is set through SetOpenIslandOnLoad and
    /// cleared by the first island change that reads it.
    /// </summary>
    private static bool _openIslandOnLoad = false;
    /// <summary>
    /// True while an island load started here is pending; it takes the load call's return value and
    /// is reset in OnIslandChanged.
    /// </summary>
    private bool _loading;
    private Dictionary<string, object> _persistent;
    /// <summary>
    /// True until the first handled island change or the first matching visiting download; while it
    /// is true in visiting mode, ToggleWorldMap shows a loading popup instead of toggling.
    /// </summary>
    private bool _first;
    /// <summary>
    /// Set when visiting starts; OnIslandChanged uses it once to skip hiding the map after the
    /// visiting load, and OnDataDownloaded only acts while it is set.
    /// </summary>
    private bool _startVisiting; 
    /// <summary>
    /// The player's own island, captured when visiting starts and reloaded by
    /// SetWorldMapInNormalMode.
    /// </summary>
    private Island _lastIslandLoaded;

    /// <summary>
    /// Arguments are (visible, isVisiting), raised at the end of SetWorldMapShown and
    /// SetWorldMapHidden.
    /// </summary>
    public event Action<bool, bool> WorldMapVisibilityEvent;

    private void FireWorldMapVisibilityEvent(bool visible, bool isVisiting)
    {
        if (WorldMapVisibilityEvent != null)
        {
            WorldMapVisibilityEvent(visible, isVisiting);
        }
    }

	protected override void Awake()
	{
		base.Awake();
        _first = true;
		_loading = false;
        // The dictionary is fetched in Awake, before Start subscribes to island changes, so
        // OnIslandChanged can always read it.
        _persistent = Storage.Get(_storageLifecycle).GetDictionary(_storageKey);
	}

    private void Start()
    {
        CIGIslandsManager.Instance.IslandChangedEvent += OnIslandChanged;
        CIGVisitingIslandsManager.Instance.DataDownloadedEvent += OnDataDownloaded;
        YcoolSDKManager.instance.CheckPay();
    }

    protected override void OnDestroy()
    {
        // Unsubscribes only from managers still available, since they may already be gone during
        // teardown.
        base.OnDestroy();
        if (CIGIslandsManager.IsAvailable)
        {
            CIGIslandsManager.Instance.IslandChangedEvent -= OnIslandChanged;
        }
        if (CIGVisitingIslandsManager.IsAvailable)
        {
            CIGVisitingIslandsManager.Instance.DataDownloadedEvent -= OnDataDownloaded;
        }        
        StopSwitchRoutine();
    }

	public bool IsWorldMapVisible
	{
		get
		{
			// Visibility is the active state of the map camera's GameObject, which the show paths
			// activate and SetWorldMapHidden deactivates.
			return _worldMapCamera.gameObject.activeSelf;
		}
	}

    public LeaderboardEntry VisitingPlayer { get; private set; }

    public bool InVisitingMode
    {
        // Visiting mode lasts exactly while VisitingPlayer is non-null: set when visiting starts,
        // cleared by SetWorldMapInNormalMode.
        get { return VisitingPlayer != null; }
    }

    public static void SetOpenIslandOnLoad(bool openOnLoad)
    {
        _openIslandOnLoad = openOnLoad;
    }

    public void SetWorldMapInVisitingMode(LeaderboardEntry otherPlayer) {
        // Captured before any visiting load replaces the current island.
        _lastIslandLoaded = CIGIslandsManager.Instance.CurrentIsland;
        Debug.Log("当前岛屿:" + _lastIslandLoaded);
        VisitingPlayer = otherPlayer;
        CIGVisitingIslandsManager.Instance.DownloadAllIslandsData(otherPlayer.Sagid);

        foreach (WorldMapIslandButton button in _islandButtons) {
            button.InitButtonAsVisiting(otherPlayer.Sagid);
        }

        if(_hudStateInstance != null) {
            _hudStateInstance.StartVisiting(otherPlayer.Username, otherPlayer.PrimaryScore, otherPlayer.SecondaryScore,
                otherPlayer.TertiaryScore, otherPlayer.QuaternaryScore);
        }
        // Set before the possible immediate load below, so the resulting island change is absorbed
        // by OnIslandChanged instead of hiding the map.
        _startVisiting = true;
        // With data already present the island loads now; otherwise OnDataDownloaded loads it when
        // the download for this player finishes.
        if (CIGVisitingIslandsManager.Instance.VisitingIslandDataAvaible(Island.GoneGreenlands, otherPlayer.Sagid)) {
            LoadVisitingIsland(Island.GoneGreenlands, otherPlayer.Sagid);
        }
    }

    public void SetWorldMapInNormalMode() {
        _visitingHUDBarInstance.Hide();
        VisitingPlayer = null;
        foreach (WorldMapIslandButton button in _islandButtons) {
            button.InitButtonAsOwn();
        }
        
        // The spinner is popped at once if no load starts, otherwise by SetWorldMapHidden once the
        // loaded island is revealed.
        SpinnerManager.Instance.PushSpinnerRequest(this);
        _loading = CIGIslandsManager.Instance.LoadIsland(_lastIslandLoaded);
        if (!_loading)
        {
            SpinnerManager.Instance.PopSpinnerRequest(this);
        }
        
        _hudStateInstance.View.Open();
    }

    IEnumerator _switchRoutine;

    private void StopSwitchRoutine() 
    {
        // Scheduler availability is checked because this also runs from OnDestroy; the handle is
        // cleared only when the routine was actually stopped.
        if ((_switchRoutine != null) && (Scheduler.IsAvailable)) 
        {
            Scheduler.Instance.StopRoutine(_switchRoutine);
            _switchRoutine = null;
        }
    }

    public void ShowWorldMap(Island? fromisland, bool animated = false) 
    {
        CIGAudioManager.Instance.PlayClip(Clip.ToWorldMap);
        // The animated path is used only when visibility really changes; otherwise the shown state
        // is applied instantly, even if the map is already visible.
        if (animated && !IsWorldMapVisible) 
        {
            StopSwitchRoutine();
            // Assigning inside the call keeps the handle that StopSwitchRoutine needs.
            Scheduler.Instance.StartRoutine(_switchRoutine = SwitchRoutine(true, fromisland));            
        } 
        else 
        {
            SetWorldMapShown();
        }
    }

    public void HideWorldMap(Island? toisland, bool animated = false) 
    {
        CIGAudioManager.Instance.PlayClip(Clip.ToIsland);
        if (animated && IsWorldMapVisible) 
        {
            StopSwitchRoutine();
            Scheduler.Instance.StartRoutine(_switchRoutine = SwitchRoutine(false, toisland));            
        } 
        else 
        {
            // The instant path snaps the camera onto the target island's button, or passes null
            // when the island is null or no button matches.
            WorldMapIslandButton button = FindButtonForIsland(toisland);
            _cameraTransition.ZoomInOnInstant(button == null ? null : button.gameObject);
            SetWorldMapHidden();            
        }
    }

    public void ToggleWorldMap(Island? island, bool animated = true) 
    {
        // Before the first visiting download has arrived, the map cannot toggle; the
        // GoneGreenlands loading popup is shown instead.
        if (InVisitingMode && _first) 
        {
			ShowStillDownloading(Island.GoneGreenlands);
			return;
        } 
        else 
        {
			if (IsWorldMapVisible)
			{                           
				HideWorldMap(island, animated);
			}
			else 
			{
				ShowWorldMap(island, animated);
			}
        }
    }

    public void ShowUnlockInfo(Island island) {
        // Stays empty when GameObjectManager is unavailable or the match count is not between one
        // and three.
        ILocalizedString unloacklocalizedstring = Localization.EmptyLocalizedString;
        if(GameObjectManager.IsAvailable) {
            List<ILocalizedString> islandnames = new List<ILocalizedString>();
            List<ILocalizedString> unlockbuildingnames = new List<ILocalizedString>();
            List<GameObject> additionalprefabs = GameObjectManager.Instance.AdditionalPrefabs;
            // Collects every unlock building whose own island is available and which unlocks the
            // target island; each match adds its island name and building name at the same index.
            for(int i = 0, len = GameObjectManager.Instance.AdditionalPrefabs.Count; i < len; i++) {
                
                CIGUnlockBuilding unlockbuilding = additionalprefabs[i] != null ? additionalprefabs[i].GetComponent<CIGUnlockBuilding>() : null;
                if(unlockbuilding != null && unlockbuilding.island.IsAvailable() && unlockbuilding.unlocksIsland == island) {
                    islandnames.Add(unlockbuilding.island.GetDisplayName());
                    unlockbuildingnames.Add(unlockbuilding.LocalName);
                }
            }
            // The text key follows the match count: for example two matches use
            // "island_unlock_instructions2" with five arguments; zero or more than three matches
            // log an error and the popup shows empty text.
            if(islandnames.Count == 1) {
                unloacklocalizedstring = Localization.Format(Localization.Key("island_unlock_instructions4"), island.GetDisplayName(), unlockbuildingnames[0], islandnames[0]);
            }			
            else if(islandnames.Count == 2) {
                unloacklocalizedstring = Localization.Format(Localization.Key("island_unlock_instructions2"),
                    island.GetDisplayName(), unlockbuildingnames[0], islandnames[0], unlockbuildingnames[1], islandnames[1]);
            } else if(islandnames.Count == 3) {
                unloacklocalizedstring = Localization.Format(Localization.Key("island_unlock_instructions3"),
                    island.GetDisplayName(), unlockbuildingnames[0], islandnames[0], unlockbuildingnames[1], islandnames[1],
                    unlockbuildingnames[2], islandnames[2]);
            } else {
                Debug.LogError(string.Format("Unable to find enough unlock buildings to unlock {0} (have {1} islands, {2} buildings).",
                    island, islandnames.Count, unlockbuildingnames.Count));
            }
        }
        
        // The popup is requested in every case, with the island's icon.
        PopupManager.Instance.RequestPopup(GenericPopupRequest.GetInfoPopup(Localization.Key("island_locked_title"), unloacklocalizedstring, IslandIconAssetCollection.Instance.GetAsset(island), true, false));
    }

    public void ShowStillDownloading(Island island) 
    {
        PopupManager.Instance.RequestPopup(GenericPopupRequest.GetInfoPopup(island.GetDisplayName(), Localization.Key("social_loading"), null, true, false));
    }

    public void LoadIsland(Island island) 
    {
        // Ignored while a load is pending, so repeated taps start only one load.
        if (_loading) 
        {
            return;
        }          
        // Already on this own island: no load, the map just animates away.
        if (CIGIslandsManager.Instance.CurrentIsland == island && !CIGIslandsManager.Instance.VisitingIslandLoaded) 
        {
            HideWorldMap(island, true);
        } 
        else 
        {
            // The spinner pushed here is popped in SetWorldMapHidden once the island is shown, or at
            // once when the load does not start.
            SpinnerManager.Instance.PushSpinnerRequest(this);
            _loading = CIGIslandsManager.Instance.LoadIsland(island);
            if (!_loading)
            {
                SpinnerManager.Instance.PopSpinnerRequest(this);
            }
        }
    }

    public void RefreshIslandNames() {
        foreach (WorldMapIslandButton button in _islandButtons) {
            button.ResetName();
        }
    }

    public void LoadVisitingIsland(Island island, string uuid) 
    {
        if (_loading) 
        {
            return;
        }          
        // Same shortcut for a visiting island, matched on both island and player id; unlike
        // LoadIsland no spinner is pushed here.
        if (CIGIslandsManager.Instance.CurrentIsland == island && CIGIslandsManager.Instance.CurrentVisitingUuid == uuid) 
        {
            HideWorldMap(island, true);
        } 
        else 
        {
            _loading = CIGIslandsManager.Instance.LoadVisitingIsland(island, uuid);
        }
    }

    private void OnIslandChanged(Island island, bool isVisiting) 
    {
        // A load started here has finished: clear the flag and zoom onto the new island, except
        // for the first visiting load, which only clears _startVisiting.
        if (_loading) 
        {
            _loading = false;
            if (_startVisiting) 
            {
                _startVisiting = false;
                return;
            }
            HideWorldMap(island, true);
        } 
        else if (_first || !_persistent.GetBoolean(WorldMapShownKey, false))
        {
            _persistent[WorldMapShownKey] = true;
            _first = false;
            if (_openIslandOnLoad) 
            {
                HideWorldMap(island, false);
                _openIslandOnLoad = false;
            } 
            else 
            {
                ShowWorldMap(island, false);
            }
        }
    }

    private void SetIslandButtonsVisible(bool vis) 
    {
        foreach (WorldMapIslandButton button in _islandButtons) 
        {
            button.Visible = vis;
        }
    }

    private void OnDataDownloaded(Island island, string uuid) 
    {
        // Only the GoneGreenlands download for the current visiting player, after visiting
        // started, triggers a load; clearing _first lets ToggleWorldMap work normally afterwards.
        if (_startVisiting && InVisitingMode && island == Island.GoneGreenlands && uuid == VisitingPlayer.Sagid) 
        {
            _first = false;
            LoadVisitingIsland(island, uuid);
        }
    }

    private WorldMapIslandButton FindButtonForIsland(Island? island) 
    {
        // A null island gives null; otherwise the first button whose TargetIsland matches, or
        // null.
        if (island != null) 
        {
            foreach (WorldMapIslandButton button in _islandButtons) 
            {
                if (button.TargetIsland == island) 
                {
                    return button;
                }
            }
        }
        return null;
    }

    private IEnumerator SwitchRoutine(bool toworldmap, Island? island) 
    {
        // Showing activates the canvas, camera and buttons first so the fade-in and zoom-out are
        // visible from the first frame.
        if (toworldmap) 
        {            
            _canvasGroup.gameObject.SetActive(true);
            _worldMapCamera.gameObject.SetActive(true);
            _worldMapCamera.enabled = true;
            SetIslandButtonsVisible(true);
            _cameraTransition.ZoomOut(_transitionTimeSeconds);
            // Fades alpha from 0 toward 1 over _transitionTimeSeconds; with 1 second at 60 fps
            // alpha steps by about 0.017 per frame. The loop may exit below 1, so SetWorldMapShown
            // sets the final value of 1.
            for (float elapsed = 0f; elapsed < _transitionTimeSeconds; elapsed += Time.deltaTime) 
            {
                _canvasGroup.alpha = elapsed / _transitionTimeSeconds;
                yield return null;
            }
            SetWorldMapShown();
        } 
        else 
        {
            // Interaction is turned off before the fade-out so map buttons cannot be tapped
            // mid-transition.
            _canvasGroup.interactable = false;

            //We bypass normal "ShowWorldmap" and "H.." functions to avoid them
            //changing zoom levels, so we can transition properly
            Camera islandcam = CIGIslandsManager.Instance.CurrentIslandCamera;
            // The island camera is re-enabled before the fade so the island renders underneath
            // while the map fades out; SetWorldMapHidden enables it again afterwards.
            if (islandcam != null) 
            {
                islandcam.enabled = true;
            }

            WorldMapIslandButton button = FindButtonForIsland(island);
            if (button != null) 
            {
                _cameraTransition.ZoomInOn(button.gameObject, _transitionTimeSeconds);
            }
            // Mirror of the fade-in: alpha drops from 1 toward 0, and SetWorldMapHidden deactivates
            // the canvas rather than relying on alpha reaching exactly 0.
            for (float elapsed = 0f; elapsed < _transitionTimeSeconds; elapsed += Time.deltaTime) 
            {
                _canvasGroup.alpha = 1f - elapsed / _transitionTimeSeconds;
                yield return null;
            }

            // SetWorldMapHidden runs inside try so an exception still lets the routine reach the line
            // that clears _switchRoutine; otherwise StopSwitchRoutine would later try to stop a
            // finished routine.
            try 
            {
                SetWorldMapHidden();                
            } 
            catch (Exception ex) 
            {
                Debug.LogErrorFormat("During the worldmap switching routine, this exception occurred: '{0}'", ex);
            }
            
        }

        // Reached at the end of both branches, leaving no handle once the routine completes.
        _switchRoutine = null;
    }

    private void SetWorldMapShown() 
    {
        // Applies the final shown state whatever the fade reached, and disables the island camera
        // while the map covers it.
        _canvasGroup.interactable = true;
        _canvasGroup.alpha = 1f;
        _canvasGroup.gameObject.SetActive(true);
        Camera islandcam = CIGIslandsManager.Instance.CurrentIslandCamera;
        if (islandcam != null) 
        {
            islandcam.enabled = false;
        }
        _worldMapCamera.gameObject.SetActive(true);
        _worldMapCamera.enabled = true;
        _cameraTransition.ZoomOutInstant();
        SetIslandButtonsVisible(true);
        FireWorldMapVisibilityEvent(true, InVisitingMode);        
        if (InVisitingMode) 
        {
            _visitingHUDBarInstance.Show();
        }

        // Runs on every show, instant or animated, so each map opening requests a full-screen
        // video.
        ShowFullVideo();
    }

    private void SetWorldMapHidden() 
    {
        // Pops the spinner pushed by LoadIsland or SetWorldMapInNormalMode; it is also reached on
        // hides where none was pushed.
        SpinnerManager.Instance.PopSpinnerRequest(this);

        _canvasGroup.gameObject.SetActive(false);
        _worldMapCamera.enabled = false;
        _worldMapCamera.gameObject.SetActive(false);
        Camera islandcam = CIGIslandsManager.Instance.CurrentIslandCamera;
        if (islandcam != null) 
        {
            islandcam.enabled = true;
        }
        SetIslandButtonsVisible(false);
        FireWorldMapVisibilityEvent(false, InVisitingMode);        
    }

    public void ShowFullVideo()
    {
        // Posts and tracks a request event, then asks the SDK manager to play a full-screen video
        // with the given argument.
        YcoolSDKManager.instance.PostEvent("全屏视频", "世界地图-请求");
        YcoolSDKManager.instance.TrackEvent("FullVideo", "world_map_request");
        YcoolSDKManager.instance.WatchFullVideo(9);
    }
}
