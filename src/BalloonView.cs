using UnityEngine;

/// <summary>
/// The tappable picture of a Balloon, placed on the HUD (its transform is a RectTransform).
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class BalloonView : MonoBehaviour
{
    [SerializeField]
    private Balloon _balloon;

    /// <summary>
    /// The view's button.
    /// </summary>
    public void OnClicked()
    {
        if (_balloon != null)
        {
            _balloon.OnIconClicked(this);
        }
    }
}
