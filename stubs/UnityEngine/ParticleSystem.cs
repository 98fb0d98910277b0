// Stand-in for the Unity engine: a particle system that only keeps time. Nothing is drawn; it
// counts as playing from Play until its duration plus the particles' lifetime has passed.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float _duration = 1f;
        [SerializeField] private bool _loop;
        [SerializeField] private MinMaxCurve _startLifetime = new MinMaxCurve(1f);
        private bool _playing;
        private float _playStartTime;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isPlaying
        {
            get
            {
                if (!_playing || gameObject == null || !gameObject.activeInHierarchy) return false;
                // Nothing is emitted here, so isPlaying ends a fixed duration plus constantMax
                // after Play, while Unity waits for the last live particle to die. A looping
                // system stays playing until Stop.
                return _loop || Time.time - _playStartTime < _duration + _startLifetime.constantMax;
            }
        }

        public bool isStopped
        {
            get { return !isPlaying; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            _playing = true;
            _playStartTime = Time.time;
            if (withChildren) ForChildren(p => p.Play(false));
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            _playing = false;
            if (withChildren) ForChildren(p => p.Stop(false));
        }

        private void ForChildren(Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (p != this) action(p);
            }
        }

        /// <summary>The main settings; writes go straight to the particle system, as in Unity.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get { return _system._duration; }
                set { _system._duration = value; }
            }

            public bool loop
            {
                get { return _system._loop; }
                set { _system._loop = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return _system._startLifetime; }
                set { _system._startLifetime = value; }
            }
        }

        /// <summary>A value given as a constant or as a range between two constants.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            /// <summary>
            /// Only the constant and two-constant forms exist here; Unity's MinMaxCurve also holds
            /// curves and a mode.
            /// </summary>
            [SerializeField] private float _min;
            [SerializeField] private float _max;

            public MinMaxCurve(float constant)
            {
                _min = constant;
                _max = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                _min = min;
                _max = max;
            }

            public float constant
            {
                get { return _max; }
                set { _min = value; _max = value; }
            }

            public float constantMin
            {
                get { return _min; }
                set { _min = value; }
            }

            public float constantMax
            {
                get { return _max; }
                set { _max = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }
    }
}
