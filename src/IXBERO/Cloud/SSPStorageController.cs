using System.Collections.Generic;

namespace IXBERO.Cloud
{
    /// <summary>
    /// Hands out the logged-in player's cloud-saved storages, one per key. The local copy of each
    /// is kept in the given dictionary, under the player's uuid and the key, so it outlives the
    /// controller and stays apart from another player's on the same install.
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
