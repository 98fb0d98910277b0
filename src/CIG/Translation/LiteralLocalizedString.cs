namespace CIG.Translation
{
    /// <summary>
    /// Text shown as it is in every culture.
    /// </summary>
    internal sealed class LiteralLocalizedString : ILocalizedString
    {
        private readonly string _text;

        public LiteralLocalizedString(string text)
        {
            _text = text ?? string.Empty;
        }

        public string Translate()
        {
            return _text;
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
