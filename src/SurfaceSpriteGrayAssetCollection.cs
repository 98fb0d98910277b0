using UnityEngine;
using CIG;

/// <summary>
/// Asset collection for surface sprites.
/// </summary>
public sealed class SurfaceSpriteGrayAssetCollection : DictionaryAssetCollection<SurfaceSpriteGrayAssetCollection.SurfaceSpriteGray, CIGEnums.SurfaceType, Sprite, SurfaceSpriteGrayAssetCollection>
{
    /// <summary>
    /// Custom serializable dictionary.
    /// </summary>
    [System.Serializable]
    public class SurfaceSpriteGray : SerializableDictionary {}
}
