using UnityEngine;

/// <summary>
/// The tappable picture of a Balloon, on the overlay above a building (its transform is a
/// RectTransform).
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class BalloonView : MonoBehaviour
{
    [SerializeField]
    private Balloon _balloon;

    /// <summary>
    /// The balloon this view shows; the balloons stay with their island, the views come and go.
    /// </summary>
    public void Init(Balloon balloon)
    {
        _balloon = balloon;
    }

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
