using CIG;
using UnityEngine;

/// <summary>
/// The quest icons, by the sprite name a quest gives in the goal tree.
/// </summary>
public sealed class QuestSpriteAssetCollection : DictionaryAssetCollection<QuestSpriteAssetCollection.QuestSprite, string, Sprite, QuestSpriteAssetCollection>
{
    [System.Serializable]
    public class QuestSprite : SerializableDictionary {}
}
