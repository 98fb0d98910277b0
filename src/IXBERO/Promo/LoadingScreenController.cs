using UnityEngine;

namespace IXBERO.Promo
{
    /// <summary>
    /// The cross-sell controller of the loading screen's more-games list. The channel build shows
    /// the single-item controller instead, so the scene leaves this one unset.
    /// </summary>
    public class LoadingScreenController : MonoBehaviour
    {
    }
}
