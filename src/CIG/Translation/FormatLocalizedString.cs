using System;
using System.Text;

namespace CIG.Translation
{
    /// <summary>
    /// A composite format ("{0} ({1})") whose template and arguments are all translated when the
    /// text is shown.
    /// </summary>
    internal sealed class FormatLocalizedString : ILocalizedString
    {
        private readonly ILocalizedString _format;
        private readonly ILocalizedString[] _arguments;

        public FormatLocalizedString(ILocalizedString format, ILocalizedString[] arguments)
        {
            _format = format ?? Localization.EmptyLocalizedString;
            _arguments = arguments ?? new ILocalizedString[0];
        }

        public string Translate()
        {
            object[] translated = new object[_arguments.Length];
            for (int i = 0; i < _arguments.Length; i++)
            {
                translated[i] = _arguments[i] == null ? string.Empty : _arguments[i].Translate();
            }
            return string.Format(Localization.CurrentCulture.FormatProvider, _format.Translate(), translated);
        }

        /// <summary>
        /// Describes the value without formatting it, so it is safe to log after a
        /// FormatException.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("Format(\"").Append(_format).Append('"');
            foreach (ILocalizedString argument in _arguments)
            {
                builder.Append(", \"").Append(argument).Append('"');
            }
            return builder.Append(')').ToString();
        }
    }
}
