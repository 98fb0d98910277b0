/// <summary>
/// Popup state that shows the requested currency reward in its view when opened, and records a
/// "MoneyReceived" screen view each time the state is entered.
/// </summary>
public class ReceiveRewardPopupState : PopupBaseState 
{
    public ReceiveRewardPopupState() {}

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        ReceiveRewardPopupRequest parsedRequest = (ReceiveRewardPopupRequest)request;
        ((ReceiveRewardPopupView)View).SetCurrencyReward(parsedRequest.Reward);
    }

    public override void Enter(State oldState)
    {
        base.Enter(oldState);

        LanvoRix.Singleton<LanvoRix.Tracking.Trackers>.Instance.Track(new LanvoRix.Tracking.ScreenView("MoneyReceived"));
    }
}
