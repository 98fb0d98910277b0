using UnityEngine;

/// <summary>
/// One button (info, move, upgrade or demolish) of a building's OverlayButtons.
/// </summary>
public class OverlayButton : MonoBehaviour
{
}
