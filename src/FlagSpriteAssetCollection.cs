using UnityEngine;
using CIG;

/// <summary>
/// Asset collection for flag sprites.
/// </summary>
public sealed class FlagSpriteAssetCollection : DictionaryAssetCollection<FlagSpriteAssetCollection.FlagSprite, string, Sprite, FlagSpriteAssetCollection>
{
    /// <summary>
    /// Custom serializable dictionary.
    /// </summary>
    [System.Serializable]
    public class FlagSprite : SerializableDictionary {}
}
