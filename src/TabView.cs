using UnityEngine;

/// <summary>
/// A row of tabs, each with a selected look. A click on a tab (OnTabClicked with its index) makes
/// it the active tab and raises TabIndexChangedEvent.
/// </summary>
public class TabView : MonoBehaviour
{
    public delegate void TabIndexChangedEventHandler(int oldIndex, int newIndex);

    public event TabIndexChangedEventHandler TabIndexChangedEvent;

    [SerializeField]
    private GameObject[] _selectedTabs;

    private int _activeTabIndex;

    /// <summary>
    /// Setting a different index updates the tabs' looks and raises TabIndexChangedEvent.
    /// </summary>
    public int ActiveTabIndex
    {
        get { return _activeTabIndex; }
        set
        {
            int oldIndex = _activeTabIndex;
            _activeTabIndex = value;
            UpdateTabs();

            if (oldIndex != value && TabIndexChangedEvent != null)
            {
                TabIndexChangedEvent(oldIndex, value);
            }
        }
    }

    public void OnTabClicked(int index)
    {
        ActiveTabIndex = index;
    }

    private void UpdateTabs()
    {
        for (int i = 0; i < _selectedTabs.Length; i++)
        {
            _selectedTabs[i].SetActive(i == _activeTabIndex);
        }
    }
}
