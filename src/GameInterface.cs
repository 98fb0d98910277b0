using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Core.Utilities;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.Ads;
using LanvoRix.Tracking;
using UnityEngine;

/// <summary>
/// IGameInterface implementation for CityIslandsGold Engine.
/// </summary>
public sealed class GameInterface : Singleton<GameInterface>, IGameInterface
{
    /// <summary>
    /// Created lazily by the first pause-handler registration and reused by every later one.
    /// </summary>
    ApplicationPauseListener _listener;

    #region IGameInterface implementation
    /// <summary>
    /// Gets all registered instances that implement T.
    /// </summary>
    public IEnumerable<T> GetProviders<T>() where T : class
    {
        var type = typeof(T).GetCompatibleTypeInfo(); // Get T's type info for type compatibility check

        // Each check is independent, so one T can match several of them. An instance is yielded
        // once per matching check, so a T that both ad checks accept gets the AdMob instance
        // twice.
        if (type.IsAssignableFrom(typeof(IBannerProvider).GetCompatibleTypeInfo()))
            yield return AdMobProvider.Instance as T;

        if (type.IsAssignableFrom(typeof(IInterstitialProvider).GetCompatibleTypeInfo()))
            yield return AdMobProvider.Instance as T;

        // Video providers come back in a fixed order: AdColony first, then Vungle.
        if (type.IsAssignableFrom(typeof(IVideoProvider).GetCompatibleTypeInfo()))
            yield return AdColonyProvider.Instance as T;

        if (type.IsAssignableFrom(typeof(IVideoProvider).GetCompatibleTypeInfo()))
            yield return VungleProvider.Instance as T;

        if (type.IsAssignableFrom(typeof(ITracker).GetCompatibleTypeInfo()))
            yield return GoogleAnalytics.Instance as T;

        if (type.IsAssignableFrom(typeof(ITracker).GetCompatibleTypeInfo()))
            yield return AdjustTracker.Instance as T;
    }

    /// <summary>
    /// Gets the device form factor.
    /// </summary>
    public DeviceFormFactor GetDeviceFormFactor()
    {
        return MultiplatformManager.Instance.NativeBindings.DeviceFormFactor;
    }

