// Stand-in for the Unity engine: an animator that keeps its parameters and speed. Nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        [SerializeField] private float _speed = 1f;
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public float speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public void SetInteger(string name, int value) { _parameters[name] = value; }
        public int GetInteger(string name) { return Get(name, 0); }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public bool GetBool(string name) { return Get(name, false); }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        /// <summary>
        /// A trigger stays true until ResetTrigger, because nothing consumes it the way a
        /// transition in Unity's state machine does.
        /// </summary>
        public void SetTrigger(string name) { _parameters[name] = true; }
        public void ResetTrigger(string name) { _parameters[name] = false; }

        private T Get<T>(string name, T fallback)
        {
            object value;
            return _parameters.TryGetValue(name, out value) && value is T ? (T)value : fallback;
        }
    }
}
