using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid of items made from one prefab. Instances are kept in a pool: PushInstances returns the
/// shown ones to it, and Init takes one per item, filling it through the caller's function.
/// </summary>
public class RecyclerGridLayoutGroup : MonoBehaviour
{
    [SerializeField]
    private GameObject _itemPrefab;

    private readonly List<GameObject> _activeInstances = new List<GameObject>();
    private readonly Stack<GameObject> _pool = new Stack<GameObject>();

    /// <summary>
    /// Shows count items. initItem fills an instance for an index and returns false when there is
    /// no item at that index; that instance goes back to the pool.
    /// </summary>
    public void Init(int count, Func<GameObject, int, bool> initItem)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject instance = _pool.Count > 0 ? _pool.Pop() : Instantiate(_itemPrefab, transform);
            instance.SetActive(true);
            instance.transform.SetSiblingIndex(i);

            if (initItem(instance, i))
            {
                _activeInstances.Add(instance);
            }
            else
            {
                instance.SetActive(false);
                _pool.Push(instance);
            }
        }
    }

    public void PushInstances()
    {
        for (int i = 0; i < _activeInstances.Count; i++)
        {
            _activeInstances[i].SetActive(false);
            _pool.Push(_activeInstances[i]);
        }
        _activeInstances.Clear();
    }
}
