using System.Collections.Generic;
using IXBERO.Core;

namespace CIG
{
    /// <summary>
    /// Knows the spots that flying currency animations start from; each CurrencyAnimationSource
    /// registers itself while it exists.
    /// </summary>
    public class CurrencyAnimator : SingletonMonobehaviour<CurrencyAnimator>
    {
        private readonly List<CurrencyAnimationSource> _sources = new List<CurrencyAnimationSource>();

        public void RegisterCurrencySource(CurrencyAnimationSource source)
        {
            if (!_sources.Contains(source))
            {
                _sources.Add(source);
            }
        }

        public void UnregisterCurrencySource(CurrencyAnimationSource source)
        {
            _sources.Remove(source);
        }
    }
}
