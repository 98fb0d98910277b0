/*
 * Keeps one promo game preloaded and shows it as a popup when the scheduler fires. Init sets up
 * the games service with the native store callbacks, starts a preload and subscribes to the
 * scheduler event, and OnDestroy removes that subscription. _game is null while a load is pending,
 * so IsPreloaded gates showing. Each close starts a fresh preload, so the next popup gets a newly
 * loaded game.
 */
using IXBERO.Promo;
using LanvoRix;
using IXBERO.Core;
using UnityEngine;
using UnityEngine.UI;

public class PromoPopupState : PopupBaseState
{
    [SerializeField] private QuanoTroGames ssGames;

    private QuanoTroGame _game;
    private LanvoRix.INativeBindings _native;


    public bool IsPreloaded { get { return _game != null; } }

    private void OnDestroy()
    {
        if (SingletonMonobehaviour<QuanoTroGamesPopupScheduler>.IsAvailable)
            SingletonMonobehaviour<QuanoTroGamesPopupScheduler>.Instance.ShowPromoPopup -= TryShowPromoPopup;
    }

    public override void Init()
    {
        base.Init();
        _native = LanvoRix.Singleton<MultiplatformManager>.Instance.NativeBindings;
        ssGames.Initialise(CIGLoadingScreen.QuanoTroGamesApplicationId, _native.OpenAppInStore, _native.IsAppInstalled);
        PreloadPromo();

        if (SingletonMonobehaviour<QuanoTroGamesPopupScheduler>.IsAvailable)
            SingletonMonobehaviour<QuanoTroGamesPopupScheduler>.Instance.ShowPromoPopup += TryShowPromoPopup;

    }

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);
        ((PromoPopupView)View).SetQuanoTroGame(_game);
    }

    public override void ClosePopup(System.Action callback, bool animate, bool synchronous)
    {
        base.ClosePopup(callback, animate, synchronous);
        PreloadPromo();
    }

    public void TryShowPromoPopup()
    {
        if (!IsPreloaded)
            return;
        // The popup is requested only after more than ten seconds in the level, while the world
        // map exists but is hidden, and at player level 10 or higher. If any check fails, the
        // method returns without showing anything.
        if (Time.timeSinceLevelLoad <= 10f)
            return;
        if (!SingletonMonobehaviour<WorldMapController>.IsAvailable || SingletonMonobehaviour<WorldMapController>.Instance.IsWorldMapVisible)
            return;
        if (!SingletonMonobehaviour<LanvoRix.GameState>.IsAvailable)
            return;
        if (SingletonMonobehaviour<LanvoRix.GameState>.InstanceAs<CIGGameState>().Level < 10)
            return;

        SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new PromoPopupRequest());

        if (SingletonMonobehaviour<QuanoTroGamesPopupScheduler>.IsAvailable)
            SingletonMonobehaviour<QuanoTroGamesPopupScheduler>.Instance.DidShowPromo();
    }

    public void OpenPromoInStore()
    {
        if(_game != null)
            _game.OpenInAppStore();
    }

    private void PreloadPromo()
    {
        // Cleared first so IsPreloaded stays false until the callback stores the new game.
        _game = null;
        ssGames.GetPromoItem(promoGame =>
        {
            _game = promoGame; 
            return;
        });
    }
}
