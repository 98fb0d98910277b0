/*
 * Runs the first-play tutorial as a coroutine that starts when the world map is hidden outside
 * visiting mode and stops whenever the map is shown or visiting begins. On each pass, CheckState
 * advances the step when the required building exists, then TutorialRoutine shows that step's
 * dialog and a HUD arrow. Setting State saves right away through Serializing and refreshes the HUD
 * tutorial button, while OnSerialize and OnDeserialize store the step and the crane-popup flag.
 * During a build step, opening the shop shows the step's dialog, masks the first shop item and
 * locks scrolling. Once the tutorial is finished, a one-time crane popup appears when every
 * builder is busy.
 */
using IXBERO.Core;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using CIG.Translation;
using LanvoRix;
using LanvoRix.Tracking;
using QUAMEZA.ExtensionMethods;

/// <summary>
/// Class responsible for handling the in-game tutorial.
/// </summary>
public sealed class CIGTutorialManager : SingletonMonobehaviour<CIGTutorialManager>
{
    /// <summary>
    /// Keys for whether the city advisor and the social popup were opened; not used in this class.
    /// </summary>
    public const string CityAdvisorOpenedKey = "cityAdvisorOpened";
    public const string SocialPopupOpenedKey = "socialPopupOpened";

    /// <summary>
    /// Event names given to the Tutorial records that the Track methods below send to Trackers.
    /// </summary>
    private const string EventTutorialBegin = "tutorial_begin";
    private const string EventTutorialStepChanged = "tutorial_step";
    private const string EventTutorialFinish = "tutorial_finish";
    private const string EventTutorialQuit = "tutorial_quit";

    /// <summary>
    /// Selects which configured MaskRect ShowMask uses; the enum has a single value.
    /// </summary>
    public enum MaskType
    {
        ShopPopupFirstShopItem
    }

    /// <summary>
    /// Inspector-set highlight area for one MaskType, passed to the mask view as a rect plus
    /// anchors; the anchors default to the centre (0.5, 0.5).
    /// </summary>
    [System.Serializable]
    private class MaskRect
    {
        [SerializeField]
        private MaskType _type;
        [SerializeField]
        private Rect _rect;
        [SerializeField]
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);

        public MaskType Type { get { return _type; } }
        public Rect Rect { get { return _rect; } }
        public Vector2 AnchorMin { get { return _anchorMin; } }
        public Vector2 AnchorMax { get { return _anchorMax; } }

    }

    public delegate void TutorialFinishedEventHandler();

#pragma warning disable 0649
    [SerializeField]
    private HUDState _hudState;
    [SerializeField]
    private FiniteStateMachine _fsm;
    [SerializeField]
    private Serializing _serializing;
    [SerializeField]
    private TutorialDialog _tutorialDialog;

    [SerializeField]
    private CIG.TutorialMaskView _mask;
    /// <summary>
    /// Searched by type in ShowMask; if a type appears twice, the first entry wins.
    /// </summary>
    [SerializeField]
    private List<MaskRect> _maskRects;
