/*
 * Instantiates a list of manager prefabs at most once per scene name. The record is a static
 * dictionary, so it outlives scene loads and is shared by every instance of this component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CIGPersistentManagers : MonoBehaviour
{
    private static Dictionary<string, bool> _persistentManagerPrefabsLoaded =
        new Dictionary<string, bool>();

    [SerializeField]
    public GameObject[] _persistentManagerPrefabs;

    [SerializeField]
    private string _currentSceneName;

    private void Awake()
    {
        // This only logs, and execution continues.
        if (string.IsNullOrEmpty(_currentSceneName))
        {
            Debug.LogError("[CIGPersistentManagers] Please define the current scene name!");
        }

        // After a scene name has been marked true, a later Awake with the same name skips
        // instantiation entirely.
        if (_persistentManagerPrefabs != null &&
            !_persistentManagerPrefabsLoaded.ContainsKey(_currentSceneName) ||
            !_persistentManagerPrefabsLoaded[_currentSceneName])
        {
            for (int i = 0, e = _persistentManagerPrefabs.Length; i < e; ++i)
            {
                GameObject prefab = _persistentManagerPrefabs[i];
                if (prefab != null)
                {
                    UnityEngine.Object go = Instantiate(prefab);
                    // Copying the prefab name removes the "(Clone)" suffix that Unity adds to
                    // instantiated objects.
                    go.name = prefab.name;
                }
                else
                {
                    Debug.LogWarning("Null prefab in CIGFirst");
                }
            }

            // Marked only after the loop, and null entries do not stop the name from being marked
            // as loaded.
            _persistentManagerPrefabsLoaded[_currentSceneName] = true;
        }
    }
}
