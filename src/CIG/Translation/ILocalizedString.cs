namespace CIG.Translation
{
    /// <summary>
    /// Text that is translated when it is shown, so the same value follows a change of culture.
    /// </summary>
    public interface ILocalizedString
    {
        /// <summary>
        /// The text in Localization.CurrentCulture. A format whose translation does not fit its
        /// arguments throws FormatException.
        /// </summary>
        string Translate();
    }
}
