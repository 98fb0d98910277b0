/*
 * Popup request that carries a currency reward for ReceiveRewardPopupState.
 */
using LanvoRix;

public class ReceiveRewardPopupRequest : PopupRequest {

	public ReceiveRewardPopupRequest(Currencies reward) : base(typeof(ReceiveRewardPopupState), true) {
		Reward = reward;
	}

	public Currencies Reward { get; private set; }
}
