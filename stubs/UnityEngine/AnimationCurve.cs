// Stand-in for the Unity engine: a curve of keys evaluated with Hermite interpolation, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        /// <summary>
        /// There are no inWeight, outWeight or weightedMode fields, so weighted tangents are not
        /// supported, while Unity's Keyframe supports them.
        /// </summary>
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] _keys;
        [SerializeField] private WrapMode _preWrapMode = WrapMode.ClampForever;
        [SerializeField] private WrapMode _postWrapMode = WrapMode.ClampForever;

        public AnimationCurve()
        {
            _keys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])_keys.Clone(); }
            set
            {
                List<Keyframe> sorted = new List<Keyframe>(value ?? new Keyframe[0]);
                sorted.Sort((a, b) => a.time.CompareTo(b.time));
                _keys = sorted.ToArray();
            }
        }

        public int length
        {
            get { return _keys.Length; }
        }

        public Keyframe this[int index]
        {
            get { return _keys[index]; }
        }

        public WrapMode preWrapMode
        {
            get { return _preWrapMode; }
            set { _preWrapMode = value; }
        }

        public WrapMode postWrapMode
        {
            get { return _postWrapMode; }
            set { _postWrapMode = value; }
        }

        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        public int AddKey(Keyframe key)
        {
            List<Keyframe> list = new List<Keyframe>(_keys);
            int index = 0;
            while (index < list.Count && list[index].time < key.time) index++;
            // A key at a time the curve already has is inserted beside the existing key, while
            // Unity's AddKey leaves the curve unchanged and returns -1.
            list.Insert(index, key);
            _keys = list.ToArray();
            return index;
        }

        public float Evaluate(float time)
        {
            if (_keys.Length == 0) return 0f;
            if (_keys.Length == 1) return _keys[0].value;
            Keyframe first = _keys[0], last = _keys[_keys.Length - 1];
            float span = last.time - first.time;
            if (time < first.time) time = Wrap(time, first.time, span, _preWrapMode);
            else if (time > last.time) time = Wrap(time, first.time, span, _postWrapMode);
            for (int i = 0; i < _keys.Length - 1; i++)
            {
                Keyframe k0 = _keys[i], k1 = _keys[i + 1];
                if (time > k1.time) continue;
                float dt = k1.time - k0.time;
                if (dt <= 0f) return k1.value;
                float t = (time - k0.time) / dt;
                float t2 = t * t, t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
                    + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
            }
            return last.value;
        }

        private static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, span);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, span);
            return Mathf.Clamp(time, start, start + span);
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
    }
}
