/*
 * Base chest that plays an entry animation, waits for a click, then grants gold and plays open,
 * close and exit animations. Awake starts the entry coroutine at once, and clicks are ignored
 * until it finishes. Init must be called to set the reward and subscribe to clicks. Collect grants
 * the reward, shows a gold pling and starts the open sequence, which ends by calling the
 * subclass's AnimationEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanvoRix;
using CIG;
using CIG.Translation;
using IXBERO.Core;
using Tweening;
using CIGEnums;
using Ease = Tweening.Ease;

public abstract class Chest : MonoBehaviour {

	[SerializeField] private PlingManager _plingManager;
	[SerializeField] private CurrencyAnimationSource _currencyAnimationSource;
	[SerializeField] private Clickable _clickable;
	[SerializeField] private SpriteRenderer[] _chestRenderers;
	[SerializeField] private SpriteRenderer _rendererOrderToCopy;
	[SerializeField] private Tweener _enterTweener;
	[SerializeField] private AnimatedSprite _enterAnimatedSprite;
	[SerializeField] private GameObject _idleObject;
	[SerializeField] private AnimatedSprite _openAnimatedSprite;
	[SerializeField] private GameObject _coinParticles;
	[SerializeField] private AnimatedSprite _closeAnimatedSprite;
	[SerializeField] private Tweener _exitTweener;
	[SerializeField] private AnimatedSprite _exitAnimatedSprite;

	protected decimal _reward;
	/// <summary>
	/// Non-null while the entry animation runs; OnClick uses it to block collection until the chest
	/// has landed.
	/// </summary>
	private IEnumerator _enterAnimationRoutine;

	protected abstract void AnimationEnd();

	protected virtual void Awake() {
		_currencyAnimationSource.Init(this);

		StartCoroutine(_enterAnimationRoutine = EnterAnimationRoutine());
	}

	/// <summary>
	/// Without this call the chest never reacts to clicks and its reward stays zero.
	/// </summary>
	protected void Init(decimal reward) {
		_reward = reward;
		_clickable.OnClickEvent += OnClick;
	}

	private void OnDestroy() {
		if (_clickable != null) {
			_clickable.OnClickEvent -= OnClick;
		}
	}

	/// <summary>
	/// Does nothing when no GameState exists, so the reward is neither granted nor animated in that
	/// case.
	/// </summary>
	public virtual void Collect() {
		if (!SingletonMonobehaviour<GameState>.IsAvailable) {
			return;
		}

		// Unsubscribing first stops a later click from granting the reward twice.
		_clickable.OnClickEvent -= OnClick;

		ObtainReward();

		var plingScript = _plingManager.Show(CIGEnums.PlingType.Gold, Vector3.zero);
		plingScript.Show(Localization.Integer(_reward));

		StartCoroutine(OpenAnimationRoutine());
	}

	/// <summary>
	/// Unity's overloaded equality makes this check true once the chest has been destroyed, so no
	/// renderer is touched then.
	/// </summary>
	public void OnGridTileStatusChanged(GridTile.Status oldStatus) {
		if (this == null) {
			return;
		}

		// Each chest renderer is drawn one step above the reference, for example order 5 becomes
		// 6.
		for (int i = 0, max = _chestRenderers.Length; i < max; i++) {
			_chestRenderers[i].sortingOrder = _rendererOrderToCopy.sortingOrder + 1;
		}
	}

	protected void ObtainReward() {
		SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().EarnCurrencies(new Currencies("Gold", _reward), this);
	}

	private void OnClick(GameObject target) {
		if (_enterAnimationRoutine == null) {
			Collect();
		}
	}

	/// <summary>
	/// The one-frame yield lets the enter tweener start before its IsPlaying flag is polled.
	/// </summary>
	private IEnumerator EnterAnimationRoutine() {
		_enterAnimatedSprite.gameObject.SetActive(true);

		yield return null;

		SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(Clip.ChestAppear);

		yield return new WaitWhile(() => _enterTweener.IsPlaying);

		SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(Clip.ChestHitFloor);

		yield return new WaitWhile(() => _enterAnimatedSprite.IsPlaying);

		_enterAnimatedSprite.gameObject.SetActive(false);
		_idleObject.SetActive(true);

		_enterAnimationRoutine = null;
	}

	private IEnumerator OpenAnimationRoutine() {
		_idleObject.SetActive(false);
		_openAnimatedSprite.gameObject.SetActive(true);
		_coinParticles.SetActive(true);

		SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(Clip.ChestCollect);

		// Ten coin sounds at 0.15 s intervals give about 1.5 s of sound before the open sprite's
		// end is awaited.
		for (int i = 0; i < 10; i++) {
			SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(Clip.ChestCoins);

			yield return new WaitForSeconds(0.15f);
		}

		yield return new WaitWhile(() => _openAnimatedSprite.IsPlaying);

		_openAnimatedSprite.gameObject.SetActive(false);
		_closeAnimatedSprite.gameObject.SetActive(true);

		yield return new WaitForSeconds(0.2f);

		SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(Clip.ChestClose);

		yield return new WaitWhile(() => _closeAnimatedSprite.IsPlaying);

		_closeAnimatedSprite.gameObject.SetActive(false);
		_exitAnimatedSprite.gameObject.SetActive(true);

		yield return new WaitForSeconds(0.8f);

		SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(Clip.ChestDisappear);

		yield return new WaitWhile(() => _exitAnimatedSprite.IsPlaying);
		yield return new WaitWhile(() => _exitTweener.IsPlaying);

		AnimationEnd();
	}
}
