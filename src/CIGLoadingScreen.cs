/*
 * Runs the loading screen. On start it resolves pending new-game or return flags, tracks screen
 * events, fills the friend-code and version labels and creates an SDK manager object. Every frame
 * it hides some named scene objects and watches the Escape key. The play button saves storage and
 * loads the game scene; pausing and quitting save all storage, and resuming opens a new storage
 * session. A shown-count is kept in storage and bumped by one after each load.
 */
using IXBERO.Core;
using IXBERO.Promo;
using IXBERO.Storage;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using CIG.Translation;
using LanvoRix.Tracking;

using CIG.Translation.ArabicSupport;


public class CIGLoadingScreen : MonoBehaviour
{
    [SerializeField] private LocalizedText _friendCodeLabel = null;
    [SerializeField] private LocalizedText _versionLabel = null;

    [SerializeField] private Button _playButton = null;

    /// <summary>
    /// Setting LoadingScreenShownCount writes through this at once, so it must be assigned before
    /// the count changes.
    /// </summary>
    public LanvoRix.Serializing serializing;

    public ScriptableObject[] settingResources;

    #region Cross sell controller

    [SerializeField] private LoadingScreenController _crossSellPrefab = null;
    [SerializeField] private SingleItemLoadingScreenController _crossSellPrefabPlaystore = null;

    #endregion
    #region Static

    private const string LoadingScreenShowCountKey = "LoadingSceenShowCount";

    /// <summary>
    /// These are static so the flags survive the scene switch; MarkNewGame or
    /// MarkReturnToLoadingScreen set them before this scene loads, and Start consumes them.
    /// </summary>
    private static bool _startNewGame = false;
    private static bool _returningToLoadingScreen = false;

    #endregion

    #region Private

    private string _userKey = null;
    private int _loadingScreenShownCount;

    #endregion
    #region Properties

    public static string QuanoTroGamesApplicationId
    {
        get { return "YOUR_APPLICATION_ID"; }
    }

    public int LoadingScreenShownCount
    {
        get { return _loadingScreenShownCount; }
        set
        {
            _loadingScreenShownCount = value;
            this.serializing.Serialize();
        }
    }

    #endregion

    #region Lifecycle


    void Awake()
    {
        // Registers the default interface only when none exists, so one registered earlier is
        // kept.
        if (ServiceLocator.WasRegistered<LanvoRix.IGameInterface>() == false) {
			// In case this is used offline, we don't overwrite the interface.
			ServiceLocator.RegistorServiceObject<LanvoRix.IGameInterface>(LanvoRix.Singleton<GameInterface>.Instance);
		}


        Debug.Log("base.StartCoroutine(this.InitXSelling(1.5f)); 更多游戏");
    }

    void Start()
    {
        // A new game wipes storage and skips the first-run event; otherwise that event is tracked
        // unless the screen was reached by a return. Either way the return flag is cleared for the
        // next visit.
        if (_startNewGame == true) {
			IXBERO.Storage.Storage.NewGame();
			_startNewGame = false;
		}
		else if (_returningToLoadingScreen == false) {
            LanvoRix.Singleton<LanvoRix.Tracking.Trackers>.Instance.Track(new FirstRun());
		}
		
		_returningToLoadingScreen = false;

        InitInfoBox();

        LanvoRix.Singleton<LanvoRix.Tracking.Trackers>.Instance.Track(new ScreenView("Loadingscreen"));

        IXBERO.Core.FPSCounter.Create();

         // Hides the version label's parent, so the version text set in InitInfoBox stays out of
         // view.
         _versionLabel.transform.parent.gameObject.SetActive(false);
         this.HideSocialButtons();

         // Escape handling and Proceed reach this object through its static instance, so it must
         // exist before either runs.
         new GameObject("YcoolSDKManager").AddComponent<YcoolSDKManager>();
    }

    public void ChangeToPortrait()
    {
        Screen.orientation = ScreenOrientation.Portrait;
    }

    public void ChangeToLandscape()
    {
        Screen.orientation = ScreenOrientation.Landscape;
    }

    public bool IsShowMore()
    {

        return false;
    }

    public bool IsShowGift()
    {
        return false;
    }


    public void Update()
    {
        // GameObject.Find only returns active objects, so once an object is hidden its lookup
        // yields null and the branch stops firing.
        if (GameObject.Find("Camera/welcome_QuamezaLogo") != null)
        {
            GameObject.Find("Camera/welcome_QuamezaLogo").SetActive(false);
        }

        if (GameObject.Find("TOS") != null)
        {
            GameObject.Find("TOS").SetActive(false);
        }

        if (GameObject.Find("InfoBox") != null)
        {
            GameObject.Find("InfoBox").SetActive(false);
        }

        this.ExitGame();
    }

