/*
 * Provides a singleton component for ad playback and ad availability. Play logs a message and
 * reports a full watch to its callback at once, without showing anything. CheckAdAvailability
 * polls Advertisement.IsReady and, once it returns true, sets AdAvailable and raises
 * OnAdAvailibilityChanged. OnDestroy detaches from the session restarter and the video manager
 * before the base teardown runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using IXBERO;
using IXBERO.Core;
using LanvoRix;
using LanvoRix.Ads;


public sealed class CIGUnityAdsManager : SingletonMonobehaviour<CIGUnityAdsManager> {
    /// <summary>
    /// Seconds to wait between readiness polls in CheckAdAvailability.
    /// </summary>
    private const float RefreshTime = 2;

    public delegate void AdAvailibilityChangedEvent(bool available);
    public delegate void UnityAdsBoolEvent(bool fullWatch);
    
    public bool AdAvailable
    {
        get;
        private set;
    }

    public bool PlatformSupported
    {
        get
        {
            return Advertisement.isSupported;
        }
    }
    
    public event AdAvailibilityChangedEvent OnAdAvailibilityChanged;
    private void FireOnAdAvailibilityChanged(bool available)
    {
        if ( this.OnAdAvailibilityChanged != null ) 
        {
            this.OnAdAvailibilityChanged( available );
        }
    }
    
    public event UnityAdsBoolEvent OnFinishedWatching;
    private void FireOnFinishedWatching( bool fullWatch )
    {
    }
    
    private void Start() 
    {
    }

    protected override void OnDestroy() 
    {
        // Each singleton is checked first because it may already be gone during teardown; only an
        // existing one is unhooked.
        if (SingletonMonobehaviour<CIGSessionRestarter>.IsAvailable == true)
        {
            SingletonMonobehaviour<CIGSessionRestarter>.Instance.UnregisterCriticalProcess(this);
        }
        
        if (Singleton<CIGVideoManager>.IsAvailable == true)
        {
            Singleton<CIGVideoManager>.Instance.VideoProvidersInitializedEvent -= this.OnVideoProvidersIntialized;
        }
        
        // Runs last, after the process and event registrations have been removed.
        base.OnDestroy();
    }
    
    public void Play( Action<bool> onComplete = null )
    {
        UnityEngine.Debug.Log("执行到CIGUnityAdsManager::Play");
        // The callback is optional; when given, it always receives true.
        if ( onComplete != null )
        {
            onComplete(true);
        }
    }
    
    private void OnVideoProvidersIntialized()
    {
    }
    
    private void OnAdFinished( UnityEngine.Advertisements.ShowResult result, Action<bool> onComplete )
    {
    }    
    
    /// <summary>
    /// Waits RefreshTime seconds between polls and keeps looping while the ad is not ready. This is
    /// the only place AdAvailable is set, and it is only ever set to true, so the event fires once
    /// per run of the coroutine.
    /// </summary>
    private IEnumerator CheckAdAvailability()
    {
        while (Advertisement.IsReady() == false)
        {
            yield return new WaitForSeconds(RefreshTime);
        }

        this.AdAvailable = true;
        this.FireOnAdAvailibilityChanged(true);
    }
}
