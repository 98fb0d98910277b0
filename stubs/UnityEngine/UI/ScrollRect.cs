// Stand-in for the Unity engine: a scroll view holding its content, its scrollbars and a
// normalized position (0 is left and bottom, 1 is right and top); a change runs onValueChanged.
// Nothing scrolls by itself.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform _content;
        [SerializeField] private RectTransform _viewport;
        [SerializeField] private bool _horizontal = true;
        [SerializeField] private bool _vertical = true;
        [SerializeField] private Scrollbar _horizontalScrollbar;
        [SerializeField] private Scrollbar _verticalScrollbar;
        [SerializeField] private Vector2 _normalizedPosition = new Vector2(0f, 1f);
        [SerializeField] private ScrollRectEvent _onValueChanged = new ScrollRectEvent();

        public RectTransform content
        {
            get { return _content; }
            set { _content = value; }
        }

        public RectTransform viewport
        {
            get { return _viewport; }
            set { _viewport = value; }
        }

        public bool horizontal
        {
            get { return _horizontal; }
            set { _horizontal = value; }
        }

        public bool vertical
        {
            get { return _vertical; }
            set { _vertical = value; }
        }

        public Scrollbar horizontalScrollbar
        {
            get { return _horizontalScrollbar; }
            set { _horizontalScrollbar = value; }
        }

        public Scrollbar verticalScrollbar
        {
            get { return _verticalScrollbar; }
            set { _verticalScrollbar = value; }
        }

        /// <summary>
        /// Here the position is only stored and returned, and a change runs onValueChanged at once.
        /// Unity computes it from the content and viewport bounds and raises the event later, in
        /// LateUpdate.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get { return _normalizedPosition; }
            set
            {
                if (value == _normalizedPosition) return;
                _normalizedPosition = value;
                _onValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return _normalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, _normalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return _normalizedPosition.y; }
            set { normalizedPosition = new Vector2(_normalizedPosition.x, value); }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }
    }
}
