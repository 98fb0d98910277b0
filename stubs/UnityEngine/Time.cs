// Stand-in for the Unity engine: time from the real clock; deltaTime is the real time between frames
// times timeScale. Tests may skip the clock forward (EngineLoop.Skip).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static double _skipped;
        private static double _lastFrame;
        private static float _timeScale = 1f;
        private static float _levelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This is not smoothed here, unlike Unity, which averages deltaTime over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)(_clock.Elapsed.TotalSeconds + _skipped); }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - _levelLoadTime; }
        }

        internal static void LevelLoaded()
        {
            _levelLoadTime = time;
        }

        internal static void Skip(float seconds)
        {
            _skipped += seconds;
        }

        internal static void BeginFrame()
        {
            double now = _clock.Elapsed.TotalSeconds + _skipped;
            float real = frameCount == 0 ? 0f : (float)(now - _lastFrame);
            _lastFrame = now;
            frameCount++;
            unscaledDeltaTime = real;
            unscaledTime += real;
            // maximumDeltaTime is not applied. Unity caps deltaTime at it after a long frame, but
            // this stub passes the full gap through.
            deltaTime = real * _timeScale;
            time += deltaTime;
        }
    }
}
