using CIG;
using UnityEngine;

/// <summary>
/// The UI sprites (game icon, rating stars, HUD stat icons) for each UISpriteType.
/// </summary>
public sealed class UISpriteAssetCollection : DictionaryAssetCollection<UISpriteAssetCollection.UISprite, CIGEnums.UISpriteType, Sprite, UISpriteAssetCollection>
{
    [System.Serializable]
    public class UISprite : SerializableDictionary {}
}
