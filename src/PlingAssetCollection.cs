using CIG;

/// <summary>
/// The pling prefab for each PlingType.
/// </summary>
public sealed class PlingAssetCollection : DictionaryAssetCollection<PlingAssetCollection.Plings, CIGEnums.PlingType, Pling, PlingAssetCollection>
{
    [System.Serializable]
    public class Plings : SerializableDictionary {}
}
