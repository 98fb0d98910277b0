namespace CIGEnums
{
    /// <summary>
    /// What the city advisor currently recommends.
    /// </summary>
    public enum AdviceType
    {
        None,
        Housing,
        Jobs,
        Happiness,
        Road
    }
}
