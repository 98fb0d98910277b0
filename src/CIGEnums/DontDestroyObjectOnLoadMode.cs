namespace CIGEnums
{
    /// <summary>
    /// Which object DontDestroyObjectOnLoad keeps across scene loads.
    /// </summary>
    public enum DontDestroyObjectOnLoadMode
    {
        Self,
        Root
    }
}
