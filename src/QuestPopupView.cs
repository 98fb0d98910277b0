/*
 * Shows one of two quest lists in the same container. The daily list comes from
 * CIGDailyQuestManager by index, and the ongoing list from the children of one DependencyTree
 * node, filtered to the active ones. Both paths switch on the matching header and then rebuild the
 * rows through ShowQuests.
 */
using System.Collections.Generic;
using Engine.DependencyTree;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// View of QuestPopupState: one QuestItem row per quest, either the day's daily quests or the
/// active ongoing quests (the children of the goal tree node "quests").
/// </summary>
public class QuestPopupView : PopupBaseView
{
    public const string OngoingQuestsIdentifier = "quests";

    [SerializeField]
    private QuestItem _questItemPrefab;
    [SerializeField]
    private Transform _itemsContainer;
    [SerializeField]
    private GameObject _dailyQuestsHeader;
    [SerializeField]
    private GameObject _ongoingQuestsHeader;

    private readonly List<QuestItem> _items = new List<QuestItem>();

    public void ShowDailyQuests()
    {
        SetHeader(true);

        List<Dependency> quests = new List<Dependency>();
        CIGDailyQuestManager manager = SingletonMonobehaviour<CIGDailyQuestManager>.Instance;
        // Reads indexes 0 to ActiveQuestsAmount - 1, keeping the manager's order.
        for (int i = 0; i < manager.ActiveQuestsAmount; i++)
        {
            quests.Add(manager.GetActiveQuestAt(i));
        }
        ShowQuests(quests);
    }

    public void ShowOngoingQuests()
    {
        SetHeader(false);

        List<Dependency> quests = new List<Dependency>();
        Dependency parent;
        // If the node is missing, the list stays empty, so old rows are still cleared and no new
        // ones are added.
        if (SingletonMonobehaviour<DependencyTree>.Instance.TryGetDependency(OngoingQuestsIdentifier, out parent))
        {
            foreach (Dependency quest in parent.Children)
            {
                if (quest.IsActive)
                {
                    quests.Add(quest);
                }
            }
        }
        ShowQuests(quests);
    }

    private void SetHeader(bool daily)
    {
        // Exactly one header is on at a time.
        _dailyQuestsHeader.SetActive(daily);
        _ongoingQuestsHeader.SetActive(!daily);
    }

    private void ShowQuests(List<Dependency> quests)
    {
        for (int i = 0; i < _items.Count; i++)
        {
            // Detached before Destroy, which only takes effect at frame end, so old and new rows
            // never share the container.
            _items[i].transform.SetParent(null);
            Destroy(_items[i].gameObject);
        }
        _items.Clear();

        for (int i = 0; i < quests.Count; i++)
        {
            QuestItem item = Instantiate(_questItemPrefab, _itemsContainer);
            item.Initialize(quests[i]);
            _items.Add(item);
        }
    }
}
