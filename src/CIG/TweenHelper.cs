using UnityEngine;

namespace CIG
{
    /// <summary>
    /// Base of the components that a tween animation notifies, such as CurrencyTweenHelper.
    /// </summary>
    public abstract class TweenHelper : MonoBehaviour
    {
    }
}
