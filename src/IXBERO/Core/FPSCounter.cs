using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// Counts rendered frames per second in real time. It draws nothing; the last measured rate
    /// is in FramesPerSecond.
    /// </summary>
    public class FPSCounter : MonoBehaviour
    {
        private const float MeasureInterval = 0.5f;

        private static FPSCounter _instance;

        private int _frames;
        private float _elapsed;

        public float FramesPerSecond { get; private set; }

        /// <summary>
        /// Creates the counter once and keeps it across scene loads; later calls return the same
        /// counter.
        /// </summary>
        public static FPSCounter Create()
        {
            if (_instance == null)
            {
                GameObject counterObject = new GameObject("FPSCounter");
                DontDestroyOnLoad(counterObject);
                _instance = counterObject.AddComponent<FPSCounter>();
            }
            return _instance;
        }

        private void Update()
        {
            _frames++;
            _elapsed += Time.unscaledDeltaTime;
            if (_elapsed >= MeasureInterval)
            {
                FramesPerSecond = _frames / _elapsed;
                _frames = 0;
                _elapsed = 0f;
            }
        }
    }
}
