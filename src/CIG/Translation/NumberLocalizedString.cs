namespace CIG.Translation
{
    /// <summary>
    /// A number written with the current culture's digits grouping and decimal separator,
    /// rounded to a fixed count of decimals.
    /// </summary>
    internal sealed class NumberLocalizedString : ILocalizedString
    {
        private readonly decimal _value;
        private readonly int _decimals;

        public NumberLocalizedString(decimal value, int decimals)
        {
            _value = value;
            _decimals = decimals;
        }

        public string Translate()
        {
            return _value.ToString("N" + _decimals, Localization.CurrentCulture.FormatProvider);
        }

        public override string ToString()
        {
            return _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
