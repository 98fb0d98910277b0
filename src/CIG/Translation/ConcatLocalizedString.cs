/*
 * Joins the parts in order. Translate asks each part for its text at call time, so a change of
 * language shows on the next call, and ToString joins the parts' own ToString results.
 */
using System.Text;

namespace CIG.Translation
{
    /// <summary>
    /// Several texts shown one after the other; a null part counts as empty.
    /// </summary>
    internal sealed class ConcatLocalizedString : ILocalizedString
    {
        private readonly ILocalizedString[] _parts;

        public ConcatLocalizedString(ILocalizedString[] parts)
        {
            // A null array becomes an empty one, so both methods then return an empty string.
            _parts = parts ?? new ILocalizedString[0];
        }

        public string Translate()
        {
            StringBuilder builder = new StringBuilder();
            foreach (ILocalizedString part in _parts)
            {
                if (part != null)
                {
                    builder.Append(part.Translate());
                }
            }
            return builder.ToString();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (ILocalizedString part in _parts)
            {
                // StringBuilder.Append with a null object appends nothing, so null parts count as
                // empty here too.
                builder.Append(part);
            }
            return builder.ToString();
        }
    }
}
