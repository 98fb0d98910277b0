using System.Collections.Generic;
using IXBERO.Storage;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Keeps the state of the components on its GameObject in storage, as one record
    /// Storage.Get(StorageLifecycle).Root[StorageKey]. The components take part through the
    /// messages OnSerialize(Dictionary&lt;string, object&gt;), OnDeserialize(Dictionary&lt;string, object&gt;)
    /// and OnDeserialized(), which may be non-public.
    /// </summary>
    public class Serializing : MonoBehaviour
    {
        [SerializeField]
        private string _storageKey;

        [SerializeField]
        private StorageLifecycle _storageLifecycle = StorageLifecycle.Game;

        /// <summary>
        /// Set once the record has been read or written, so Start does not load it again.
        /// </summary>
        private bool _loadedOrSaved;

        public string StorageKey
        {
            get { return _storageKey; }
            set { _storageKey = value; }
        }

        public StorageLifecycle StorageLifecycle
        {
            get { return _storageLifecycle; }
            set { _storageLifecycle = value; }
        }

        /// <summary>
        /// Start runs after every Awake of the scene, so the components are set up when they get
        /// their stored state. An object whose key is set (in the scene, or by its builder before
        /// its first frame) loads here, unless Deserialize or Serialize already ran; the Grid
        /// loads its tiles itself.
        /// </summary>
        private void Start()
        {
            if (!_loadedOrSaved && !string.IsNullOrEmpty(_storageKey))
            {
                Deserialize();
            }
        }

        /// <summary>
        /// Sends OnSerialize with the stored record, which the components update in place.
        /// </summary>
        public void Serialize()
        {
            if (string.IsNullOrEmpty(_storageKey))
            {
                Debug.LogWarning(string.Format("Serializing on {0} has no storage key; nothing is saved.", gameObject.name));
                return;
            }

            _loadedOrSaved = true;
            Dictionary<string, object> values = Storage.Get(_storageLifecycle).GetDictionary(_storageKey);
            gameObject.SendMessage("OnSerialize", values, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Sends OnDeserialize with a copy of the stored record (empty when there is none), then
        /// OnDeserialized.
        /// </summary>
        public void Deserialize()
        {
            if (string.IsNullOrEmpty(_storageKey))
            {
                Debug.LogWarning(string.Format("Serializing on {0} has no storage key; nothing is loaded.", gameObject.name));
                return;
            }

            _loadedOrSaved = true;
            object record;
            Dictionary<string, object> values;
            if (Storage.Get(_storageLifecycle).Root.TryGetValue(_storageKey, out record) && record is Dictionary<string, object>)
            {
                // A copy, so a component that saves while loading does not change the dictionary
                // being read.
                values = new Dictionary<string, object>((Dictionary<string, object>)record);
            }
            else
            {
                values = new Dictionary<string, object>();
            }

            gameObject.SendMessage("OnDeserialize", values, SendMessageOptions.DontRequireReceiver);
            gameObject.SendMessage("OnDeserialized", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Removes the stored record.
        /// </summary>
        public void Delete()
        {
            if (!string.IsNullOrEmpty(_storageKey))
            {
                Storage.Get(_storageLifecycle).Root.Remove(_storageKey);
            }
        }

        /// <summary>
        /// Moves the stored record to the new key and uses that key from now on.
        /// </summary>
        public void Rename(string storageKey)
        {
            if (storageKey == _storageKey)
            {
                return;
            }

            Dictionary<string, object> root = Storage.Get(_storageLifecycle).Root;
            object record;
            if (!string.IsNullOrEmpty(_storageKey) && root.TryGetValue(_storageKey, out record))
            {
                root.Remove(_storageKey);
                root[storageKey] = record;
            }
            else
            {
                root.Remove(storageKey);
            }

            _storageKey = storageKey;
        }
    }
}
