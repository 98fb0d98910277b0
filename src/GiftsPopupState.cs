/// <summary>
/// The gifts popup of the social menu. Nothing in the game fetches gifts yet, so it only shows
/// its text and closes.
/// </summary>
public class GiftsPopupState : PopupBaseState
{
}