    public void ExitGame()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            YcoolSDKManager.instance.OnExit();
        }
    }

    public void ChangeScreenOrientationP()
    {
    }

    public void ChangeScreenOrientationL()
    {
    }
    private void DebugThisGOname()
    {
        Debug.Log("打印自身的名称");
        Debug.Log("this go name: " + this.gameObject.name);

    }
    void OnApplicationQuit()
    {

        Storage.SaveAll();
    }

    void OnApplicationPause(bool paused)
    {
        // Pausing saves everything; resuming starts a new storage session instead.
        if (paused == true)
            Storage.SaveAll();
        else
            Storage.NewSession();
    }

    #endregion

    public static void MarkNewGame()
    {
        _startNewGame = true;
    }

    public static void MarkReturnToLoadingScreen()
    {
        _returningToLoadingScreen = true;
    }

    #region Private

    private void InitInfoBox()
    {
        // The friend code appears only if player storage holds a userKey; otherwise the label is
        // blanked.
        Dictionary<string, object> rootObject = Storage.Get(StorageLifecycle.Player).Root;
        if (rootObject.ContainsKey("userKey") == true)
        {
            
            _userKey = (string)rootObject["userKey"];
            _friendCodeLabel.LocalizedString = Localization.Format(
                "{0} {1}",
                Localization.Key("social_your_friendcode"),
                Localization.Literal(_userKey)
            );
        }
        else
        {
            _userKey = null;
            _friendCodeLabel.LocalizedString = Localization.EmptyLocalizedString;
        }

		_versionLabel.LocalizedString = Localization.Format(
            Localization.Key("your_game_version"),
            Localization.Literal(NativeGameVersion.Version)
		);
    }

    private IEnumerator InitXSelling(float waitForSecondsBeforeShow)
    {

        SingleItemLoadingScreenController ctrl = Instantiate(_crossSellPrefabPlaystore);
        string translatedMessage = Localization.Key("MORE_GAMES_BUTTON_LABEL").Translate();
        if (Localization.IsCurrentCultureArabic)
        {
            // Arabic text is reshaped for display before it reaches the controller.
            translatedMessage = ArabicFixer.Fix(translatedMessage);
        }
        ctrl.Initialise(QuanoTroGamesApplicationId, translatedMessage);

        // The controller is set up at once but shown only after the given delay.
        yield return new WaitForSeconds(waitForSecondsBeforeShow);

        ctrl.Show();
    }

    private void Proceed()
    {
		YcoolSDKManager.instance.PostEvent("进入游戏", "开始游戏");
		YcoolSDKManager.instance.TrackEvent("EnterGame","Click_Play");
        LanvoRix.Singleton<LanvoRix.Ads.DefaultBannerManager>.Instance.UnregisterBannerEvent();
        // Storage is saved before the scene load, so progress is stored when this scene is left.
        Storage.SaveAll();
		
		CIG.Loader.LoadScene(new CIG.GameSceneRequest());
    }

    #endregion

    #region Low level button clicked

    public void OnPlayClick()
    {
        // A click during a load is ignored, and hiding the button stops a second click from
        // starting another load.
        if (CIG.Loader.IsLoading == true)
        {
            return;
        }

        _playButton.gameObject.SetActive(false);

        this.Proceed();
    }


    public void OnFacebookClick()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudioGames/");
    }

    public void OnTwitterClick()
    {
		this.HideSocialButtons();
    }

    public void OnSSClick()
    {
        Application.OpenURL("http://www.studio.example/");
    }

    public void OnOpenMagnetGames()
    {
		this.HideSocialButtons();
    }

	public void HideSocialButtons()
	{
		// Called without arguments, GetComponentsInChildren skips inactive children, so only
		// active objects carrying the two social button names are found and hidden.
		Transform[] array = gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0;i < array.Length;i ++){
			if (array[i].name == "FacebookButton" || array[i].name == "TwitterButton"){
				array[i].gameObject.SetActive(false);	
			}
				
		}
	}
	
	public void ShowMoreGame(string id)
	{
	}
    public void OnTermsOfServiceClicked()
    {
        Application.OpenURL("https://www.studio.example/terms-of-service/");
    }

    public void OnPrivacyPolicyClicked()
    {
        Application.OpenURL("http://www.studio.example/privacy-policy/");
    }
    #endregion

    #region IXBERO.Storage.ISerializable

    protected void OnSerialize(Dictionary<string, object> values)
    {
        values[LoadingScreenShowCountKey] = _loadingScreenShownCount;
    }

    protected void OnDeserialize(Dictionary<string, object> values)
    {
        if (values.ContainsKey(LoadingScreenShowCountKey) == true) {
            // The stored value is cast straight to int; a missing key starts the count at 0.
            _loadingScreenShownCount = (int)values[LoadingScreenShowCountKey];
        }
        else {
			_loadingScreenShownCount = 0;
		}
    }
	
	private void OnDeserialized()
	{
		// This goes through the property, so the new count is serialized right away; a stored 3
		// becomes 4 after this load.
		this.LoadingScreenShownCount += 1;
	}

    #endregion
}
