/*
 * Generic singleton base that plays background music and sound effects through two AudioSources,
 * gated by three flags: music enabled, effects enabled and muted. Changing a flag starts or stops
 * the music source. Effects are dropped while muted or disabled, and can be throttled so that one
 * clip name does not overlap itself. A timed volume change starts a coroutine that sets the music
 * volume back to 1 after a realtime delay, and any later volume set cancels that pending reset.
 */
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace LanvoRix
{
    [RequireComponent(typeof(AudioSource))]
    public abstract class AudioManager<T> : SingletonMonobehaviour<T> where T : AudioManager<T>
    {
        [SerializeField]
        protected AudioSource _musicAudioSource;
        [SerializeField]
        protected AudioSource _sfxAudioSource;

        /// <summary>
        /// The muted flag overrides both enable flags: music stays stopped and effects are skipped
        /// while it is set.
        /// </summary>
        private bool _musicEnabled;
        private bool _sfxEnabled;
        private bool _muted;

        /// <summary>
        /// Holds the pending volume-reset coroutine so that SetMusicVolume can stop it before
        /// applying a new volume.
        /// </summary>
        private IEnumerator _musicVolumeRoutine;
        /// <summary>
        /// Keyed by clip name, so two clips with the same name share one throttle entry. Each value
        /// is the Time.realtimeSinceStartup at which that clip was last played with playOneAtATime
        /// set.
        /// </summary>
        private Dictionary<string, float> _clipLastPlayTime = new Dictionary<string, float>();

        public void Mute()
        {
            _muted = true;

            if (_musicEnabled)
            {
                _musicAudioSource.Stop();
            }
        }

        public void Unmute()
        {
            _muted = false;

            if (_musicEnabled)
            {
                _musicAudioSource.Play();
            }
        }

        public void EnableMusic(bool enabled)
        {
            _musicEnabled = enabled;

            // Play is called only when the source is not already playing, so enabling music twice
            // does not restart the track.
            if (!_muted && _musicEnabled && !_musicAudioSource.isPlaying)
            {
                _musicAudioSource.Play();
            }
            else if (_muted || !_musicEnabled)
            {
                if (_musicAudioSource.isPlaying)
                {
                    _musicAudioSource.Stop();
                }
            }
        }

        public void EnableSFX(bool enabled)
        {
            _sfxEnabled = enabled;
        }

        public void SetMusicVolume(float volume)
        {
            if (_musicVolumeRoutine != null)
            {
                StopCoroutine(_musicVolumeRoutine);
            }

            _musicAudioSource.volume = volume;
        }

        public void SetMusicVolume(float volume, float duration)
        {
            SetMusicVolume(volume);

            // The routine is stored by the assignment inside the call. For example,
            // SetMusicVolume(0.2f, 3) lowers the volume to 0.2, and 3 realtime seconds later it
            // becomes 1.0, whatever it was before.
            StartCoroutine(_musicVolumeRoutine = MusicVolumeResetRoutine(duration));
        }

        public void PlayClip(AudioClip clip, float volumeScale)
        {
            PlayClip(clip, volumeScale, false);
        }

        public void PlayClip(AudioClip clip, float volumeScale, bool playOneAtATime)
        {
            if (_muted || !_sfxEnabled)
            {
                return;
            }

            float lastPlayTime;
            // Skips the clip while its last throttled play is still within the clip's length. For
            // example, a 2 s clip played at t=10 is skipped at t=11.5 (1.5 <= 2) and plays again
            // at t=12.1.
            if (playOneAtATime && _clipLastPlayTime.TryGetValue(clip.name, out lastPlayTime) && (Time.realtimeSinceStartup - lastPlayTime) <= clip.length)
            {
                return;
            }

            _sfxAudioSource.PlayOneShot(clip, volumeScale);

            if (playOneAtATime)
            {
                // Only throttled plays record a timestamp, so unthrottled plays of the same clip
                // never block a throttled one.
                _clipLastPlayTime[clip.name] = Time.realtimeSinceStartup;
            }
        }

        IEnumerator MusicVolumeResetRoutine(float duration)
        {
            // Realtime waiting, so the reset still happens while Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(duration);

            _musicAudioSource.volume = 1.0f;
        }
    }
}
