/*
 * Maps each material type to a Unity Material through the shared DictionaryAssetCollection base,
 * filled in the inspector.
 */
using UnityEngine;
using CIG;

public class MaterialAssetCollection : DictionaryAssetCollection<MaterialAssetCollection.Materials, CIGEnums.MaterialType, Material, MaterialAssetCollection>
{
    [System.Serializable]
    public class Materials : SerializableDictionary
    {
    }
}
