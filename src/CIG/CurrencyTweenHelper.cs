/*
 * Abstract tween helper that subclasses notify when earned currency finishes flying.
 */
using UnityEngine.Assertions;

namespace CIG
{
    public abstract class CurrencyTweenHelper : TweenHelper
    {
        public abstract void FlyingCurrencyFinishedPlaying(LanvoRix.CurrencyValue earnedCurrency);
    }
}
