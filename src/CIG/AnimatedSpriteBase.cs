/*
 * Update adds the frame time to a running clock and turns it into a sprite index for the chosen
 * mode. ShowFrame passes that sprite to the subclass's UpdateSprite, but only when the index
 * changes. Play resets the clock and the remembered frame, so it always redraws frame 0. Stop only
 * clears the playing flag, and the current sprite stays.
 */
using UnityEngine;

namespace CIG
{
    /// <summary>
    /// Flips through sprites at a frame rate: in a loop, once (then IsPlaying turns false and the
    /// last frame stays) or back and forth, optionally waiting at the end of each run. It starts
    /// when enabled if PlayOnStart is set. Subclasses show each frame.
    /// </summary>
    public abstract class AnimatedSpriteBase : MonoBehaviour
    {
        [SerializeField]
        protected float _framesPerSecond = 10f;
        [SerializeField]
        protected Sprite[] _sprites = new Sprite[0];
        [SerializeField]
        protected bool _playOnStart = true;
        [SerializeField]
        protected CIGEnums.AnimationMode _animationMode = CIGEnums.AnimationMode.Loop;
        [SerializeField]
        protected float _waitAtEndSeconds;

        private bool _isPlaying;
        private float _time;
        /// <summary>
        /// -1 means no frame has been shown yet, so the first ShowFrame always reaches
        /// UpdateSprite.
        /// </summary>
        private int _frame = -1;

        public bool IsPlaying
        {
            get { return _isPlaying; }
        }

        public float FPS
        {
            get { return _framesPerSecond; }
        }

        public Sprite[] Sprites
        {
            get { return _sprites; }
        }

        public bool PlayOnStart
        {
            get { return _playOnStart; }
        }

        public CIGEnums.AnimationMode AnimationMode
        {
            get { return _animationMode; }
        }

        public float WaitAtEndSeconds
        {
            get { return _waitAtEndSeconds; }
        }

        protected abstract void UpdateSprite(Sprite sprite);

        protected virtual void OnEnable()
        {
            if (_playOnStart)
            {
                Play();
            }
        }

        public void Play()
        {
            _isPlaying = true;
            _time = 0f;
            _frame = -1;
            ShowFrame(0);
        }

        public void Stop()
        {
            _isPlaying = false;
        }

        protected virtual void Update()
        {
            if (!_isPlaying)
            {
                return;
            }

            int count = _sprites != null ? _sprites.Length : 0;
            // A zero or negative frame rate would give an infinite or negative frame time, so such
            // a setup never advances.
            if (count == 0 || _framesPerSecond <= 0f)
            {
                // Nothing to show: a single run is over at once.
                if (_animationMode == CIGEnums.AnimationMode.Once)
                {
                    _isPlaying = false;
                }
                return;
            }

            _time += Time.deltaTime;
            float frameTime = 1f / _framesPerSecond;

            switch (_animationMode)
            {
                case CIGEnums.AnimationMode.Once:
                    // Example: 4 sprites at 10 fps give a frame time of 0.1 s. At 0.25 s the index
                    // is 2, and from 0.3 s until the end of the wait it stays clamped at 3.
                    ShowFrame(Mathf.Min(count - 1, Mathf.FloorToInt(_time / frameTime)));
                    // Stops once all frames and the wait have passed, e.g. at 0.4 s plus
                    // WaitAtEndSeconds for 4 sprites at 10 fps.
                    if (_time >= count * frameTime + _waitAtEndSeconds)
                    {
                        _isPlaying = false;
                    }
                    break;
                case CIGEnums.AnimationMode.PingPong:
                    // One cycle goes up and back without repeating the end frames: 4 sprites give
                    // 6 steps that show 0,1,2,3,2,1, and one sprite gives a single step.
                    int steps = Mathf.Max(1, 2 * count - 2);
                    // The wait is added once per cycle, after the last step. During the wait the
                    // clamp below holds step at steps-1, which is frame 1 for 4 sprites.
                    float pingPongTime = _time % (steps * frameTime + _waitAtEndSeconds);
                    int step = Mathf.Min(steps - 1, Mathf.FloorToInt(pingPongTime / frameTime));
                    ShowFrame(step < count ? step : steps - step);
                    break;
                default:
                    // During the wait, loopTime/frameTime reaches count or more and the clamp
                    // keeps the last frame; after that the modulo restarts at frame 0.
                    float loopTime = _time % (count * frameTime + _waitAtEndSeconds);
                    ShowFrame(Mathf.Min(count - 1, Mathf.FloorToInt(loopTime / frameTime)));
                    break;
            }
        }

        private void ShowFrame(int frame)
        {
            // Indices that are out of range or unchanged are ignored, so UpdateSprite runs only
            // when the visible frame changes.
            if (_sprites == null || frame < 0 || frame >= _sprites.Length || frame == _frame)
            {
                return;
            }
            _frame = frame;
            UpdateSprite(_sprites[frame]);
        }
    }
}
