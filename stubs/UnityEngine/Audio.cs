// Stand-in for the Unity engine: sound clips as named placeholders of a length, and a source that
// keeps track of what it would be playing. Nothing is heard; a one-shot prints a line instead.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] private int _samples;
        [SerializeField] private int _channels;
        [SerializeField] private int _frequency;

        private AudioClip() { }

        /// <summary>Makes a silent clip of lengthSamples samples at frequency samples a second.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip._samples = lengthSamples;
            clip._channels = channels;
            clip._frequency = frequency;
            return clip;
        }

        /// <summary>The length in seconds.</summary>
        public float length
        {
            get { return _frequency > 0 ? (float)_samples / _frequency : 0f; }
        }

        public int samples
        {
            get { return _samples; }
        }

        public int channels
        {
            get { return _channels; }
        }

        public int frequency
        {
            get { return _frequency; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private bool _loop;
        [SerializeField] private bool _mute;
        private bool _playing;
        private float _playStartTime;

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool mute
        {
            get { return _mute; }
            set { _mute = value; }
        }

        /// <summary>True from Play until Stop, or until the clip has run its length in real time when it does not loop.</summary>
        public bool isPlaying
        {
            get
            {
                if (!_playing || _clip == null || !isActiveAndEnabled) return false;
                return _loop || Time.realtimeSinceStartup - _playStartTime < _clip.length;
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled) return;
            _playing = true;
            _playStartTime = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            _playing = false;
        }

        /// <summary>
        /// Plays a clip over whatever the source plays; it does not change clip or isPlaying. Prints
        /// "[Audio] OBJECT plays CLIP" in place of the sound; a disabled source plays nothing.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            System.Console.WriteLine("[Audio] " + name + " plays " + clip.name);
        }
    }
}
