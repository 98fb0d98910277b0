namespace CIGEnums
{
    /// <summary>
    /// How a CurrencyAnimationSource position is converted (see its tooltip).
    /// </summary>
    public enum CurrencyAnimPositionType
    {
        Raw,
        Screen,
        World
    }
}
