using CIG.Translation;
using UnityEngine;

/// <summary>
/// The advisor's speech bubble of the tutorial: a text beside the advisor on the left or right of
/// the screen, optionally over a dark overlay that blocks the game. Tapping it closes it.
/// </summary>
public class TutorialDialog : MonoBehaviour
{
    public enum AdvisorPositionType
    {
        Left,
        Right
    }

    [SerializeField]
    private LocalizedText _text;
    [SerializeField]
    private GameObject _leftAdvisor;
    [SerializeField]
    private GameObject _rightAdvisor;
    [SerializeField]
    private GameObject _overlay;

    public bool IsShowing
    {
        get { return gameObject.activeSelf; }
    }

    public void ShowDialog(ILocalizedString text, AdvisorPositionType advisorPosition, bool useOverlay)
    {
        _text.LocalizedString = text;
        _leftAdvisor.SetActive(advisorPosition == AdvisorPositionType.Left);
        _rightAdvisor.SetActive(advisorPosition == AdvisorPositionType.Right);
        _overlay.SetActive(useOverlay);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Button handler of the bubble and of the overlay.
    /// </summary>
    public void OnDialogClicked()
    {
        Hide();
    }
}
