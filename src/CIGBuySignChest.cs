/*
 * Chest whose gold can also be granted by a timer: Init keeps the timer, Collect cancels it and
 * subtracts the reward from UnprocessedChestGold, and destruction with the timer still pending
 * cancels it and grants the reward without animation.
 */
using UnityEngine;
using LanvoRix;
using IXBERO.Core;
using Tweening;
using CIG;
using Ease = Tweening.Ease;

public class CIGBuySignChest : Chest {

	private Timer _automaticCollectTimer;

	public void Init(decimal reward, Timer automaticCollectTimer) {
		Init(reward);
		_automaticCollectTimer = automaticCollectTimer;
	}

	/// <summary>
	/// The timer is nulled in Collect, so destroying the chest from AnimationEnd does not grant the
	/// reward a second time.
	/// </summary>
	private void OnDestroy() {
		if (_automaticCollectTimer != null) {
			_automaticCollectTimer.Cancel();
			_automaticCollectTimer = null;

			ObtainReward();
		}
	}

	public override void Collect() {
		if (_automaticCollectTimer != null) {
			_automaticCollectTimer.Cancel();
			_automaticCollectTimer = null;
		}

		if (SingletonMonobehaviour<GameState>.IsAvailable) {
			SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().UnprocessedChestGold -= _reward;
		}

		base.Collect();
	}

	protected override void AnimationEnd() {
		Destroy(gameObject);
	}
}
