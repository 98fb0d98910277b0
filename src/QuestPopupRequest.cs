/// <summary>
/// Requests the quest popup, listing either the daily quests or the ongoing ones.
/// </summary>
public class QuestPopupRequest : PopupRequest
{
    public QuestPopupRequest(bool openDailyQuests) : base(typeof(QuestPopupState), true)
    {
        OpenDailyQuests = openDailyQuests;
    }

    public bool OpenDailyQuests { get; private set; }
}
