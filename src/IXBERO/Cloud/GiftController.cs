/*
 * Reads, claims and sends gifts that travel as messages of type "Gift". Claimed gift ids and
 * sent-gift timestamps live in an SSP storage fetched by a fixed key. Sent timestamps are also
 * mirrored into a dictionary the caller supplies, and sending is limited in both records. Public
 * request methods wrap private iterator coroutines in CloudRequest objects; each coroutine yields
 * inner requests and then a YieldError or YieldResult. Claiming marks ids in storage before
 * pushing it to the server, and removes them again if the push fails.
 */
using System;
using IXBERO.Cloud.Extensions;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Storage;
using UnityEngine;
using System.Globalization;

namespace IXBERO.Cloud {
    public class GiftController {

        //List of gifts
        List<IGift> _gifts = new List<IGift>();

        /// <summary>
        /// Both values are 5 until SetGiftVariables replaces them; _giftSendLimit caps the entries
        /// in each sent-gift dictionary.
        /// </summary>
        long _giftCurrencyAmount = 5;
        long _giftSendLimit = 5;

        SSPStorage _sspStorage;
        ISSPStorageController _storageController;
        IMessageController _messageController;
        IPlayernameController _playernameController;
        Dictionary<string, object> _playerIndependentStorage;

        const string GiftController_SSPStorageKey = "SSP_Gift_Storage";
        const string SSP_Gift_ClaimedGiftsKey = "Claimed_Gifts";

        const string Sent_Gifts_Key = "Sent_Gifts";

        public const string Gift_MessageType = "Gift";

        const int ExpireSentGiftsHours = 24;

        const string PlayerIndependentSendGifts_Key = "PlayerIndependentSendGifts";

        public GiftController (
            ISSPStorageController storageController,
            IMessageController messageController,
            IPlayernameController playernameController,
            Dictionary<string, object> playerIndependentStorage) {
            _storageController = storageController;
            _messageController = messageController;
            _playernameController = playernameController;
            _playerIndependentStorage = playerIndependentStorage;
        }

        /// <summary>
        /// Fetches the storage once and caches it in _sspStorage; later reads, and CoClaimGifts,
        /// use that cached object.
        /// </summary>
        IDictionary<string, object> CurrentStorage {
            get {
                if (_sspStorage == null) {
                    _sspStorage = _storageController.Get (GiftController_SSPStorageKey);
                }
                return _sspStorage.Contents;
            }
        }

        /// <summary>
        /// Claimed gift ids, stored as objects. Contains still matches them by string value,
        /// because object.Equals dispatches to the string override.
        /// </summary>
        List<object> ClaimedGifts {
            get {
                // A missing entry, or one holding another type, is replaced by an empty list, and
                // whatever was there is discarded.
                if (!CurrentStorage.ContainsKey (SSP_Gift_ClaimedGiftsKey) ||
                    !(CurrentStorage[SSP_Gift_ClaimedGiftsKey] is List<object>)) {
                    CurrentStorage[SSP_Gift_ClaimedGiftsKey] = new List<object>();
                }
                return (List<object>)CurrentStorage[SSP_Gift_ClaimedGiftsKey];
            }
            set {
                CurrentStorage[SSP_Gift_ClaimedGiftsKey] = value;
            }
        }

        /// <summary>
        /// Sent-gift record kept in the caller's dictionary rather than the SSP storage, with the
        /// same layout as SentGifts: account id to timestamp. A value of the wrong type is likewise
        /// reset to empty.
        /// </summary>
        Dictionary<string, object> PlayerIndependentSentGifts {
            get {
                if (!_playerIndependentStorage.ContainsKey (PlayerIndependentSendGifts_Key) ||
                    !(_playerIndependentStorage[PlayerIndependentSendGifts_Key] is Dictionary<string, object>)) {
                    _playerIndependentStorage[PlayerIndependentSendGifts_Key] = new Dictionary<string, object>();
                }
                return (Dictionary<string, object>)_playerIndependentStorage[PlayerIndependentSendGifts_Key];
            }
            set {
                _playerIndependentStorage[PlayerIndependentSendGifts_Key] = value;
            }
        }

        /// <summary>
        /// Both dictionaries get the same UTC timestamp, in the format RemoveOldSentGifts parses.
        /// Dictionary.Add throws if the account id is already a key. CoSendGift calls this only
        /// after CanSendGift has rejected friends already present in either dictionary.
        /// </summary>
        void AddSentGift (IFriend friend) {
            var date = DateTime.UtcNow.ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
            SentGifts.Add (friend.AccountUuid, date);
            PlayerIndependentSentGifts.Add (friend.AccountUuid, date);
        }

