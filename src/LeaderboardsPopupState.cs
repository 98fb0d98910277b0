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

    private static int Level
    {
        get { return SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Level; }
    }

    /// <summary>
    /// The player's current scores go to the server (when logged in), so that the next refresh of
    /// the boards ranks them.
    /// </summary>
    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        CIGQuanoTroServices services = SingletonMonobehaviour<CIGQuanoTroServices>.InstanceIfAvailable;
        if (services != null)
        {
            services.PostNewHighScores(Level, 0, 0, 0);
        }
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
            board = country ? services.GetCountryLeaderboard(Level, 0, 0, 0) : services.GetGlobalLeaderboard(Level, 0, 0, 0);
        }

        LeaderboardsView.ShowLeaderboard(board != null ? board.Records : null, country);
    }
}
