namespace CIGEnums
{
    /// <summary>
    /// Which kind of flying currency a CurrencyAnimationSource creates.
    /// </summary>
    public enum CurrencyAnimType
    {
        Cash,
        Gold,
        XP
    }
}
