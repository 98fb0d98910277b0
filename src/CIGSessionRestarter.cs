using UnityEngine;
using IXBERO.Core;
using System.Collections.Generic;
using System;
using CIG;

/**
* Currently a very blunt other of restarting a session. We don't know what's happening in the game when we get
* the restart notification so best to not do any damage. Swing back to the welcome scene, which will then load the
* game scene. This forces everything to be reinitialised, the popup shown can't be interrupted for example.
*/
public class CIGSessionRestarter : IXBERO.Core.SingletonMonobehaviour<CIGSessionRestarter>
{
    private DateTime _pauseTime;
    private bool _isPaused = false;

    public float SessionIdleSeconds
    {
		// The idle limit is 60 seconds in debug builds. Otherwise it is 4 * 3600 = 14400 seconds.
		get { return Debug.isDebugBuild ? 60.0f : 4 * 3600.0f; }
    }

    private int _criticalProcessesBeforePause = 0;
    private List<System.Object> _criticalProcesses = new List<System.Object>();

    /**
    * Returns true if the session was restarted. If it returns true the system is
    * already in motion to switch scene to welcome and get back to the game scene.
    */
    public bool ApplicationPause(bool isPaused)
    {
        if (isPaused == true)
        {
            _pauseTime = DateTime.UtcNow;
            _isPaused = true;
            // Critical processes are counted at pause time. If any were registered then, this
            // resume never restarts the session, however long the pause lasted.
            _criticalProcessesBeforePause = _criticalProcesses.Count;
        }
        else if (_isPaused == true)
        {
            _isPaused = false;

            if (_criticalProcessesBeforePause == 0)
            {
                // UtcNow is used at both ends, so time-zone changes do not alter the measured
                // pause.
                TimeSpan duration = (DateTime.UtcNow - _pauseTime);

                if (duration.TotalSeconds > SessionIdleSeconds)
                {
                    if (PopupManager.Instance.IsShowingPopup == true)
                    {
                        PopupManager.Instance.CloseRecursive(false);
                    }

                    // Marking the return keeps the loading screen from tracking a first run again.
                    CIGLoadingScreen.MarkReturnToLoadingScreen();
                    CIG.Loader.LoadScene(new WelcomeSceneRequest());

                    return true;
                }
            }

            _criticalProcessesBeforePause = 0;
        }

        return false;
    }

    /// <summary>
    /// Entries are per object. Remove drops one occurrence, so an object registered twice needs two
    /// unregisters.
    /// </summary>
    public void RegisterCriticalProcess(System.Object process)
    {
        _criticalProcesses.Add(process);
    }

    public void UnregisterCriticalProcess(System.Object process)
    {
        _criticalProcesses.Remove(process);
    }
}
