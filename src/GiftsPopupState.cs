/*
 * OpenPopup checks the login, builds new controllers for the current player and starts a refresh.
 * Every action goes through Run, which starts a routine only when no other is active and the
 * controllers exist; RunAlone holds the busy flag until that routine ends. Each routine waits on a
 * cloud request and turns an error into a message. On success it redraws the lists from _inbox and
 * the friends controller. Row callbacks call back into Run, so a click while busy is dropped
 * rather than queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CIG.Translation;
using IXBERO.Cloud;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;

/// <summary>
/// The gifts popup of the social menu, for a logged-in player: the gifts friends sent, each paid
/// once when claimed; the friends, each of whom may be sent a gift within the daily limit; the
/// friend requests, to accept or block; the blocked players; and an invite by player name. It goes
/// through the cloud's friends and messages servers; the claimed and sent gifts are kept in the
/// player's cloud storage. One action runs at a time.
/// </summary>
public class GiftsPopupState : PopupBaseState
{
    /// <summary>
    /// The build number CIGQuanoTroServices gives its controllers.
    /// </summary>
    private const int BuildVersion = 15019;
    private const string FriendsStorageKey = "friendsController";
    private const string GiftsStorageKey = "giftController";
    private const string CloudStorageKey = "sspStorage";

    private FriendsController _friends;
    private SSPStorageController _cloudStorage;
    private GiftController _gifts;
    /// <summary>
    /// Gifts waiting to be claimed, as last fetched. ClaimRoutine removes a claimed gift locally
    /// without fetching again.
    /// </summary>
    private readonly List<IGift> _inbox = new List<IGift>();
    /// <summary>
    /// Set and cleared only by RunAlone.
    /// </summary>
    private bool _busy;

    private GiftsPopupView GiftsView
    {
        get { return (GiftsPopupView)View; }
    }

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        CIGQuanoTroServices services = SingletonMonobehaviour<CIGQuanoTroServices>.InstanceIfAvailable;
        bool loggedIn = services != null && services.IsLogedInAndLinked();
        // ShowContent also empties the lists and the invite field, so nothing from an earlier
        // opening stays on screen.
        GiftsView.ShowContent(loggedIn);
        if (!loggedIn)
        {
            GiftsView.ShowMessage(Localization.Key("gifts_login_first"));
            return;
        }

        // Made at every opening, so that they act for the player who is logged in now.
        var playernames = new PlayernameController(services.quanoTroGameId, BuildVersion, MultiplatformManager.Instance.NativeBindings.UniqueID);
        var messages = new MessageController(playernames, services.quanoTroGameId, BuildVersion);
        Storage forever = Storage.Get(StorageLifecycle.Forever);
        // All three controllers share the same name and message controllers, and each gets its own
        // dictionary in persistent storage under a fixed key.
        _cloudStorage = new SSPStorageController(forever.GetDictionary(CloudStorageKey), messages, playernames);
        _gifts = new GiftController(_cloudStorage, messages, playernames, forever.GetDictionary(GiftsStorageKey));
        _friends = new FriendsController(playernames, forever.GetDictionary(FriendsStorageKey));
        // Because RefreshRoutine replaces the inbox only on success, a failed first refresh leaves
        // it empty instead of holding gifts from an earlier opening.
        _inbox.Clear();
        Refresh();
    }

    public void Refresh()
    {
        Run(RefreshRoutine(null));
    }

    public void Invite(string playerName)
    {
        // An empty or null name starts no request.
        if (!string.IsNullOrEmpty(playerName))
        {
            Run(InviteRoutine(playerName));
        }
    }

    private void Claim(IGift gift)
    {
        Run(ClaimRoutine(gift));
    }

    private void SendGift(IFriend friend)
    {
        Run(SendGiftRoutine(friend));
    }

    private void Accept(IFriend friend)
    {
        Run(FriendRoutine(_friends.Accept(friend)));
    }

    private void Block(IFriend friend)
    {
        Run(FriendRoutine(_friends.Block(friend)));
    }

    private void Unblock(string playerName)
    {
        Run(FriendRoutine(_friends.Unblock(playerName)));
    }

    private void Run(IEnumerator routine)
    {
        // While another routine runs, the new one is dropped, not queued. Before a logged-in
        // opening _friends is null, so nothing runs.
        if (_busy || _friends == null)
        {
            return;
        }
        StartCoroutine(RunAlone(routine));
    }

    private IEnumerator RunAlone(IEnumerator routine)
    {
        _busy = true;
        // Yielding the nested enumerator makes Unity run it to its end before the flag is cleared.
        yield return routine;
        _busy = false;
    }

    /// <summary>
    /// Joins the player's cloud storage from the server (the local copy stays when that fails),
    /// fetches the friends, the requests and the gifts, and shows them with the message, or with
    /// a word that no gift waits.
    /// </summary>
    private IEnumerator RefreshRoutine(ILocalizedString message)
    {
        GiftsView.ShowMessage(Localization.Key("social_loading"));
        yield return _cloudStorage.Load();
        // The lists are fetched before the inbox. An error in either shows its message, leaves
        // what is on screen, and stops before the other steps.
        CloudRequest<FriendErrors?> lists = _friends.RefreshLists();
        yield return lists;
        if (lists.Error.HasValue)
        {
            GiftsView.ShowMessage(ErrorText(lists.Error.Value));
            yield break;
        }

        CloudRequest<IList<IGift>, GiftErrors?> inbox = _gifts.Inbox();
        yield return inbox;
        if (inbox.Error.HasValue)
        {
            GiftsView.ShowMessage(ErrorText(inbox.Error.Value));
            yield break;
        }

        _inbox.Clear();
        _inbox.AddRange(inbox.Result);
        ShowLists();
        // Without a message and with gifts waiting, ShowMessage gets null and hides the text.
        GiftsView.ShowMessage(message ?? (_inbox.Count == 0 ? Localization.Key("gifts_none") : null));
    }

    private IEnumerator ClaimRoutine(IGift gift)
    {
        // Only one gift is requested, but the payout loops over the list the server returns.
        CloudRequest<IList<IGift>, MessageErrors?> claim = _gifts.ClaimGifts(new List<IGift> { gift });
        yield return claim;
        if (claim.Error.HasValue)
        {
            GiftsView.ShowMessage(ErrorText(claim.Error.Value));
            yield break;
        }

        CIGGameState gameState = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>();
        foreach (IGift claimed in claim.Result)
        {
            // Each returned gift is paid in its own type and amount; a gift of type Gold with
            // amount 5 earns 5 Gold.
            gameState.EarnCurrencies(new Currencies(claimed.Type, claimed.Amount), this);
        }
        // The requested gift is removed locally whether or not the server returned it, and the
        // message reports that gift's amount.
        _inbox.Remove(gift);
        ShowLists();
        GiftsView.ShowMessage(Localization.Format(Localization.Key("gift_claimed"), Localization.Integer(gift.Amount), Localization.Literal(gift.Type)));
    }

    private IEnumerator SendGiftRoutine(IFriend friend)
    {
        CIGQuanoTroServices services = SingletonMonobehaviour<CIGQuanoTroServices>.Instance;
        // Each sent gift gets a new GUID as its id, the sender's player name, the gold currency
        // and the amount from GiftCurrencyAmount.
        var gift = new Gift(Guid.NewGuid().ToString(), services.GetPlayerName(), CIGGameState.GoldCurrency, _gifts.GiftCurrencyAmount);
        CloudRequest<GiftErrors?> send = _gifts.SendGift(gift, friend);
        yield return send;
        // The lists are redrawn even on error, so each friend's send button follows CanSendGift as
        // it stands now.
        ShowLists();
        GiftsView.ShowMessage(send.Error.HasValue ? ErrorText(send.Error.Value) : Localization.Format(Localization.Key("gift_sent"), Localization.Literal(friend.FriendName)));
    }

    private IEnumerator InviteRoutine(string playerName)
    {
        CloudRequest<FriendErrors?> invite = _friends.Invite(playerName);
        yield return invite;
        if (invite.Error.HasValue)
        {
            GiftsView.ShowMessage(ErrorText(invite.Error.Value));
            yield break;
        }
        // The field is cleared only on success, so a failed name can be corrected and sent again.
        GiftsView.ClearInviteField();
        GiftsView.ShowMessage(Localization.Format(Localization.Key("friend_invited"), Localization.Literal(playerName)));
    }

    /// <summary>
    /// Waits for an accept, block or unblock, then shows the lists as the server has them.
    /// </summary>
    private IEnumerator FriendRoutine(CloudRequest<FriendErrors?> request)
    {
        yield return request;
        if (request.Error.HasValue)
        {
            GiftsView.ShowMessage(ErrorText(request.Error.Value));
            yield break;
        }
        // On success the full refresh runs inside this routine, so the busy flag covers it too.
        yield return RefreshRoutine(null);
    }

    private void ShowLists()
    {
        GiftsView.ClearLists();
        foreach (IGift gift in _inbox)
        {
            GiftsView.AddGift(gift, Claim);
        }
        foreach (IFriend friend in _friends.Friends)
        {
            if (friend != null)
            {
                // Each lambda captures its own loop variable, because foreach variables are per
                // iteration in C# 5 and later.
                GiftsView.AddFriend(friend.FriendName, () => SendGift(friend), _gifts.CanSendGift(friend), () => Block(friend));
            }
        }
        foreach (IFriend request in _friends.Invites)
        {
            GiftsView.AddRequest(request.FriendName, () => Accept(request), () => Block(request));
        }
        foreach (string playerName in _friends.BlockedPlayernames)
        {
            GiftsView.AddBlocked(playerName, () => Unblock(playerName));
        }
    }

    private static ILocalizedString ErrorText(FriendErrors error)
    {
        // Only a few errors get their own text; all others show the "SSP_ERROR" key.
        switch (error)
        {
            case FriendErrors.NoInternet:
                return Localization.Key("no_internet_connection");
            // A lost refresh token gets the same text as not being logged in.
            case FriendErrors.LostRefreshToken:
                return Localization.Key("gifts_login_first");
            default:
                return Localization.Key("SSP_ERROR");
        }
    }

    private static ILocalizedString ErrorText(GiftErrors error)
    {
        switch (error)
        {
            case GiftErrors.NoInternet:
                return Localization.Key("no_internet_connection");
            case GiftErrors.PlayernamesNotLoggedIn:
                return Localization.Key("gifts_login_first");
            case GiftErrors.MaxReached:
                return Localization.Key("gift_limit_reached");
            default:
                return Localization.Key("SSP_ERROR");
        }
    }

    private static ILocalizedString ErrorText(MessageErrors error)
    {
        switch (error)
        {
            case MessageErrors.NoInternet:
                return Localization.Key("no_internet_connection");
            case MessageErrors.PlayernamesNotLoggedIn:
                return Localization.Key("gifts_login_first");
            default:
                return Localization.Key("SSP_ERROR");
        }
    }
}
