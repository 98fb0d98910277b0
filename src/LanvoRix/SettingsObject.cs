using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// A settings asset: string values by key, filled in the inspector. Subclasses name their keys
    /// in GetKeys and read them with GetSetting.
    /// </summary>
    public abstract class SettingsObject<T> : ScriptableObject where T : SettingsObject<T>
    {
        [SerializeField]
        private List<string> _keys = new List<string>();

        [SerializeField]
        private List<string> _values = new List<string>();

        /// <summary>
        /// The keys this settings object reads.
        /// </summary>
        public abstract List<string> GetKeys();

        /// <summary>
        /// The value stored for key, or defaultValue when the key has no value.
        /// </summary>
        protected string GetSetting(string key, string defaultValue)
        {
            int index = _keys.IndexOf(key);
            if (index >= 0 && index < _values.Count)
            {
                return _values[index];
            }
            return defaultValue;
        }
    }
}
