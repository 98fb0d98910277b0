using System;

using LanvoRix;
using LanvoRix.Tracking;

using UnityEngine;

/// <summary>
/// Speedup popup state.
/// </summary>
public class SpeedupPopupState : PopupBaseState
{
	private Currencies _cost = default(Currencies);
	private CIGGameState _gameState = null;

	/// <summary>
	/// Called when finishing awakening. (async)
	/// </summary>
	public override void Init()
	{
		base.Init();

		_gameState = GameState.InstanceAs<CIGGameState>();
	}

	/// <summary>
	/// Enter state.
	/// </summary>
	/// <param name="oldState"> The state leaving </param>
	public override void Enter(State oldState)
	{
		base.Enter(oldState);

		// Calculate cost before entering view animation
		_cost = CityIsland.GetTotalSpeedupCost();

		//if cost is zero dont show the popup since there is nothing to spped up
		if (_cost.IsEmpty())
		{
			ClosePopup();
		}
		else
		{
			((SpeedupPopupView)View).UpdateInfo(_cost.GetValue("Gold").ToString());
		}


	}

	/// <summary>
	/// Run when the popup will be openened.
	/// </summary>
	/// <param name="request"> The popup request passsed when the popup was requested </param>
	public override void OpenPopup(PopupRequest request)
	{
		base.OpenPopup(request);

		Singleton<Trackers>.Instance.Track(new ScreenView("Speedup"));
	}

	/// <summary>
	/// Confirm speedup
	/// </summary>
	public void Confirm()
	{
		// Try to speed up
		_gameState.SpendCurrencies(_cost,
			(success, spent) =>
			{
				if (success)
				{
					// Tracks the gold spent, cast to int.
					Singleton<Trackers>.Instance.Track(new MinGold("Timewarp", (int)_cost.GetValue("Gold"), "0:00"));

					// Speed up and close popup
					CityIsland.SpeedupAllBuildings();

					// Hide speed-up button
					HUDState hud = UnityEngine.Object.FindObjectOfType<HUDState>();
					// Assumes a HUDState exists in the scene; FindObjectOfType returns null
					// otherwise and this throws.
					hud.HideSpeedupButton();

					ClosePopup();
				}
			});
	}

	/// <summary>
	/// Cancel speedup.
	/// </summary>
	public void Cancel()
	{
		ClosePopup();
	}
}
