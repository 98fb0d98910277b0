/*
 * Saves all storage every 60 real-time seconds, and whenever the app pauses or quits, raising
 * LeaveGame before those exit saves. On resume it starts a new storage session, raises
 * ReturnToGame, then tells CIGSessionRestarter the pause ended, saving again if that call returns
 * true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Cloud.Boomlagoon.JSON;
using IXBERO.Storage;


public class CIGAutoSaver : SingletonMonobehaviour<CIGAutoSaver> {
	public delegate void LeaveGameHandler();
	public event LeaveGameHandler LeaveGame;
	private void FireLeaveGame()
	{
		if (LeaveGame != null)
			LeaveGame();
	}
	
	public delegate void ReturnToGameHandler();
	public event ReturnToGameHandler ReturnToGame;
	private void FireReturnToGame()
	{
		if (ReturnToGame != null)
			ReturnToGame();
	}
	
	const float SaveInterval = 60f;

	void Start() {
		StartCoroutine(AutoSaveRoutine());
	}

    void OnApplicationPause(bool pause) {
		if ( pause ) {
			SingletonMonobehaviour<CIGSessionRestarter>.Instance.ApplicationPause(true);
			PrepareLeavingGame();
		} else {
			// CIGSessionRestarter is resumed one frame later.
			IXBERO.Storage.Storage.NewSession();
			FireReturnToGame();
			StartCoroutine(RunSessionRestarterNextFrame());
		}
    }

	protected override void OnApplicationQuit()
	{
        PrepareLeavingGame();
		base.OnApplicationQuit();
	}

    /// <summary>
    /// LeaveGame handlers run before SaveAll, so any state they change is included in the save.
    /// </summary>
    private void PrepareLeavingGame()
    {
        FireLeaveGame();
        Storage.SaveAll();
    }

    private IEnumerator RunSessionRestarterNextFrame() {
		yield return null;
		if ( SingletonMonobehaviour<CIGSessionRestarter>.Instance.ApplicationPause(false) ) {
			PrepareLeavingGame();
		}
	}
	
	IEnumerator AutoSaveRoutine() {
		while (true) {
			// WaitForSecondsRealtime ignores Time.timeScale, so autosaves keep running while game
			// time is scaled or paused.
			yield return new WaitForSecondsRealtime(SaveInterval);
			Storage.SaveAll();
		}
	}
}
