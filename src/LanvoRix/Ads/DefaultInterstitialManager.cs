/*
 * Decides when to show an ad between popups and keeps the game's audio and overlay in step with
 * it. The constructor collects the providers from IGameInterface, registers itself with each one
 * and preloads ads. OnPopupClosed counts closes and starts the first ready provider. That
 * provider's callbacks then mute and restore audio, hide the overlay and preload the next ad.
 * _showingProvider marks the ad in progress and blocks another from starting.
 */
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

namespace LanvoRix.Ads
{
    /// <summary>
    /// Counts the popups that close and shows an interstitial, from the first provider that has
    /// one ready, once PopupsClosedPerInterstitial popups have closed since the last one and at
    /// least SecondsBetweenInterstitials have passed since it (or since the start). The game's
    /// audio is muted while it shows.
    /// </summary>
    public abstract class DefaultInterstitialManager<T> : Singleton<T>, IInterstitialManager where T : DefaultInterstitialManager<T>, new()
    {
        private const InterstitialType PopupClosedType = InterstitialType.PopupClosed;

        private const int PopupsClosedPerInterstitial = 3;
        private const float SecondsBetweenInterstitials = 120f;

        private readonly IGameInterface _gameInterface;
        private readonly List<IInterstitialProvider> _providers = new List<IInterstitialProvider>();

        private IInterstitialProvider _showingProvider;
        private int _popupsClosed;
        private float _lastInterstitialTime;

        protected DefaultInterstitialManager()
        {
            // Taken at construction, so the first interstitial also waits the full 120 seconds.
            _lastInterstitialTime = Time.realtimeSinceStartup;
            _gameInterface = ServiceLocator.Find<IGameInterface>();
            if (_gameInterface != null)
            {
                // Without an IGameInterface the list stays empty and no interstitial is ever
                // shown.
                _providers.AddRange(_gameInterface.GetProviders<IInterstitialProvider>());
            }

            foreach (IInterstitialProvider provider in _providers)
            {
                provider.SetInterstitialManager(this);
                if (provider.AvailableForInterstitialType(PopupClosedType))
                {
                    provider.PreloadInterstitial(PopupClosedType);
                }
            }
        }

        public void OnPopupClosed(GUIView view)
        {
            // Counting goes on while an ad shows or the interval has not passed. For example,
            // closes at 30, 60 and 90 seconds reach 3 but are too early; a close at 130 seconds
            // makes 4 and shows an ad.
            _popupsClosed++;
            if (_showingProvider != null || _popupsClosed < PopupsClosedPerInterstitial
                || Time.realtimeSinceStartup - _lastInterstitialTime < SecondsBetweenInterstitials)
            {
                return;
            }

            // Providers are tried in the order IGameInterface returned them. If none is ready, the
            // count is kept, so the next close tries again.
            foreach (IInterstitialProvider provider in _providers)
            {
                if (provider.AvailableForInterstitialType(PopupClosedType) && provider.IsInterstitialReady(PopupClosedType))
                {
                    _showingProvider = provider;
                    // Count and time are reset before showing, so the interval runs from the show,
                    // and even a failed request waits a full interval.
                    _popupsClosed = 0;
                    _lastInterstitialTime = Time.realtimeSinceStartup;
                    if (provider.RequireOverlayForInterstitial(PopupClosedType))
                    {
                        // The overlay goes up before ShowInterstitial and comes down in
                        // OnInterstitialDidDisappear or OnInterstitialRequestFailed.
                        _gameInterface.ShowFullscreenOverlay();
                    }
                    provider.ShowInterstitial(PopupClosedType);
                    return;
                }
            }
        }

        public void OnInterstitialWillAppear(IInterstitialProvider provider)
        {
            _gameInterface.MuteAudio();
        }

        public void OnInterstitialDidDisappear(IInterstitialProvider provider)
        {
            _gameInterface.RestoreAudio();
            if (provider.RequireOverlayForInterstitial(PopupClosedType))
            {
                _gameInterface.HideFullscreenOverlay();
            }
            if (provider.PullRequestAfterInterstitial(PopupClosedType))
            {
                _gameInterface.ForcePullRequest();
            }

            // Only the provider that was started clears the mark; a callback from another provider
            // leaves it set.
            if (_showingProvider == provider)
            {
                _showingProvider = null;
            }
            // Load the next one for the next closed popup.
            provider.PreloadInterstitial(PopupClosedType);
        }

        public void OnInterstitialReceived(IInterstitialProvider provider)
        {
        }

        public void OnInterstitialRequestFailed(IInterstitialProvider provider)
        {
            // A failure from a provider that is not showing changes nothing, and no new preload is
            // requested here.
            if (_showingProvider == provider)
            {
                if (provider.RequireOverlayForInterstitial(PopupClosedType))
                {
                    _gameInterface.HideFullscreenOverlay();
                }
                _showingProvider = null;
            }
        }
    }
}
