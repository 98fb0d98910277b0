/*
 * Android ISocialBindings; its one method only writes an error to Unity's log.
 */
using UnityEngine;
using LanvoRix;
using IXBERO;
using IXBERO.Core;

public class SocialAndroidBindings : ISocialBindings
{
	public SocialAndroidBindings()
	{
	}

	public void SomethingCompletelyDifferent(string code)
	{
		Debug.LogError("Not implemented");
	}
}