        Dictionary<string, object> SentGifts {
            get {
                if (!CurrentStorage.ContainsKey (Sent_Gifts_Key) ||
                    !(CurrentStorage[Sent_Gifts_Key] is Dictionary<string, object>)) {
                    CurrentStorage[Sent_Gifts_Key] = new Dictionary<string, object>();
                }
                return (Dictionary<string, object>)CurrentStorage[Sent_Gifts_Key];
            }
            set {
                CurrentStorage[Sent_Gifts_Key] = value;
            }
        }

        public long GiftCurrencyAmount {
            get {
                return _giftCurrencyAmount;
            }
        }

        public List<IGift> Gifts {
            get {
                return _gifts;
            }
        }

        public void SetGiftVariables(long currencyAmount, long sendLimit) {
            _giftCurrencyAmount = currencyAmount;
            _giftSendLimit = sendLimit;
        }

        public CloudRequest<IList<IGift>, GiftErrors?> Inbox () {
            return new CloudRequest<IList<IGift>, GiftErrors?> (CoInbox ());
        }

        public CloudRequest<GiftErrors?> RefreshOutbox () {
            return new CloudRequest<GiftErrors?> (CoRefreshOutbox ());
        }

        /// <summary>
        /// Ids are marked as claimed in storage at once, before any server call, and each id is
        /// checked as it is added. For ids [a, b, a] with a already claimed, only b is claimed.
        /// With nothing new, an empty result is returned without contacting the server.
        /// </summary>
        public CloudRequest<IList<IGift>, MessageErrors?> ClaimGifts (IList<IGift> allGifts) {
            var newlyClaimedGifts = new List<IGift> ();
            foreach (IGift gift in allGifts) {
                if (!ClaimedGifts.Contains(gift.GiftId)) {
                    newlyClaimedGifts.Add(gift);
                    ClaimedGifts.Add (gift.GiftId);
                }
            }
            if(newlyClaimedGifts.Count>0){
                return new CloudRequest<IList<IGift>, MessageErrors?> (CoClaimGifts(newlyClaimedGifts));
            }else{
                return new CloudRequest<IList<IGift>, MessageErrors?> (DontCoClaimGifts());
            }
        }

        public CloudRequest<GiftErrors?> SendGift(IGift gift, IFriend friend) {
            return new CloudRequest<GiftErrors?> (CoSendGift (gift, friend));
        }

        /// <summary>
        /// Entries 24 hours old or more are pruned first. Sending is then refused when either
        /// dictionary has reached the limit or already holds this friend. With a limit of 5, five
        /// entries in PlayerIndependentSentGifts block sending even if SentGifts is empty.
        /// </summary>
        public bool CanSendGift(IFriend friend) {
            RemoveOldSentGifts();
            if (SentGifts.Count >= _giftSendLimit || PlayerIndependentSentGifts.Count >= _giftSendLimit) {
                return false;
            }
            if (SentGifts.ContainsKey(friend.AccountUuid) || PlayerIndependentSentGifts.ContainsKey(friend.AccountUuid)) {
                return false;
            }
            return true;
        }

        IEnumerator CoSendGift(IGift gift, IFriend friend) {
            // The storage is pushed to the server before the limits are checked. A failure here
            // stops the send and passes the refresh error through unchanged.
            var request = RefreshOutbox();
            yield return request;
            if (request.Error != null) {
                yield return new YieldError<GiftErrors?> (request.Error);
                yield break;
            }

            // Both the count limit and an already-gifted friend are reported as
            // GiftErrors.MaxReached.
            if (!CanSendGift(friend)) {
                yield return new YieldError<GiftErrors?>(GiftErrors.MaxReached);
                yield break;
            }

            // The gift's dictionary form becomes the message data, addressed to the friend's
            // account id. CoInbox rebuilds a Gift from that data when gift messages are read.
            var msgRequest = _messageController.SendMessage(new Message(friend.AccountUuid, Gift_MessageType, gift.ToStorage()));
            yield return msgRequest;
            if (msgRequest.Error != null) {
                yield return new YieldError<GiftErrors?> (MapErrorType (msgRequest.Error.Value));
                yield break;
            }
            // The send is recorded only after the message succeeds, so a failed send does not
            // count against the limit.
            AddSentGift(friend);
        }

