using IXBERO.Cloud;
using IXBERO.Core;
using LanvoRix;

/// <summary>
/// The global and country leaderboards, read from the QuanoTro services' cache. A row of a player
/// whose island has been uploaded can be visited.
/// </summary>
public class LeaderboardsPopupState : PopupBaseState
{
    private LeaderboardsPopupView LeaderboardsView
    {
        get { return (LeaderboardsPopupView)View; }
    }

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        ShowGlobal();
    }

    public void ShowGlobal()
    {
        Show(false);
    }

    public void ShowCountry()
    {
        Show(true);
    }

    public void Visit(LeaderboardEntry entry)
    {
        ClosePopup(() => SingletonMonobehaviour<WorldMapController>.Instance.SetWorldMapInVisitingMode(entry));
    }

    /// <summary>
    /// The player's own row shows the current level as its primary score.
    /// </summary>
    private void Show(bool country)
    {
        CIGQuanoTroServices services = SingletonMonobehaviour<CIGQuanoTroServices>.InstanceIfAvailable;
        Leaderboard board = null;
        if (services != null)
        {
            int level = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Level;
            board = country ? services.GetCountryLeaderboard(level, 0, 0, 0) : services.GetGlobalLeaderboard(level, 0, 0, 0);
        }

        LeaderboardsView.ShowLeaderboard(board != null ? board.Records : null, country);
    }
}
