// Stand-in for the Unity engine: input fed by the Player's commands and by tests, one queued frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        /// <summary>What the input devices hold during one frame.</summary>
        public class FrameInput
        {
            public Vector3 MousePosition;
            public bool MouseHeld;
            public float Scroll;
            public KeyCode[] Keys = new KeyCode[0];
            public Touch[] Touches = new Touch[0];
        }

        private static readonly Queue<FrameInput> _queue = new Queue<FrameInput>();
        private static FrameInput _current = new FrameInput();
        private static bool _mouseHeldBefore;

        /// <summary>Queues the input of one coming frame.</summary>
        public static void Queue(FrameInput frame)
        {
            _queue.Enqueue(frame);
        }

        /// <summary>Queues a key press for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Queue(new FrameInput { MousePosition = _current.MousePosition, Keys = new[] { key } });
        }

        public static bool HasQueuedInput
        {
            get { return _queue.Count > 0; }
        }

        internal static void BeginFrame()
        {
            _mouseHeldBefore = _current.MouseHeld;
            Vector3 position = _current.MousePosition;
            _current = _queue.Count > 0 ? _queue.Dequeue() : new FrameInput { MousePosition = position };
        }

        internal static void EndFrame()
        {
        }

        internal static void Clear()
        {
            _queue.Clear();
            _current = new FrameInput();
            _mouseHeldBefore = false;
        }

        public static Vector3 mousePosition
        {
            get { return _current.MousePosition; }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && _current.MouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _current.MouseHeld && !_mouseHeldBefore;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !_current.MouseHeld && _mouseHeldBefore;
        }

        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" ? _current.Scroll : 0f;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return System.Array.IndexOf(_current.Keys, key) >= 0;
        }

        public static bool GetKey(KeyCode key)
        {
            return GetKeyDown(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        public static int touchCount
        {
            get { return _current.Touches.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])_current.Touches.Clone(); }
        }

        public static Touch GetTouch(int index)
        {
            return _current.Touches[index];
        }

        public static bool touchSupported
        {
            get { return true; }
        }

        public static bool multiTouchEnabled { get; set; } = true;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Home = 278,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324
    }
}
