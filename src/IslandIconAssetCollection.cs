using UnityEngine;
using CIG;

/// <summary>
/// Asset collection for icon sprites.
/// </summary>
public sealed class IslandIconAssetCollection : DictionaryAssetCollection<IslandIconAssetCollection.IslandIcon, Island, Sprite, IslandIconAssetCollection>
{
    /// <summary>
    /// Custom serializable dictionary.
    /// </summary>
    [System.Serializable]
    public class IslandIcon : SerializableDictionary {}
}
