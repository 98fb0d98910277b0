/*
 * Builds and removes the rows of the gifts popup. Every row it creates goes into _items, whatever
 * its container, so ClearLists removes them all in one pass. Gifts use their own prefab, while
 * friends, requests and blocked players share one row prefab and differ only in the actions
 * passed. Invite and refresh clicks go to GiftsPopupState.
 */
using System;
using System.Collections.Generic;
using CIG.Translation;
using IXBERO.Cloud;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of GiftsPopupState: a text for the last outcome, and (for a logged-in player) the gifts,
/// the friends, the friend requests, the blocked players and the invite field.
/// </summary>
public class GiftsPopupView : PopupBaseView
{
    [SerializeField]
    private LocalizedText _messageLabel;
    [SerializeField]
    private GameObject _content;
    [SerializeField]
    private GiftItem _giftItemPrefab;
    [SerializeField]
    private FriendItem _friendItemPrefab;
    [SerializeField]
    private Transform _giftsContainer;
    [SerializeField]
    private Transform _friendsContainer;
    [SerializeField]
    private Transform _requestsContainer;
    [SerializeField]
    private Transform _blockedContainer;
    [SerializeField]
    private InputField _inviteField;

    /// <summary>
    /// Rows from all four lists, tracked together for ClearLists.
    /// </summary>
    private readonly List<GameObject> _items = new List<GameObject>();

    /// <summary>
    /// Null hides the text.
    /// </summary>
    public void ShowMessage(ILocalizedString message)
    {
        _messageLabel.gameObject.SetActive(message != null);
        if (message != null)
        {
            _messageLabel.LocalizedString = message;
        }
    }

    /// <summary>
    /// Shows or hides the lists and the invite field, emptied.
    /// </summary>
    public void ShowContent(bool show)
    {
        ClearLists();
        // Emptied whether showing or hiding, so text typed during an earlier opening never carries
        // over.
        _inviteField.text = string.Empty;
        _content.SetActive(show);
    }

    public void ClearLists()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            // Destroy takes effect at the end of the frame. Detaching first takes the row out of
            // its container at once, so rows added in the same frame are not laid out beside it.
            _items[i].transform.SetParent(null);
            Destroy(_items[i]);
        }
        _items.Clear();
    }

    public void AddGift(IGift gift, Action<IGift> onClaim)
    {
        GiftItem item = Instantiate(_giftItemPrefab, _giftsContainer);
        item.Init(gift, onClaim);
        _items.Add(item.gameObject);
    }

    public void AddFriend(string playerName, Action onSendGift, bool canSendGift, Action onBlock)
    {
        AddPlayer(_friendsContainer, playerName, onSendGift, canSendGift, null, onBlock, null);
    }

    public void AddRequest(string playerName, Action onAccept, Action onBlock)
    {
        AddPlayer(_requestsContainer, playerName, null, false, onAccept, onBlock, null);
    }

    public void AddBlocked(string playerName, Action onUnblock)
    {
        AddPlayer(_blockedContainer, playerName, null, false, null, null, onUnblock);
    }

    /// <summary>
    /// The text goes over as typed; GiftsPopupState ignores an empty name.
    /// </summary>
    public void OnInviteClicked()
    {
        ((GiftsPopupState)State).Invite(_inviteField.text);
    }

    public void OnRefreshClicked()
    {
        ((GiftsPopupState)State).Refresh();
    }

    public void ClearInviteField()
    {
        _inviteField.text = string.Empty;
    }

    /// <summary>
    /// Each list passes only the actions it uses and null for the others; canSendGift is false
    /// outside the friends list.
    /// </summary>
    private void AddPlayer(Transform container, string playerName, Action onSendGift, bool canSendGift, Action onAccept, Action onBlock, Action onUnblock)
    {
        FriendItem item = Instantiate(_friendItemPrefab, container);
        item.Init(playerName, onSendGift, canSendGift, onAccept, onBlock, onUnblock);
        _items.Add(item.gameObject);
    }
}
