/*
 * Carries a reward streak and a day index to DailyRewardPopupState, which hands both to its view
 * when the popup opens.
 */
using System.Collections.Generic;

public class DailyRewardPopupRequest : PopupRequest
{
    public DailyRewardPopupRequest(List<DailyReward> streak, int dayIndex) : base(typeof(DailyRewardPopupState), true)
    {
        Streak = streak;
        DayIndex = dayIndex;
    }

    public List<DailyReward> Streak { get; private set; }
    public int DayIndex { get; private set; }
}
