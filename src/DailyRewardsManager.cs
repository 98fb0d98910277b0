using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;

/// <summary>
/// Offers one daily reward a day from the streaks of DailyRewardsProperties, once the player has
/// reached its minimum level. Each collected day moves on to the next reward of the streak; a
/// finished streak moves on to the next streak, and a missed day starts the streak over.
/// Stored in the Game storage under "DailyRewardsManager".
/// </summary>
public sealed class DailyRewardsManager : SingletonMonobehaviour<DailyRewardsManager>
{
    private const string StorageKey = "DailyRewardsManager";
    private const string LastCollectedDayKey = "LastCollectedDay";
    private const string StreakIndexKey = "StreakIndex";
    private const string DayIndexKey = "DayIndex";

    private Dictionary<string, object> _state;
    private Daily.Day _offeredDay;

    protected override void Awake()
    {
        base.Awake();
        _state = Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey);
    }

    private void Start()
    {
        Singleton<Daily>.Instance.CurrentDayChanged += OnCurrentDayChanged;
        OfferRewardIfDue();
    }

    protected override void OnDestroy()
    {
        if (Singleton<Daily>.IsAvailable)
        {
            Singleton<Daily>.Instance.CurrentDayChanged -= OnCurrentDayChanged;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Pays today's reward.
    /// </summary>
    public void Collect()
    {
        DailyReward reward = TodaysReward();
        if (reward != null)
        {
            reward.CollectReward();
        }
    }

    /// <summary>
    /// Pays today's reward twice (after a watched video).
    /// </summary>
    public void CollectX2()
    {
        DailyReward reward = TodaysReward();
        if (reward != null)
        {
            reward.CollectRewardX2();
        }
    }

    /// <summary>
    /// Today's reward, marked as collected; null if it was collected already.
    /// </summary>
    private DailyReward TodaysReward()
    {
        Daily.Day today = Singleton<Daily>.Instance.CurrentDay;
        if (today.Equals(_state.Get(LastCollectedDayKey, null)))
        {
            return null;
        }

        UpdateStreak(today);
        int streakIndex = (int)_state.Get(StreakIndexKey, 0);
        int dayIndex = (int)_state.Get(DayIndexKey, 0);
        DailyReward reward = DailyRewardsProperties.Instance.GetStreak(streakIndex)[dayIndex];

        _state[DayIndexKey] = dayIndex + 1;
        _state[LastCollectedDayKey] = today;
        return reward;
    }

    private void OnCurrentDayChanged(Daily.Day previousDay, Daily.Day newDay)
    {
        OfferRewardIfDue();
    }

    private void OfferRewardIfDue()
    {
        Daily.Day today = Singleton<Daily>.Instance.CurrentDay;
        if (today.Equals(_offeredDay) || today.Equals(_state.Get(LastCollectedDayKey, null)))
        {
            return;
        }
        if (!SingletonMonobehaviour<GameState>.IsAvailable || !DailyRewardsProperties.IsAvailable || !PopupManager.IsAvailable)
        {
            return;
        }
        if (SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Level < DailyRewardsProperties.Instance.MinimumLevel)
        {
            return;
        }

        UpdateStreak(today);
        int streakIndex = (int)_state.Get(StreakIndexKey, 0);
        int dayIndex = (int)_state.Get(DayIndexKey, 0);
        _offeredDay = today;
        PopupManager.Instance.RequestPopup(new DailyRewardPopupRequest(DailyRewardsProperties.Instance.GetStreak(streakIndex), dayIndex));
    }

    /// <summary>
    /// Starts the streak over after a missed day, and moves on to the next streak when the
    /// current one has been collected in full.
    /// </summary>
    private void UpdateStreak(Daily.Day today)
    {
        Daily.Day lastCollected = _state.Get(LastCollectedDayKey, null) as Daily.Day;
        int streakIndex = (int)_state.Get(StreakIndexKey, 0);
        int dayIndex = (int)_state.Get(DayIndexKey, 0);

        if (lastCollected != null && (today.UtcDate - lastCollected.UtcDate).TotalDays > 1)
        {
            dayIndex = 0;
        }
        if (dayIndex >= DailyRewardsProperties.Instance.GetStreak(streakIndex).Count)
        {
            streakIndex++;
            dayIndex = 0;
        }

        _state[StreakIndexKey] = streakIndex;
        _state[DayIndexKey] = dayIndex;
    }
}
