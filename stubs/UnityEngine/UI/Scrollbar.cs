// Stand-in for the Unity engine: a scrollbar holding a position from 0 to 1; a change runs onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float _value;
        [SerializeField] private float _size = 0.2f;
        [SerializeField] private int _numberOfSteps;
        [SerializeField] private ScrollEvent _onValueChanged = new ScrollEvent();

        public float value
        {
            get { return _value; }
            set
            {
                float next = Mathf.Clamp01(value);
                // With 5 steps, 0.3 becomes round(1.2)/4 = 0.25. This stub stores the rounded
                // value, whereas Unity keeps the raw value and rounds it when read.
                if (_numberOfSteps > 1) next = Mathf.Round(next * (_numberOfSteps - 1)) / (_numberOfSteps - 1);
                if (next == _value) return;
                _value = next;
                _onValueChanged.Invoke(next);
            }
        }

        /// <summary>The handle's share of the bar, from 0 to 1.</summary>
        public float size
        {
            get { return _size; }
            set { _size = Mathf.Clamp01(value); }
        }

        public int numberOfSteps
        {
            get { return _numberOfSteps; }
            set { _numberOfSteps = value; }
        }

        public ScrollEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }
    }
}
