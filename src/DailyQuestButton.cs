using Engine.DependencyTree;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A HUD button for one active daily quest: the quest's icon and a badge once its reward can be
/// claimed. A click opens the daily quests.
/// </summary>
public class DailyQuestButton : MonoBehaviour
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private GameObject _claimableBadge;

    public void Init(UnityAction click, Dependency quest)
    {
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(click);

        if (quest == null)
        {
            _claimableBadge.SetActive(false);
            return;
        }

        _icon.sprite = QuestSpriteAssetCollection.Instance.GetAsset(quest.SpriteName);
        Dependency level = quest.GetFirstIncompledChild();
        _claimableBadge.SetActive(level != null && level.IsAchieved && !level.RewardClaimed);
    }
}
