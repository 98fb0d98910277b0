/// <summary>
/// Requests the leaderboards popup from the HUD.
/// </summary>
public class LeaderboardsPopupRequest : PopupRequest
{
    public LeaderboardsPopupRequest() : base(typeof(LeaderboardsPopupState), true) { }
}
