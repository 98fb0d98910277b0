using System.Collections.Generic;
using CIG.Translation;
using UnityEngine;

/// <summary>
/// View of DailyRewardPopupState: one slot per day of the streak with its reward, today's slot
/// highlighted and earlier days marked as collected.
/// </summary>
public class DailyRewardPopupView : PopupBaseView
{
    [SerializeField]
    private LocalizedText[] _dayRewardLabels;
    [SerializeField]
    private GameObject[] _dayTodayMarks;
    [SerializeField]
    private GameObject[] _dayCollectedMarks;

    public void UpdateView(List<DailyReward> streak, int dayIndex)
    {
        for (int i = 0; i < _dayRewardLabels.Length; i++)
        {
            _dayRewardLabels[i].LocalizedString = i < streak.Count ? Localization.Integer(streak[i].Value) : Localization.EmptyLocalizedString;
            _dayTodayMarks[i].SetActive(i == dayIndex);
            _dayCollectedMarks[i].SetActive(i < dayIndex);
        }
    }

    public void OnCollectClicked()
    {
        ((DailyRewardPopupState)State).Collect();
        PopupState.ClosePopup();
    }

    public void OnCollectDoubleClicked()
    {
        ((DailyRewardPopupState)State).CollectDouble();
        PopupState.ClosePopup();
    }
}
