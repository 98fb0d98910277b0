using UnityEngine;

namespace CIG
{
    /// <summary>
    /// Base class for asset collections based on a simple list of key-value pairs.
    /// </summary>
    /// <typeparam name="TSerializable">The type of the serializable real asset type.</typeparam>
    /// <typeparam name="TSelf">The type of the final asset collection class.</typeparam>
    public abstract class ListAssetCollection<TSerializable, TSelf> : CIG.AssetCollection<TSerializable, string, TSerializable, TSelf> where TSerializable : UnityEngine.Object where TSelf : CIG.ListAssetCollection<TSerializable, TSelf>
    {
        #region Protected methods
        /// <summary>
        /// Retrieves the key-value pair from the asset.
        /// </summary>
        /// <param name="asset">The asset</param>
        /// <param name="key">The key</param>
        /// <param name="value">The value</param>
        protected override void GetAssetKeyValue(TSerializable asset, out string key, out TSerializable value)
        {
            // The key is the asset's name, so assets need distinct names to be told apart. The
            // value is the asset itself.
            key = asset.name;
            value = asset;
        }
        #endregion
    }
}
