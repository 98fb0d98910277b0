/*
 * Reports a fixed build number, version and URL scheme through IAppInfo, taking the application id
 * from CIGLoadingScreen.
 */
using LanvoRix;
using UnityEngine;

public class AppInfo : IAppInfo {

	public int GetApplicationBuildNumber() {
		return 15019;
	}
	
	public string GetApplicationId() {
		return CIGLoadingScreen.QuanoTroGamesApplicationId;
	}
	
	public string GetApplicationUrlScheme() {
	    return "cig3free";
    }
	
	public string GetApplicationVersion() {
		return "1.2.13";
	}
}
