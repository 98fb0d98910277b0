/*
 * Adds lookup helpers to dictionaries that fall back to a default the caller gives, plus bulk
 * removal by predicate. The typed getters convert whatever value is stored using the invariant
 * culture. A missing key returns the default without logging. A failed conversion is logged
 * through Unity's Debug.LogException, and the default is returned.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace IXBERO.Cloud.Extensions {
    public static class IDictionaryExtensions {

        /// <summary>
        /// Returns the stored value as it is, with no conversion, or defaultValue when the key is
        /// absent.
        /// </summary>
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, string defaultValue)
        {
            TValue value;
            if(dictionary.TryGetValue(key, out value)){
                string val = defaultValue;
                try {
                    // A stored null converts to an empty string, not to defaultValue.
                    val = Convert.ToString(value, CultureInfo.InvariantCulture);
                } catch (Exception e) {
                    Debug.LogException (e);
                }
                return val;
            }
            return defaultValue;
        }

        public static int GetInt<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, int defaultValue)
        {
            TValue value;
            if(dictionary.TryGetValue(key, out value)){
                int val = defaultValue;
                try {
                    // Numbers and numeric strings both convert: a stored 3.7 rounds to 4. The
                    // string "abc" throws FormatException, which is logged and leaves val at
                    // defaultValue. A stored null gives 0.
                    val = Convert.ToInt32 (value, CultureInfo.InvariantCulture);
                } catch (Exception e) {
                    Debug.LogException (e);
                }
                return val;
            }
            return defaultValue;
        }

        public static long GetLong<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, long defaultValue)
        {
            TValue value;
            if(dictionary.TryGetValue(key, out value)){
                long val = defaultValue;
                try {
                    val = Convert.ToInt64 (value, CultureInfo.InvariantCulture);
                } catch (Exception e) {
                    Debug.LogException (e);
                }
                return val;
            }
            return defaultValue;
        }

        public static bool GetBoolean<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, bool defaultValue)
        {
            TValue value;
            if(dictionary.TryGetValue(key, out value)){
                bool val = defaultValue;
                try {
                    // A string converts only if it reads "true" or "false", in any case. A string
                    // such as "1" throws and falls back to defaultValue, while a numeric value
                    // converts as nonzero meaning true.
                    val = Convert.ToBoolean (value, CultureInfo.InvariantCulture);
                } catch (Exception e) {
                    Debug.LogException (e);
                }
                return val;
            }
            return defaultValue;
        }

        /// <summary>
        /// Matching keys are collected first and removed in a second pass, because removing from a
        /// Dictionary while enumerating it throws InvalidOperationException.
        /// </summary>
        public static void RemoveAll<Key, Value>(this IDictionary<Key, Value> dict, Predicate<KeyValuePair<Key, Value>> predicate)
        {
            var toRemove = new List<Key>();
            foreach (KeyValuePair<Key, Value> pair in dict)
            {
                if (predicate(pair))
                {
                    toRemove.Add(pair.Key);
                }
            }
            foreach (Key key in toRemove)
            {
                dict.Remove(key);
            }
        }

    }
}
