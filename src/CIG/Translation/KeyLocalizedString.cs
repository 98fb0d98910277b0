namespace CIG.Translation
{
    /// <summary>
    /// The current culture's string for a key; a key with no string shows as the key itself.
    /// </summary>
    internal sealed class KeyLocalizedString : ILocalizedString
    {
        private readonly string _key;

        public KeyLocalizedString(string key)
        {
            _key = key ?? string.Empty;
        }

        public string Translate()
        {
            return Localization.GetString(_key);
        }

        public override string ToString()
        {
            return _key;
        }
    }
}
