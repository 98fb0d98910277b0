using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

namespace CIG
{
    /// <summary>
    /// A scene component that looks up assets by key. It holds a list of serializable entries, and
    /// each subclass says how an entry gives its key and asset.
    /// </summary>
    /// <typeparam name="TSerializable">The type of the entries in the list.</typeparam>
    /// <typeparam name="TKey">The type of the keys.</typeparam>
    /// <typeparam name="TValue">The type of the assets.</typeparam>
    /// <typeparam name="TSelf">The type of the final asset collection class.</typeparam>
    public abstract class AssetCollection<TSerializable, TKey, TValue, TSelf> : SingletonMonobehaviour<TSelf> where TSelf : AssetCollection<TSerializable, TKey, TValue, TSelf>
    {
        [SerializeField]
        protected List<TSerializable> _assets = new List<TSerializable>();

        private Dictionary<TKey, TValue> _lookup;

        /// <summary>
        /// The asset of the key, or the default value (with a warning) when there is none.
        /// </summary>
        public TValue GetAsset(TKey key)
        {
            if (_lookup == null)
            {
                _lookup = new Dictionary<TKey, TValue>();
                for (int i = 0; i < _assets.Count; i++)
                {
                    TKey assetKey;
                    TValue assetValue;
                    GetAssetKeyValue(_assets[i], out assetKey, out assetValue);
                    _lookup[assetKey] = assetValue;
                }
            }

            TValue value;
            if (!_lookup.TryGetValue(key, out value))
            {
                Debug.LogWarning(string.Format("{0}: no asset for key '{1}'.", GetType().Name, key));
            }
            return value;
        }

        protected abstract void GetAssetKeyValue(TSerializable asset, out TKey key, out TValue value);
    }
}
