/*
 * Rebuilds the list of rows each time the state hands it a board, and forwards tab and visit
 * clicks back to LeaderboardsPopupState.
 */
using System.Collections.Generic;
using IXBERO.Cloud;
using UnityEngine;

/// <summary>
/// View of LeaderboardsPopupState: a row per player, tabs for the global and country boards, and
/// a text for an empty board.
/// </summary>
public class LeaderboardsPopupView : PopupBaseView
{
    [SerializeField]
    private LeaderboardItem _itemPrefab;
    [SerializeField]
    private Transform _itemsContainer;
    [SerializeField]
    private GameObject _emptyContainer;
    [SerializeField]
    private GameObject _globalTabSelected;
    [SerializeField]
    private GameObject _countryTabSelected;

    private readonly List<LeaderboardItem> _items = new List<LeaderboardItem>();

    public void ShowLeaderboard(List<LeaderboardEntry> records, bool country)
    {
        _globalTabSelected.SetActive(!country);
        _countryTabSelected.SetActive(country);

        for (int i = 0; i < _items.Count; i++)
        {
            // Destroy only takes effect at the end of the frame, so each row is detached first to
            // take it out of the container at once.
            _items[i].transform.SetParent(null);
            Destroy(_items[i].gameObject);
        }
        _items.Clear();

        // A null list is shown like an empty one, with the empty text turned on.
        int count = records != null ? records.Count : 0;
        for (int i = 0; i < count; i++)
        {
            LeaderboardItem item = Instantiate(_itemPrefab, _itemsContainer);
            // Each row gets OnVisitClicked, so a click on it reaches the state's Visit with that
            // row's entry.
            item.Init(records[i], OnVisitClicked);
            _items.Add(item);
        }
        _emptyContainer.SetActive(count == 0);
    }

    public void OnGlobalClicked()
    {
        ((LeaderboardsPopupState)State).ShowGlobal();
    }

    public void OnCountryClicked()
    {
        ((LeaderboardsPopupState)State).ShowCountry();
    }

    private void OnVisitClicked(LeaderboardEntry entry)
    {
        ((LeaderboardsPopupState)State).Visit(entry);
    }
}