#pragma warning restore 0649

    public event TutorialFinishedEventHandler TutorialFinishedEvent;

    /////////////////////////////////////////////////////////////////////////

    private CIGEnums.CIGTutorialState _state;
    /// <summary>
    /// Handle of the running tutorial coroutine, null when none runs; HandleWorldMapVisibilityEvent
    /// checks it so a second routine is never started and so it can stop the current one.
    /// </summary>
    private IEnumerator _tutorialRoutine;

    /////////////////////////////////////////////////////////////////////////
    /// Unity functions
    /////////////////////////////////////////////////////////////////////////

    private void Start()
    {
        WorldMapController.Instance.WorldMapVisibilityEvent += HandleWorldMapVisibilityEvent;
        _fsm.StateSwitchedEvent += HandleStateSwitch;

        CIGBuilderManager.Instance.BuildCountChangedEvent += OnBuildCountChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // IsAvailable is checked before Instance, so unsubscribing never goes through Instance
        // once the singleton is unavailable.
        if (WorldMapController.IsAvailable)
        {
            WorldMapController.Instance.WorldMapVisibilityEvent -= HandleWorldMapVisibilityEvent;
        }

        if (_fsm != null)
        {
            _fsm.StateSwitchedEvent -= HandleStateSwitch;
        }

        if (CIGBuilderManager.IsAvailable)
        {
            CIGBuilderManager.Instance.BuildCountChangedEvent -= OnBuildCountChanged;
        }
    }

    /////////////////////////////////////////////////////////////////////////
    /// Serialization
    /////////////////////////////////////////////////////////////////////////

    private void OnSerialize(Dictionary<string, object> values)
    {
        // Stored as an int; OnDeserialize range-checks it on load.
        values["tutorialState"] = (int)_state;
        values["cranePopupShown"] = _cranePopupShown;
    }

    private void OnDeserialize(Dictionary<string, object> values)
    {
        // The fallback is Welcome, not Initial, so a missing or invalid stored step skips the
        // welcome dialog: on the first pass CheckState moves Welcome straight to BuildHouse.
        _state = CIGEnums.CIGTutorialState.Welcome;
        if (values.ContainsKey("tutorialState"))
        {
            int t = (int)values["tutorialState"];
            // Only stored values 0 through 6 are accepted; for example, 3 becomes
            // (CIGTutorialState)3, while 7 or -1 keeps Welcome.
            if (t >= 0 && t < 7)
            {
                _state = (CIGEnums.CIGTutorialState)t;
            }
        }

#pragma warning disable 0618
        // false is the fallback passed for a save without this entry.
        _cranePopupShown = values.GetValue("cranePopupShown", false);
#pragma warning restore 0618
    }

    /////////////////////////////////////////////////////////////////////////
    //Public functions
    /////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Gets the current step of the tutorial.
    /// </summary>
    public CIGEnums.CIGTutorialState State
    {
        get { return _state; }
        // Does work only when the value changes, so assigning the current step triggers no save or
        // HUD refresh.
        private set
        {
            if (_state != value)
            {
                _state = value;
                _serializing.Serialize();
                _hudState.CheckTutorialButton();
            }
        }
    }

    public bool IsFinished { get { return _state == CIGEnums.CIGTutorialState.Finished; } }

    /// <summary>
    /// Quits the tutorial.
    /// </summary>
    public void QuitTutorial()
    {
        // Tracks quit and then finish before switching to Finished; if the routine is running, its
        // next pass sees Finished and raises TutorialFinishedEvent.
        TrackTutorialQuit();
        TrackTutorialFinish();
        State = CIGEnums.CIGTutorialState.Finished;
        
        // Also reports the quit to the SDK manager under two event pairs.
        YcoolSDKManager.instance.PostEvent("新手教程","退出教程");
        YcoolSDKManager.instance.TrackEvent("Tutorial", "Tutorial_quit");
    }

    /// <summary>
    /// Used for overriding the values in some functions for the tutorial
    /// </summary>
    /// <param name="building">Building.</param>
    public void OverrideBuildingConstructionTime(CIGBuilding building)
    {
        // && binds tighter than ||, so each line pairs one step with one building class; for
        // example, in BuildCommercial only a commercial building gets constructionTime 5, and a
        // residential one keeps its own time.
        if (_state == CIGEnums.CIGTutorialState.BuildHouse && building is CIGResidentialBuilding ||
            _state == CIGEnums.CIGTutorialState.BuildCommercial && building is CIGCommercialBuilding ||
            _state == CIGEnums.CIGTutorialState.BuildCommunity && building is CIGCommunityBuilding)
        {
            building.constructionTime = 5;
        }
    }

    /////////////////////////////////////////////////////////////////////////
    //Other Functions
    /////////////////////////////////////////////////////////////////////////

    private void HandleWorldMapVisibilityEvent(bool shown, bool isVisitingMode)
    {
        // Only a hidden map outside visiting mode runs the tutorial; for example, shown=false with
        // isVisitingMode=true goes to the else branch and stops the routine.
        if (!shown && !isVisitingMode)
        {
            if (_state != CIGEnums.CIGTutorialState.Finished && _tutorialRoutine == null)
            {
                // Assigning inside the call stores the same enumerator that StopCoroutine needs
                // later.
                StartCoroutine(_tutorialRoutine = TutorialRoutine());
            }
        }
        else if (_tutorialRoutine != null)
        {
            StopCoroutine(_tutorialRoutine);
            _tutorialRoutine = null;
        }
    }

    /// <summary>
    /// Runs on every FSM switch: entering the shop during a build step gives that step's dialog,
    /// mask and locked scroll, and any other switch undoes all three.
    /// </summary>
    private void HandleStateSwitch(State oldState, State newState)
    {
        var shopState = _fsm.GetState<ShopPopupState>();
        if (newState == shopState &&
            (_state == CIGEnums.CIGTutorialState.BuildHouse ||
             _state == CIGEnums.CIGTutorialState.BuildCommercial ||
             _state == CIGEnums.CIGTutorialState.BuildCommunity))
        {
            if (_state == CIGEnums.CIGTutorialState.BuildHouse)
            {
                _tutorialDialog.ShowDialog(Localization.Key("tutorial_build_house_grass"),
                    TutorialDialog.AdvisorPositionType.Right,
                    false);
            }
            else if (_state == CIGEnums.CIGTutorialState.BuildCommercial)
            {
                _tutorialDialog.ShowDialog(Localization.Key("tutorial_build_commercial"),
                    TutorialDialog.AdvisorPositionType.Right,
                    false);
            }
            else if (this.State == CIGEnums.CIGTutorialState.BuildCommunity)
            {
                _tutorialDialog.ShowDialog(Localization.Key("tutorial.community_building_attract_citizens_town"),
                   TutorialDialog.AdvisorPositionType.Right,
                   false);
            }

            // Passes false as the clickable flag for the first-shop-item mask.
            ShowMask(MaskType.ShopPopupFirstShopItem, false);
            shopState.SetScrollingEnabled(false);
            // With scrolling off and the position set to 0, the list stays where the mask was
            // placed.
            shopState.SetScrollPosition(0.0f);
        }
        else
        {
            // Also runs when the shop is left, which unlocks scrolling again; it hides any dialog
            // shown by TutorialRoutine as well.
            _tutorialDialog.Hide();
            _mask.Hide();
            shopState.SetScrollingEnabled(true);
        }
    }

    /// <summary>
    /// After a one-second delay, each pass lets CheckState advance the step and then shows the
    /// dialog for the resulting step, waiting two seconds between passes. ShowDialog skips silently
    /// when it can't show, so the prompt is retried on each pass. The loop ends on Finished,
    /// raising TutorialFinishedEvent, or on an unknown step.
    /// </summary>
    IEnumerator TutorialRoutine()
    {
        //wait a moment before showing the dialog
        yield return new WaitForSeconds(1);

        while (true)
        {
            CheckState();

            switch (State)
            {
                case CIGEnums.CIGTutorialState.Initial:
                    State = CIGEnums.CIGTutorialState.Welcome;
                    break;
                // Reached on the pass where CheckState has just turned Initial into Welcome; on
                // the next pass, CheckState moves on to BuildHouse.
                case CIGEnums.CIGTutorialState.Welcome:
                    ShowDialog("tutorial_start", TutorialDialog.AdvisorPositionType.Left, true, -1);
                    break;
                case CIGEnums.CIGTutorialState.BuildHouse:
                    ShowDialog("tutorial_build_house", TutorialDialog.AdvisorPositionType.Right, false, 0);
                    break;
                case CIGEnums.CIGTutorialState.Road:
                    // The last argument is a HUD button index for the arrow; -1, as used for
                    // Welcome and Success, shows no arrow.
                    ShowDialog("tutorial_build_road", TutorialDialog.AdvisorPositionType.Right, false, 2);
                    break;
                case CIGEnums.CIGTutorialState.BuildCommercial:
                    ShowDialog("tutorial_build_commercial", TutorialDialog.AdvisorPositionType.Right, false, 0);
                    break;
                // Reached only on the pass where CheckState has just set Success; on the next pass
                // it becomes Finished. The SDK events are sent even if ShowDialog skipped the
                // dialog.
                case CIGEnums.CIGTutorialState.Success:
                    ShowDialog("tutorial_complete", TutorialDialog.AdvisorPositionType.Left, true, -1);
                    YcoolSDKManager.instance.PostEvent("新手教程", "完成教程");
                    YcoolSDKManager.instance.TrackEvent("Tutorial", "Tutorial_complete");
                    break;
                case CIGEnums.CIGTutorialState.BuildCommunity:
                    ShowDialog("tutorial.community_building_attract_citizens_town", TutorialDialog.AdvisorPositionType.Right, false, 0);
                    break;
                case CIGEnums.CIGTutorialState.Finished:
                    FireTutorialFinishedEvent();
                    yield break;
                default:
                    Debug.LogWarning("TutorialRoutine: Tutorial is in invalid state.");
                    yield break;
            }

            //wait another moment so the player has time to read the dialog
            yield return new WaitForSeconds(2);
        }
    }

    /// <summary>
    /// Moves the step forward from what exists in the world. Welcome tracks the tutorial start and
    /// falls through to the build checks, so one call can chain several steps. For example, a save
    /// in BuildHouse that already has a residential building reaching a road plus a commercial
    /// building goes BuildHouse, Road, BuildCommercial, BuildCommunity, saving at each step.
    /// </summary>
    void CheckState()
    {
        switch (State)
        {
            case CIGEnums.CIGTutorialState.Initial:
                State = CIGEnums.CIGTutorialState.Welcome;
                return;
            case CIGEnums.CIGTutorialState.Welcome:
                TrackTutorialBegin();
                State = CIGEnums.CIGTutorialState.BuildHouse;
                break;
            case CIGEnums.CIGTutorialState.BuildHouse:
            case CIGEnums.CIGTutorialState.Road:
            case CIGEnums.CIGTutorialState.BuildCommercial:
            case CIGEnums.CIGTutorialState.BuildCommunity:
                break;
            case CIGEnums.CIGTutorialState.Success:
                TrackTutorialFinish();
                State = CIGEnums.CIGTutorialState.Finished;
                return;
            case CIGEnums.CIGTutorialState.Finished:
                return;
            default:
                Debug.LogWarning("CheckState: Tutorial is in invalid state.");
                return;
        }

        //completed steps carry on to the next step right away
        if (State == CIGEnums.CIGTutorialState.BuildHouse)
        {
            // Passes false, so a placed building counts before its construction completes.
            if (BuildingOfTypeBuilt<CIGResidentialBuilding>(false) == null)
                return;

            TrackTutorialStep(CIGEnums.CIGTutorialState.BuildHouse);
            State = CIGEnums.CIGTutorialState.Road;
        }

        if (State == CIGEnums.CIGTutorialState.Road)
        {
            // The road step checks residential buildings again, this time for a road connection.
            if (BuildingOfTypeHasRoad<CIGResidentialBuilding>() == null)
                return;

            TrackTutorialStep(CIGEnums.CIGTutorialState.Road);
            State = CIGEnums.CIGTutorialState.BuildCommercial;
        }

        if (State == CIGEnums.CIGTutorialState.BuildCommercial)
        {
            if (BuildingOfTypeBuilt<CIGCommercialBuilding>(false) == null)
                return;

            TrackTutorialStep(CIGEnums.CIGTutorialState.BuildCommercial);
            State = CIGEnums.CIGTutorialState.BuildCommunity;
        }

        if (State == CIGEnums.CIGTutorialState.BuildCommunity)
        {
            // As the last check, it needs no early return.
            if (BuildingOfTypeBuilt<CIGCommunityBuilding>(false) != null)
            {
                TrackTutorialStep(CIGEnums.CIGTutorialState.BuildCommunity);
                State = CIGEnums.CIGTutorialState.Success;
            }
        }
    }

    /////////////////////////////////////////////////////////////////////////
    //Dialogs
    /////////////////////////////////////////////////////////////////////////

    void ShowDialog(string keyText, TutorialDialog.AdvisorPositionType advisorPosition, bool useOverlay, int targetedButton)
    {
        // Shows only over the plain HUD with no popup and no tutorial dialog open; otherwise
        // nothing happens until the next routine pass.
        if (_fsm.CurrentState is HUDState && !PopupManager.Instance.IsShowingPopup && !_tutorialDialog.IsShowing)
        {
            _tutorialDialog.ShowDialog(Localization.Key(keyText), advisorPosition, useOverlay);
            ShowArrow(targetedButton);
        }
    }

    void ShowArrow(int index)
    {
        // A negative index means no arrow.
        if (index >= 0)
        {
            var hudState = _fsm.CurrentState as HUDState;
            if (hudState != null)
            {
                hudState.ShowArrowAboveButtonIndex(index, 0);
            }
        }
    }

    /////////////////////////////////////////////////////////////////////////
    //Check for buildings
    /////////////////////////////////////////////////////////////////////////

    CIGBuilding BuildingOfTypeBuilt<T>(bool checkFinished)
    {
        // Scans every Building in the scene on each call. It returns the first CIGBuilding of type
        // T on a Created tile, skipping activatable buildings that aren't activated. With
        // checkFinished it also needs IsConstructed and otherwise keeps scanning, and it returns
        // null when nothing matches.
        foreach (var b in GameObject.FindObjectsOfType<Building>())
        {
            if (b is CIGBuilding && b.tile.status == GridTile.Status.Created)
            {
                var cb = (CIGBuilding)b;

                //skip if not (active)
                if (cb.activatable && !cb.Activated)
                {
                    continue;
                }

                //same type?
                if (cb is T)
                {
                    if (checkFinished)
                    {
                        if (cb.IsConstructed)
                            return cb;
                    }
                    else
                    {
                        return cb;
                    }
                }
            }
        }
        return null;
    }

    CIGBuilding BuildingOfTypeHasRoad<T>()
    {
        // Unlike BuildingOfTypeBuilt, this skips every activatable building; a T building counts
        // when it needs no road (checkForRoad is false) or when CheckForRoad() succeeds.
        foreach (var b in GameObject.FindObjectsOfType<Building>())
        {
            if (b is CIGBuilding && b.tile.status == GridTile.Status.Created)
            {
                var cb = (CIGBuilding)b;

                //skip if activatable
                if (cb.activatable)
                {
                    continue;
                }

                if (cb != null && cb is T)
                {
                    if (!cb.checkForRoad || cb.CheckForRoad())
                        return cb;
                }
            }
        }
        return null;

    }

    private void ShowMask(MaskType maskType, bool clickable)
    {
        // A type with no configured entry logs a warning and shows no mask.
        var maskRect = _maskRects.Find(x => x.Type == maskType);
		if (maskRect == null)
		{
			Debug.LogWarningFormat("Missing mask rect type '{0}' settings.", maskType);
			return;
		}
		
        _mask.Show(maskRect.Rect, maskRect.AnchorMin, maskRect.AnchorMax, clickable);
    }

    /////////////////////////////////////////////////////////////////////////
    //Track event Monitor
    /////////////////////////////////////////////////////////////////////////
    private void TrackTutorialBegin()
    {
        // Each Track method wraps an event name and a message in a Tutorial record and passes it
        // to the shared Trackers instance.
        var trackers = Singleton<Trackers>.Instance;
        var t = new Tutorial(EventTutorialBegin, "Tutorial started");
        trackers.Track(t);
    }

    private void TrackTutorialStep(CIGEnums.CIGTutorialState step)
    {
        var trackers = Singleton<Trackers>.Instance;
        // The message is the step's integer value followed by "Completed" and its name, such as
        // "{n} Completed Road".
        var t = new Tutorial(EventTutorialStepChanged, string.Format("{0} Completed {1}", ((int)step).ToString(), step.ToString()));
        trackers.Track(t);
    }

    private void TrackTutorialFinish()
    {
        var trackers = Singleton<Trackers>.Instance;
        var t = new Tutorial(EventTutorialFinish, "Tutorial finished");
        trackers.Track(t);
    }

    private void TrackTutorialQuit()
    {
        var trackers = Singleton<Trackers>.Instance;
        var t = new Tutorial(EventTutorialQuit, "Tutorial quit");
        trackers.Track(t);
    }

    private void FireTutorialFinishedEvent()
    {
        // With no subscribers the event is null, so invoking it without this check would throw.
        if (TutorialFinishedEvent != null)
        {
            TutorialFinishedEvent();
        }
    }

    /////////////////////////////////////////////////////////////////////////
    //Crane Popup
    /////////////////////////////////////////////////////////////////////////

    private bool _cranePopupShown = false;

    /// <summary>
    /// Receives used and total from CIGBuilderManager's BuildCountChangedEvent. The flag is set
    /// only when the popup ends, not when it is requested, so further qualifying changes before
    /// then request it again.
    /// </summary>
    private void OnBuildCountChanged(int used, int total)
    {
        if (_cranePopupShown)
            return;

        // Shown only when every crane is busy, the tutorial is finished, and the popup has not
        // yet been completed.
        if (used < total)
            return;

        if (_state != CIGEnums.CIGTutorialState.Finished)
            return;

        // The same callback fills three callback slots of the request, so the flag is set and
        // saved whichever one the popup calls.
        Action onPopupDone = () =>
        {
            _cranePopupShown = true;
            _serializing.Serialize();
        };

        // Puts the total builder count into the localized text.
        var message = Localization.Format(Localization.Key("tutorial_touch_crane_popup"), Localization.Integer(total));
        PopupManager.Instance.RequestPopup(new GenericPopupRequest(Localization.Key("tutorial"), message, Localization.Key("continue_message"), null, null, onPopupDone, onPopupDone, onPopupDone, true, true));

        // Finds HUDState in the scene rather than through _fsm, then points the arrow at button
        // index 7 with 10 as the second argument.
        var myHUD = FindObjectOfType<HUDState>();
        if (myHUD != null)
        {
            myHUD.ShowArrowAboveButtonIndex(7, 10);
        }
    }

    /// <summary>
    /// Uses the State setter, so the forced step is saved and the HUD refreshed; it doesn't start
    /// or stop the tutorial routine.
    /// </summary>
    public void CheaterForceTutorialState(CIGEnums.CIGTutorialState state)
    {
        State = state;
    }
}
