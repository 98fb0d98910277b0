using System;
using CIG.Translation;
using IXBERO.Cloud;
using UnityEngine;

/// <summary>
/// One leaderboard row: rank, name and primary score, with a visit button while the player's
/// island is available.
/// </summary>
public class LeaderboardItem : MonoBehaviour
{
    [SerializeField]
    private LocalizedText _rankLabel;
    [SerializeField]
    private LocalizedText _nameLabel;
    [SerializeField]
    private LocalizedText _scoreLabel;
    [SerializeField]
    private GameObject _visitButton;

    private LeaderboardEntry _entry;
    private Action<LeaderboardEntry> _onVisit;

    public void Init(LeaderboardEntry entry, Action<LeaderboardEntry> onVisit)
    {
        _entry = entry;
        _onVisit = onVisit;
        // Ranks count from 0; the board shows places from 1.
        _rankLabel.LocalizedString = Localization.Integer(entry.Rank + 1);
        _nameLabel.LocalizedString = Localization.Literal(entry.Username);
        _scoreLabel.LocalizedString = Localization.Integer(entry.PrimaryScore);
        _visitButton.SetActive(entry.IslandReady);
    }

    public void OnVisitClicked()
    {
        if (_onVisit != null)
        {
            _onVisit(_entry);
        }
    }
}
