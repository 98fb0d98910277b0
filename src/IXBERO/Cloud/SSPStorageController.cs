using System.Collections;
using System.Collections.Generic;
using IXBERO.Common;

namespace IXBERO.Cloud
{
    /// <summary>
    /// Hands out the logged-in player's cloud-saved storages, one per key. The local copy of each
    /// is kept in the given dictionary, under the player's uuid and the key, so it outlives the
    /// controller and stays apart from another player's on the same install. Load joins the
    /// server's copies into it, so a second install of the same player holds them too.
    /// </summary>
    public class SSPStorageController : ISSPStorageController
    {
        private readonly Dictionary<string, object> _storage;
        private readonly IMessageController _messageController;
        private readonly IPlayernameController _playernames;
        private readonly Dictionary<string, SSPStorage> _storages = new Dictionary<string, SSPStorage>();

        public SSPStorageController(Dictionary<string, object> storage, IMessageController messageController, IPlayernameController playernameController)
        {
            _storage = storage;
            _messageController = messageController;
            _playernames = playernameController;
        }

        public SSPStorage Get(string storageKey)
        {
            SSPStorage sspStorage;
            if (!_storages.TryGetValue(storageKey, out sspStorage))
            {
                Dictionary<string, object> contents = Child(Child(_storage, _playernames.PlayerUuid), storageKey);
                sspStorage = new SSPStorage(storageKey, contents, _messageController, _playernames);
                _storages[storageKey] = sspStorage;
            }
            return sspStorage;
        }

        /// <summary>
        /// Joins each storage message the player sent itself (one per key, its type being the key)
        /// into the local copy of that key: lists take the items they lack, dictionaries the keys
        /// they lack, and a value held on both sides keeps the install's.
        /// </summary>
        public CloudRequest<MessageErrors?> Load()
        {
            return new CloudRequest<MessageErrors?>(CoLoad());
        }

        private IEnumerator CoLoad()
        {
            var inbox = _messageController.Inbox();
            yield return inbox;
            if (inbox.Error.HasValue)
            {
                yield return YieldFactory.Error(inbox.Error);
                yield break;
            }
            foreach (IReceivedMessage message in inbox.Result)
            {
                if (message.FromAccountUuid == _playernames.PlayerUuid)
                {
                    Join(message.Data, Child(Child(_storage, _playernames.PlayerUuid), message.MessageType));
                }
            }
        }

        private static void Join(IDictionary<string, object> server, Dictionary<string, object> local)
        {
            foreach (KeyValuePair<string, object> pair in server)
            {
                object held;
                if (!local.TryGetValue(pair.Key, out held))
                {
                    local[pair.Key] = pair.Value;
                }
                else if (held is List<object> && pair.Value is List<object>)
                {
                    foreach (object item in (List<object>)pair.Value)
                    {
                        if (!((List<object>)held).Contains(item))
                        {
                            ((List<object>)held).Add(item);
                        }
                    }
                }
                else if (held is Dictionary<string, object> && pair.Value is Dictionary<string, object>)
                {
                    Join((Dictionary<string, object>)pair.Value, (Dictionary<string, object>)held);
                }
            }
        }

        private static Dictionary<string, object> Child(Dictionary<string, object> parent, string key)
        {
            object child;
            if (!parent.TryGetValue(key, out child) || !(child is Dictionary<string, object>))
            {
                child = new Dictionary<string, object>();
                parent[key] = child;
            }
            return (Dictionary<string, object>)child;
        }
    }
}
