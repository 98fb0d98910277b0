/*
 * Pools GameObjects per prefab, keyed by the prefab name in lower case. Prefabs come from a
 * serialized list that CollectPrefabs registers once, on Awake or on the first lookup, or from
 * direct Register calls. GetOrCreate reuses the most recently returned inactive instance or
 * instantiates a new one. ReturnToStore deactivates an instance and pools it again, finding its
 * store by the object's name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix
{
    public sealed class GameObjectManager : IXBERO.Core.SingletonMonobehaviour<GameObjectManager>
    {
        [SerializeField]
        List<GameObject> _additionalPrefabs;

        Dictionary<string, GameObjectStore> stores = new Dictionary<string, GameObjectStore>();

        /// <summary>
        /// Set once the list has been registered; entries added to _additionalPrefabs afterwards
        /// are not registered unless Register is called.
        /// </summary>
        bool prefabsCollected;


        protected override void Awake()
        {
            base.Awake();
            // Returns early when the singleton base marks this as not the valid instance, so a
            // duplicate manager registers nothing.
            if (!_isValidNewInstance)
            {
                return;
            }
            CollectPrefabs();
        }

        public void Register(GameObject prefab)
        {
            // Names compare in lower case, so "Tree" and "tree" count as the same prefab and the
            // second is rejected.
            if (stores.ContainsKey(prefab.name.ToLower()))
            {
                Debug.LogError(string.Format("Prefab with name {0} registered more than once.", prefab.name));
                return;
            }

            var store = new GameObjectStore(prefab);
            stores.Add(prefab.name.ToLower(), store);
        }

        public void ReturnToStore(GameObject obj)
        {
            CollectPrefabs();

            // Lookup uses the instance's current name, so an object renamed after creation is
            // destroyed instead of pooled.
            if (!stores.ContainsKey(obj.name.ToLower()))
            {
                Debug.LogError(string.Format("Object {0} disabled which is not registered, object will be destroyed instead.", obj.name));
                Object.Destroy(obj);
                return;
            }

            obj.SetActive(false);
            stores[obj.name.ToLower()].objects.Add(obj);
        }

        public GameObject GetOrCreate(string name)
        {
            CollectPrefabs();

            name = name.ToLower();
            if (!stores.ContainsKey(name))
            {
                Debug.LogError(string.Format("Prefab with name {0} NOT registered.", name));
                return null;
            }

            var store = stores[name];
            if (store.objects.Count > 0)
            {
                // Takes from the end of the list, which makes reuse last-in first-out and avoids
                // shifting elements.
                var obj = store.objects[store.objects.Count - 1];
                store.objects.RemoveAt(store.objects.Count - 1);
                obj.SetActive(true);
                return obj;
            }

            // Create a new object from the prefab.
            var go = Object.Instantiate<GameObject>(store.prefab);
            // Renaming to the prefab name drops Unity's "(Clone)" suffix so ReturnToStore can find
            // the matching store.
            go.name = store.prefab.name;
            return go;
        }

        public bool HavePrefabWithName(string name)
        {
            CollectPrefabs();

            return stores.ContainsKey(name.ToLower());
        }

        public GameObject GetPrefabWithName(string name)
        {
            CollectPrefabs();

            name = name.ToLower();
            if (stores.ContainsKey(name))
            {
                return stores[name].prefab;
            }
            return null;
        }

        /// <summary>
        /// Adds a prefab to the additional prefabs list (if not already added).
        /// </summary>
        /// <returns><c>true</c>, if new prefab was added, <c>false</c> if it already existed.</returns>
        /// <param name="newPrefab">The prefab to add.</param>
        public bool AddAdditionalPrefab(GameObject newPrefab)
        {
         
            if (!_additionalPrefabs.Contains(newPrefab))
            {
                _additionalPrefabs.Add(newPrefab);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Attempts to remove all empty prefabs.
        /// </summary>
        /// <returns><c>true</c> if one or more empty entries were removed, <c>false</c> otherwise.</returns>
        public bool RemoveEmptyPrefabs()
        {
            var r = false;
            // Walks backwards so RemoveAt does not shift entries not yet visited; Unity's null
            // check also matches destroyed or missing references.
            for (int i = _additionalPrefabs.Count - 1; i >= 0; i--)
            {
                if (_additionalPrefabs[i] == null)
                {
                    _additionalPrefabs.RemoveAt(i);
                    r = true;
                }
            }
            return r;
        }

        public List<GameObject> AdditionalPrefabs
        {
            get
            {
                return _additionalPrefabs;
            }
        }

        void CollectPrefabs()
        {
            if (prefabsCollected)
            {
                return;
            }

            if (_additionalPrefabs != null)
            {
                var n = _additionalPrefabs.Count;
                for (int i = 0; i < n; i++)
                {
                    if (_additionalPrefabs[i] != null)
                    {
                        // Null slots are skipped; a repeated name in the list is logged and
                        // ignored by Register.
                        Register(_additionalPrefabs[i]);
                    }
                }
            }

            prefabsCollected = true;
        }
    }
}
