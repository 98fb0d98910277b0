using UnityEngine;
using CIG;

/// <summary>
/// Asset collection for currency pack sprites.
/// </summary>
public sealed class CurrencyPackSpriteAssetCollection : DictionaryAssetCollection<CurrencyPackSpriteAssetCollection.CurrencyPackSprite, string, Sprite, CurrencyPackSpriteAssetCollection>
{
    /// <summary>
    /// Custom serializable dictionary.
    /// </summary>
    [System.Serializable]
    public class CurrencyPackSprite : SerializableDictionary {}
}
