/// <summary>
/// Game moments that may make a rating request worth showing (see CIGInterestingEventFlagging).
/// </summary>
public enum CIGInterestingRatingTriggerEventType
{
    SpendCurrencies,
    IAPPurchase,
    LevelUp,
    OpenNewIsland,
    FoundTreasure,
    ClaimedAchievementAward
}
