/*
 * The calls the LanvoRix code makes back into the game: providers of a requested type, device and
 * user data, server settings, audio, overlay and ad hooks, tracking, and native bindings. Handlers
 * for application pause and for a completed pull request are registered through it rather than
 * passed with each call.
 */
using System;
using System.Collections.Generic;

namespace LanvoRix
{
    /// <summary>
    /// What the LanvoRix libraries (trackers, ad managers) need from the game. The game registers
    /// its implementation with the ServiceLocator.
    /// </summary>
    public interface IGameInterface
    {
        IEnumerable<T> GetProviders<T>() where T : class;

        DeviceFormFactor GetDeviceFormFactor();

        bool RepositionAdmobBanner(int offset);

        void TrackScreenView(string screen);

        void TrackVideoWatched(string provider);

        void RegisterOnApplicationPauseHandler(Action<bool> action);

        long GetUserId();

        string GetUserKey();

        bool IsWebServiceAvailable();

        void RegisterPullRequestCompletedHandler(Action action);

        Dictionary<string, string> GetServerSettings();

        void ForcePullRequest();

        void MuteAudio();

        void RestoreAudio();

        long GetTotalMinutesPlayed();

        bool ShowAdInfoPopup();

        void ShowFullscreenOverlay();

        void HideFullscreenOverlay();

        void AddVideoWatched();

        string GetCountryCode();

        INativeBindings GetNativeBindings();
    }
}