    /// <summary>
    /// Repositions the AdMob Banner on display.
    /// </summary>
    /// <param name="offset">The offset to apply to the banner.</param>
    public bool RepositionAdmobBanner(int offset)
    {
        var nativeBindings = MultiplatformManager.Instance.NativeBindings;
        // Returns false without repositioning when native bindings are absent, so callers can tell
        // whether the offset was applied.
        if (nativeBindings != null)
        {
            nativeBindings.RepositionAdmobBanner(offset);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tracks an analytics screen view.
    /// </summary>
    /// <param name="screen">The screen name</param>
    public void TrackScreenView(string screen)
    {
        Trackers.Instance.Track(new ScreenView(screen));
    }

    /// <summary>
    /// Tracks an analytics video view.
    /// </summary>
    /// <param name="provider">The provider name</param>
    public void TrackVideoWatched(string provider)
    {
        Trackers.Instance.Track(new VideoWatched(provider));
    }

    /// <summary>
    /// Registers a handler that triggers when the application is pausing/resuming.
    /// </summary>
    /// <param name="action">The action to execute</param>
    public void RegisterOnApplicationPauseHandler(System.Action<bool> action)
    {
        // The listener object is made once and kept across scene loads, so handlers stay
        // subscribed after scene switches.
        if (_listener == null)
        {
            GameObject pauseListenerGO = new GameObject();
            pauseListenerGO.name = "OnApplicationPauseListener";
            _listener = pauseListenerGO.AddComponent<ApplicationPauseListener>();
            GameObject.DontDestroyOnLoad(pauseListenerGO);
        }

        // There is no unregister, and each call adds another subscription. The same action
        // registered twice runs twice per pause change.
        _listener.applicationPauseEvent += (pauseState) => action(pauseState);
    }

    /// <summary>
    /// Gets the user ID.
    /// </summary>
    /// <returns>The user ID</returns>
    public long GetUserId()
    {
        // Without the web service, falls back to the id stored under "userId" in player storage;
        // -1 means no id is stored.
        if (CIGWebService.IsAvailable)
        {
            return CIGWebService.Instance.UserId;
        }
        else
        {
            var storage = Storage.Get(StorageLifecycle.Player);
            return storage.Root.GetLong("userId", -1L);
        }
    }

    /// <summary>
    /// Gets the user key.
    /// </summary>
    /// <returns>The user key</returns>
    public string GetUserKey()
    {
        if (CIGWebService.IsAvailable)
        {
            return CIGWebService.Instance.UserKey;
        }
        else
        {
            var storage = Storage.Get(StorageLifecycle.Player);
            // An empty string means no key is stored.
            return storage.Root.GetString("userKey", string.Empty);
        }
    }

    /// <summary>
    /// Checks if the web service is available.
    /// </summary>
    /// <returns>The availability</returns>
    public bool IsWebServiceAvailable()
    {
        return CIGWebService.IsAvailable;
    }

    /// <summary>
    /// Registers a handler that triggers when a pull request is completed.
    /// </summary>
    /// <param name="action">The action to execute</param>
    public void RegisterPullRequestCompletedHandler(System.Action action)
    {
        // If the service is not available yet, the handler is dropped with only a warning. It is
        // not attached later, so register after the service exists.
        if (CIGWebService.IsAvailable)
        {
            CIGWebService.Instance.PullRequestCompleted += () => action();
        }
        else
        {
            Debug.LogWarning("GameInterface.RegisterPullRequestCompletedHandler: no CIGWebService instance available.");
        }
    }

    /// <summary>
    /// Gets the server settings.
    /// </summary>
    /// <returns>The settings</returns>
    public Dictionary<string, string> GetServerSettings()
    {
        if (CIGWebService.IsAvailable)
        {
            return CIGWebService.Instance.Properties;
        }
        else
        {
            Debug.LogWarning("GameInterface.GetServerSettings: no CIGWebService instance available.");
            // A new empty dictionary is returned each time, so callers get no settings rather than
            // null.
            return new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// Forces a CIG pull request.
    /// </summary>
    public void ForcePullRequest()
    {
        if (CIGWebService.IsAvailable)
        {
            CIGWebService.Instance.ForcePullRequest();
        }
        else
        {
            Debug.LogWarning("GameInterface.ForcePullRequest: no CIGWebService instance available.");
        }	
    }

    /// <summary>
    /// Mutes the game audio.
    /// </summary>
    public void MuteAudio()
    {
        // Silently does nothing when no audio manager exists.
        if (CIGAudioManager.IsAvailable)
        {
            CIGAudioManager.Instance.Mute();
        }
    }

    /// <summary>
    /// Restores the game audio.
    /// </summary>
    public void RestoreAudio()
    {
        if (CIGAudioManager.IsAvailable)
        {
            CIGAudioManager.Instance.Unmute();
        }
    }

    /// <summary>
    /// Gets the total minutes the player has played.
    /// </summary>
    /// <returns>The value</returns>
    public long GetTotalMinutesPlayed()
    {
        if (GameState.IsAvailable)
        {
            return GameState.Instance.TotalMinutesPlayed;
        }
        // Reports 0 minutes when no game state exists.
        return 0L;
    }

    /// <summary>
    /// Shows a free ad popup.
    /// </summary>
    /// <returns>True if the popup was shown, false otherwise</returns>
    public bool ShowAdInfoPopup()
    {
        return false;
    }

    /// <summary>
    /// Shows the fullscreen overlay.
    /// </summary>
    public void ShowFullscreenOverlay()
    {
        PopupManager.Instance.ShowOverlay();
    }

    /// <summary>
    /// Hides the fullscreen overlay.
    /// </summary>
    public void HideFullscreenOverlay()
    {
        PopupManager.Instance.HideOverlay();
    }

    /// <summary>
    /// Adds one watched video.
    /// </summary>
    public void AddVideoWatched()
    {
        VideoRewards2Manager.Instance.OnVideoWatched();
    }

    /// <summary>
    /// Gets the application's country code.
    /// </summary>
    /// <returns></returns>
    public string GetCountryCode()
    {
        return MultiplatformManager.Instance.NativeBindings.CountryCode;
    }

    /// <summary>
    /// Get native bindings
    /// </summary>
    /// <returns></returns>
    public INativeBindings GetNativeBindings()
    {
        return MultiplatformManager.Instance.NativeBindings;
    }
    #endregion
}
