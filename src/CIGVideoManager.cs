using System;
using System.Collections.Generic;
using IXBERO.Core;
using LanvoRix;
using LanvoRix.Ads;

/// <summary>
/// Collects the game's video providers and follows their callbacks: whether any video can be
/// shown, muting the game while one plays, and counting the videos watched to the end.
/// </summary>
public sealed class CIGVideoManager : Singleton<CIGVideoManager>, IVideoManager
{
    private readonly IGameInterface _gameInterface;
    private readonly List<IVideoProvider> _providers = new List<IVideoProvider>();

    public event Action VideoProvidersInitializedEvent;

    public event Action<bool> VideoAvailabilityChangedEvent;

    public CIGVideoManager()
    {
        _gameInterface = ServiceLocator.Find<IGameInterface>();
        if (_gameInterface != null)
        {
            _providers.AddRange(_gameInterface.GetProviders<IVideoProvider>());
        }

        foreach (IVideoProvider provider in _providers)
        {
            provider.SetVideoManager(this);
            provider.Init();
        }
        FireVideoProvidersInitializedEvent();
    }

    /// <summary>
    /// True when at least one provider has a video ready.
    /// </summary>
    public bool VideoAvailable
    {
        get { return _providers.Exists(provider => provider.IsVideoAvailable()); }
    }

    public void OnVideoAvailabilityChanged(IVideoProvider provider, bool available)
    {
        FireVideoAvailabilityChangedEvent(VideoAvailable);
    }

    public void OnVideoWillAppear(IVideoProvider provider)
    {
        _gameInterface.MuteAudio();
    }

    public void OnVideoCompleted(IVideoProvider provider, bool fullView, string reward)
    {
        _gameInterface.RestoreAudio();
        if (fullView)
        {
            _gameInterface.TrackVideoWatched(provider.GetType().Name);
            _gameInterface.AddVideoWatched();
        }
    }

    public void OnVideoFailed(IVideoProvider provider)
    {
        _gameInterface.RestoreAudio();
    }

    private void FireVideoProvidersInitializedEvent()
    {
        if (VideoProvidersInitializedEvent != null)
        {
            VideoProvidersInitializedEvent();
        }
    }

    private void FireVideoAvailabilityChangedEvent(bool available)
    {
        if (VideoAvailabilityChangedEvent != null)
        {
            VideoAvailabilityChangedEvent(available);
        }
    }
}
