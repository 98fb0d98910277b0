/*
 * Fills in the bar for a visited island. Show and Hide only switch the bar's GameObject on and
 * off.
 */
using CIG.Translation;
using UnityEngine;

/// <summary>
/// The bar shown while visiting another player's island: their name and four scores.
/// </summary>
public class VisitingIslandHUDBar : MonoBehaviour
{
    [SerializeField]
    private LocalizedText _nameLabel;
    [SerializeField]
    private LocalizedText[] _scoreLabels;

    public void SetData(string playername, int score1, int score2, int score3, int score4)
    {
        _nameLabel.LocalizedString = Localization.Literal(playername);
        int[] scores = { score1, score2, score3, score4 };
        // The loop stops at the shorter of the label array and the four scores. With three labels
        // the fourth score is dropped; labels past the fourth keep their old text.
        for (int i = 0; i < _scoreLabels.Length && i < scores.Length; i++)
        {
            _scoreLabels[i].LocalizedString = Localization.Integer(scores[i]);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
