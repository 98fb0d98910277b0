/*
 * Provides lenient typed lookups on any IDictionary. A missing key yields the caller's default. A
 * value that invariant-culture System.Convert cannot convert is logged through Unity and also
 * yields the default, so conversion exceptions never reach callers. RemoveAll deletes the entries
 * that match a predicate.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace IXBERO.Core {
  public static class IDictionaryExtensions {
    public static string GetString<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, String defaultValue) {
      TValue value;
      if (dictionary.TryGetValue(key, out value)) {
        string result = defaultValue;
        try {
          // Invariant culture keeps formatting the same on every device locale; a double 1.5
          // becomes "1.5", not "1,5".
          result = System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception e) {
          UnityEngine.Debug.LogException(e);
        }
        return result;
      }
      return defaultValue;
    }

    public static int GetInt<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, int defaultValue) {
      TValue value;
      if (dictionary.TryGetValue(key, out value)) {
        int result = defaultValue;
        try {
          // Conversion follows System.Convert: a double 2.5 rounds to 2, and a long above
          // int.MaxValue throws OverflowException, which is logged before the default is returned.
          result = System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception e) {
          UnityEngine.Debug.LogException(e);
        }
        return result;
      }
      return defaultValue;
    }
    public static long GetLong<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, long defaultValue) {
      TValue value;
      if (dictionary.TryGetValue(key, out value)) {
        long result = defaultValue;
        try {
          result = System.Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception e) {
          UnityEngine.Debug.LogException(e);
        }
        return result;
      }
      return defaultValue;
    }
    public static bool GetBoolean<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, bool defaultValue) {
      TValue value;
      if (dictionary.TryGetValue(key, out value)) {
        bool result = defaultValue;
        try {
          // A string must read true or false in any letter case; "1" throws FormatException and
          // returns the default, while a numeric 1 converts to true.
          result = System.Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
        } catch (Exception e) {
          UnityEngine.Debug.LogException(e);
        }
        return result;
      }
      return defaultValue;
    }
    public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue) {
      TValue value;
      if (dictionary.TryGetValue(key, out value)) {
        return value;
      }
      return defaultValue;
    }

    public static void RemoveAll<Key, Value>(this IDictionary<Key,Value> dict, Func<KeyValuePair<Key,Value>,bool> predicate) {
      // Keys are gathered first because removing from a Dictionary while enumerating it
      // invalidates the enumerator.
      List<Key> keysToRemove = new List<Key>();
      foreach (var kVP in dict) {
        if (predicate(kVP)) {
          keysToRemove.Add(kVP.Key);
        }
      }
      foreach (var key in keysToRemove) {
        dict.Remove(key);
      }
    }
  }
}
