using System;

namespace CIG
{
    /// <summary>
    /// An asset collection whose entries are key-asset pairs. Each subclass declares a named
    /// subclass of SerializableDictionary as its entry type, so the entries can be serialized.
    /// </summary>
    public abstract class DictionaryAssetCollection<TDict, TKey, TValue, TSelf> : AssetCollection<TDict, TKey, TValue, TSelf>
        where TDict : DictionaryAssetCollection<TDict, TKey, TValue, TSelf>.SerializableDictionary
        where TSelf : DictionaryAssetCollection<TDict, TKey, TValue, TSelf>
    {
        /// <summary>
        /// One entry: a key and its asset.
        /// </summary>
        [Serializable]
        public class SerializableDictionary
        {
            public TKey Key;
            public TValue Value;
        }

        protected override void GetAssetKeyValue(TDict asset, out TKey key, out TValue value)
        {
            key = asset.Key;
            value = asset.Value;
        }
    }
}
