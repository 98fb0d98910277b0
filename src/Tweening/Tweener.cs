using UnityEngine;

namespace Tweening
{
    /// <summary>
    /// Runs an animation of AnimationTime seconds of real time, forward (Play) or backward
    /// (PlayReverse). Value is the eased position between 0 (start) and 1 (end).
    /// FinishedPlaying is raised when a playback reaches its end.
    /// </summary>
    public class Tweener : MonoBehaviour
    {
        public delegate void FinishedPlayingEventHandler(Tweener tweener);

        public event FinishedPlayingEventHandler FinishedPlaying;

        [SerializeField]
        private float _animationTime = 0.3f;
        [SerializeField]
        private Ease _ease = Ease.Linear;

        private float _time;

        public float AnimationTime
        {
            get { return _animationTime; }
        }

        public bool IsPlaying { get; private set; }

        public bool IsPlaybackReversed { get; private set; }

        public float Value
        {
            get { return Evaluate(_ease, _animationTime > 0f ? Mathf.Clamp01(_time / _animationTime) : 1f); }
        }

        /// <summary>
        /// Plays forward from the current position, or from the start when already at the end.
        /// </summary>
        public void Play()
        {
            if (_time >= _animationTime)
            {
                _time = 0f;
            }
            IsPlaybackReversed = false;
            IsPlaying = true;
        }

        /// <summary>
        /// Plays backward from the current position, or from the end when already at the start.
        /// </summary>
        public void PlayReverse()
        {
            if (_time <= 0f)
            {
                _time = _animationTime;
            }
            IsPlaybackReversed = true;
            IsPlaying = true;
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        public void StopAndReset(bool reverse)
        {
            Stop();
            Reset(reverse);
        }

        /// <summary>
        /// Moves to the start of the given direction: the start for forward, the end for reverse.
        /// </summary>
        public void Reset(bool reverse)
        {
            IsPlaybackReversed = reverse;
            _time = reverse ? _animationTime : 0f;
        }

        private void Update()
        {
            if (!IsPlaying)
            {
                return;
            }

            float step = Time.unscaledDeltaTime;
            _time = IsPlaybackReversed ? _time - step : _time + step;

            bool finished = IsPlaybackReversed ? _time <= 0f : _time >= _animationTime;
            if (finished)
            {
                _time = Mathf.Clamp(_time, 0f, _animationTime);
                IsPlaying = false;
                if (FinishedPlaying != null)
                {
                    FinishedPlaying(this);
                }
            }
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.EaseIn:
                    return t * t;
                case Ease.EaseOut:
                    return t * (2f - t);
                case Ease.EaseInOut:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                default:
                    return t;
            }
        }
    }
}
