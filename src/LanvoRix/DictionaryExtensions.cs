using System;
using System.Collections.Generic;

namespace LanvoRix
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value under key if it is a T, otherwise defaultValue.
        /// </summary>
        [Obsolete("Use IXBERO.Core.IDictionaryExtensions.Get.")]
        public static T GetValue<T>(this IDictionary<string, object> dictionary, string key, T defaultValue)
        {
            object value;
            if (dictionary.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }
            return defaultValue;
        }
    }
}
