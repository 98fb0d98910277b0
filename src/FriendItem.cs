using System;
using CIG.Translation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player in the gifts popup's friends, requests or blocked list: the name, with the buttons of
/// the actions that list offers (the others are hidden).
/// </summary>
public class FriendItem : MonoBehaviour
{
    [SerializeField]
    private LocalizedText _nameLabel;
    [SerializeField]
    private Button _sendGiftButton;
    [SerializeField]
    private GameObject _acceptButton;
    [SerializeField]
    private GameObject _blockButton;
    [SerializeField]
    private GameObject _unblockButton;

    private Action _onSendGift;
    private Action _onAccept;
    private Action _onBlock;
    private Action _onUnblock;

    /// <summary>
    /// A null action hides its button; the gift button shows, but cannot be clicked, while no gift
    /// may be sent.
    /// </summary>
    public void Init(string playerName, Action onSendGift, bool canSendGift, Action onAccept, Action onBlock, Action onUnblock)
    {
        _nameLabel.LocalizedString = Localization.Literal(playerName);
        _onSendGift = onSendGift;
        _onAccept = onAccept;
        _onBlock = onBlock;
        _onUnblock = onUnblock;
        _sendGiftButton.gameObject.SetActive(onSendGift != null);
        _sendGiftButton.interactable = canSendGift;
        _acceptButton.SetActive(onAccept != null);
        _blockButton.SetActive(onBlock != null);
        _unblockButton.SetActive(onUnblock != null);
    }

    public void OnSendGiftClicked()
    {
        Call(_onSendGift);
    }

    public void OnAcceptClicked()
    {
        Call(_onAccept);
    }

    public void OnBlockClicked()
    {
        Call(_onBlock);
    }

    public void OnUnblockClicked()
    {
        Call(_onUnblock);
    }

    private static void Call(Action action)
    {
        if (action != null)
        {
            action();
        }
    }
}
