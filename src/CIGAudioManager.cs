/*
 * Plays sound effects chosen by enum value. Each shorter PlayClip overload fills in a volume scale
 * of 1 and no one-at-a-time limit, then calls the full overload. The full overload looks up the
 * clip in the inspector list and passes it to the base manager's PlayClip. Start applies the saved
 * music and sound-effect switches once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CIG.Translation;

public sealed class CIGAudioManager : LanvoRix.AudioManager<CIGAudioManager>
{
	[Serializable]
	class AudioClipSettings
	{
		[SerializeField]
		private CIGEnums.Clip _clip;
		public CIGEnums.Clip Clip { get { return _clip; } }

		[SerializeField]
		private AudioClip _audioClip;
		public AudioClip AudioClip { get { return _audioClip; } }
	}

	#region Serialized Variables
	
	[SerializeField]
	List<AudioClipSettings> _audioClips;

	#endregion Serialized Variables

	void Start()
	{
		// Read from CIGSettings at start, so the two switches match the stored preferences before
		// any clip is played.
		EnableMusic(CIGSettings.Instance.MusicEnabled);
		EnableSFX(CIGSettings.Instance.SoundEffectsEnabled);
	}

	public AudioClip PlayClip(CIGEnums.Clip clip)
	{
		return PlayClip(clip, 1f);
	}
	
	public AudioClip PlayClip(CIGEnums.Clip clip, bool playOneAtATime)
	{
		return PlayClip(clip, 1f, playOneAtATime);
	}
	
	
	public AudioClip PlayClip(CIGEnums.Clip clip, float volumeScale)
	{
		return PlayClip(clip, volumeScale, false);
	}
	
	public AudioClip PlayClip(CIGEnums.Clip clip, float volumeScale, bool playOneAtATime)
	{
		// Find returns the first entry with this enum value, so a later duplicate entry for the
		// same clip is never used.
		var settings = _audioClips.Find(x => x.Clip == clip);

		if (settings == null) 
		{
			Debug.LogWarningFormat("Missing AudioClipSettings for {0}", clip);
			// Callers get null both here and for an unassigned clip below, so a null result means
			// nothing was played.
			return null;
		}

		if (settings.AudioClip == null) 
		{
			Debug.LogWarningFormat("This audio clip for {0} has not been set yet", clip);
			return null;
		}

		PlayClip(settings.AudioClip, volumeScale, playOneAtATime);
		return settings.AudioClip;
	}
}