        /// <summary>
        /// Each timestamp is parsed with the format AddSentGift writes, and a value that is not
        /// such a string makes ParseExact throw. An entry from 10:00 UTC yesterday is exactly 24.0
        /// hours old at 10:00 today, so it is removed.
        /// </summary>
        void RemoveOldSentGifts() {
            SentGifts.RemoveAll((kvp)=>{
                var date = DateTime.ParseExact(kvp.Value as string, "MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
                return (DateTime.UtcNow - date).TotalHours >= ExpireSentGiftsHours;
            });
            PlayerIndependentSentGifts.RemoveAll((kvp)=>{
                var date = DateTime.ParseExact(kvp.Value as string, "MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
                return (DateTime.UtcNow - date).TotalHours >= ExpireSentGiftsHours;
            });
        }

        IEnumerator CoInbox () {
            var request = _messageController.Inbox(Gift_MessageType);
            yield return request;
            if(request.Error!=null){
                yield return new YieldError<GiftErrors?>(MapErrorType(request.Error.Value));
                yield break;
            }
            // The list is cleared only after the fetch succeeds, so on error Gifts keeps its
            // previous contents.
            Gifts.Clear();
            foreach(IReceivedMessage msg in request.Result){
                // FromStorage overwrites the -1 amount, using 0 when the amount key is missing.
                Gift newGift = new Gift(string.Empty, string.Empty, string.Empty, -1);
                newGift.FromStorage(msg.Data);
                // Skips gifts already claimed and messages sent from this install's own uuid.
                if(ClaimedGifts.Contains(newGift.GiftId)){
                    continue;
                }
                if (msg.FromInstallUuid == _playernameController.InstallUuid)
                {
                    continue;
                }
                Gifts.Add(newGift);
            }

            yield return new YieldResult<IList<IGift>>(Gifts);
        }

        IEnumerator CoRefreshOutbox() {
            var request = _storageController.Get (GiftController_SSPStorageKey).TrySendToServer();
            yield return request;
            if(request.Error!=null){
                yield return new YieldError<GiftErrors?>(MapErrorType(request.Error.Value));
                yield break;
            }
        }

        IEnumerator DontCoClaimGifts() {
            yield return new YieldResult<IList<IGift>> (new List<IGift>());
        }
        

        /// <summary>
        /// The errors and outcomes we're interested in (success vs fail)are in user profile. So a ws call needs to track them
        /// </summary>
        IEnumerator CoClaimGifts (List<IGift> newlyClaimedGifts) {
            // _sspStorage is already loaded here, because ClaimGifts read ClaimedGifts through
            // CurrentStorage before starting this coroutine.
            var innerRequest = _sspStorage.TrySendToServer();
            yield return innerRequest;
            if (innerRequest.Error.HasValue){
                // If the push fails, each id claimed by this call is removed again, so those gifts
                // can be claimed later. The error is always reported as GeneralError.
                ClaimedGifts.RemoveAll(
                    element => {
                        return newlyClaimedGifts.Find(
                            giftEl => {
                                return giftEl.GiftId == (string)element;
                            }
                        )!=null;
                    }
                );
                yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
                yield break;
            }
            yield return new YieldResult<IList<IGift>> (newlyClaimedGifts);
        }

        /// <summary>
        /// The errors and outcomes we're interested in (success vs fail)are in user profile. So a ws call needs to track them
        /// </summary>
        IEnumerator CoClaimGift (IGift gift) {
            if(ClaimedGifts.Contains(gift.GiftId)){
                //Already claimed
                yield return new YieldError<GiftErrors?> (GiftErrors.AlreadyClaimed);
                yield break;
            }
            ClaimedGifts.Add(gift.GiftId);
            var request = _sspStorage.TrySendToServer();
            yield return request;
            if(request.Error!=null){
                ClaimedGifts.Remove(gift.GiftId);
                yield return new YieldError<GiftErrors?> (GiftErrors.GeneralError);
                yield break;
            }
        }

        /// <summary>
        /// Any value without a case of its own maps to GeneralError.
        /// </summary>
        GiftErrors MapErrorType(MessageErrors input) {
            switch(input){
            case MessageErrors.ConcurrencyError:
                return GiftErrors.ConcurrencyError;
            case MessageErrors.GeneralError:
                return GiftErrors.GeneralError;
            case MessageErrors.NoInternet:
                return GiftErrors.NoInternet;
            case MessageErrors.PlayernamesNotLoggedIn:
                return GiftErrors.PlayernamesNotLoggedIn;
            default:
                return GiftErrors.GeneralError;
            }
        }
    }
}
