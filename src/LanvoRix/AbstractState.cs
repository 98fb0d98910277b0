/*
 * Gives each singleton state class a persistent key/value map inside the Game store and raises
 * ValueChangedEvent when a value changes. Awake finds or creates the map at Root[type
 * name]["dictionary"] and then calls InitializeValues. GetValue reads the map, and SetValue writes
 * it, firing the event only when the new value differs.
 */
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;

namespace LanvoRix
{
    /// <summary>
    /// A keyed value store kept in the Game storage under the state's type name, in a
    /// "dictionary" sub-map (e.g. "GameStats" -> "dictionary" -> "VideosWatched"). Every change
    /// raises ValueChangedEvent, which the goal tree listens to.
    /// </summary>
    public abstract class AbstractState<T> : SingletonMonobehaviour<T> where T : AbstractState<T>
    {
        /// <summary>
        /// oldValue is null when the key was absent before.
        /// </summary>
        public delegate void ValueChangedHandler(string key, object oldValue, object newValue);

        public event ValueChangedHandler ValueChangedEvent;

        private const string DictionaryKey = "dictionary";

        /// <summary>
        /// Null until Awake, so GetValue with a key and SetValue must not run before it.
        /// </summary>
        private Dictionary<string, object> _persistent;

        protected AbstractState()
        {
        }

        protected Dictionary<string, object> Persistent
        {
            get { return _persistent; }
        }

        protected override void Awake()
        {
            base.Awake();

            // Uses the class's simple name without its namespace, so two state classes with the
            // same name share one map.
            Dictionary<string, object> root = Storage.Get(StorageLifecycle.Game).GetDictionary(typeof(T).Name);
            object dictionary;
            // A value of another type under "dictionary" is replaced by an empty map without a
            // warning.
            if (!root.TryGetValue(DictionaryKey, out dictionary) || !(dictionary is Dictionary<string, object>))
            {
                dictionary = new Dictionary<string, object>();
                root[DictionaryKey] = dictionary;
            }
            _persistent = (Dictionary<string, object>)dictionary;

            InitializeValues();
        }

        protected virtual void Start()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Called right after the stored values are loaded, to add the defaults of a new game.
        /// </summary>
        protected virtual void InitializeValues()
        {
        }

        public object GetValue(string key, object defaultValue)
        {
            object value;
            // A null key returns the default instead of reaching TryGetValue, which would throw.
            if (key != null && _persistent.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public V GetValue<V>(string key, V defaultValue)
        {
            object value = GetValue(key, (object)null);
            // A stored value of another type gives the default. For example, a stored long 5 read
            // with GetValue<int> returns defaultValue, since a boxed long is not an int.
            if (value is V)
            {
                return (V)value;
            }
            return defaultValue;
        }

        protected void SetValue(string key, object value)
        {
            object oldValue = GetValue(key, (object)null);
            _persistent[key] = value;
            // Compares with object.Equals, so boxed numbers compare by value. Setting 3 over 3
            // stores it but fires nothing, and setting null on a missing key adds it silently.
            if (!object.Equals(oldValue, value))
            {
                FireValueChangedHandler(key, oldValue, value);
            }
        }

        protected void FireValueChangedHandler(string key, object oldValue, object newValue)
        {
            if (ValueChangedEvent != null)
            {
                ValueChangedEvent(key, oldValue, newValue);
            }
        }
    }
}
