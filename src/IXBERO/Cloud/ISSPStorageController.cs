namespace IXBERO.Cloud
{
    /// <summary>
    /// Hands out the cloud-saved storage kept under a key.
    /// </summary>
    public interface ISSPStorageController
    {
        SSPStorage Get(string storageKey);
    }
}
