/// <summary>
/// What the HUD is showing: the player's own city or another player's island.
/// </summary>
public enum HUDViewState
{
    Normal,
    Visiting
}
