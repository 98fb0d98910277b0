using UnityEngine;
using CIG;

/// <summary>
/// Asset collection for surface sprites.
/// </summary>
public sealed class SurfaceSpriteAssetCollection : DictionaryAssetCollection<SurfaceSpriteAssetCollection.SurfaceSprite, CIGEnums.SurfaceType, Sprite, SurfaceSpriteAssetCollection>
{
    /// <summary>
    /// Custom serializable dictionary.
    /// </summary>
    [System.Serializable]
    public class SurfaceSprite : SerializableDictionary {}
}
