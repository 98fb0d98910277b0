using LanvoRix;

/// <summary>
/// Requests the level-up popup for the level reached and its reward.
/// </summary>
public class LevelUpPopupRequest : PopupRequest
{
    public LevelUpPopupRequest(int level, Currencies reward) : base(typeof(LevelUpPopupState), true)
    {
        Level = level;
        Reward = reward;
    }

    public int Level { get; private set; }
    public Currencies Reward { get; private set; }
}
