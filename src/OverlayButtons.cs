/*
 * Holds the info, move, upgrade and demolish buttons of an object's overlay and plays its open or
 * close animation with one tweener. Get returns the component already on the object, or has
 * OverlayManager create one from its buttons prefab.
 */
using UnityEngine;
using IXBERO.Core;

public class OverlayButtons : MonoBehaviour
{
	#region Fields
	[SerializeField]
	private OverlayButton _infoButton;

	[SerializeField]
	private OverlayButton _moveButton;

	[SerializeField]
	private OverlayButton _upgradeButton;

	[SerializeField]
	private OverlayButton _demolishButton;

	[SerializeField]
	private Tweening.Tweener _tweener;
	#endregion

	#region Properties
	public OverlayButton InfoButton
	{
		get
		{
			return _infoButton;
		}
	}

	public OverlayButton MoveButton
	{
		get
		{
			return _moveButton;
		}
	}

	public OverlayButton UpgradeButton
	{
		get
		{
			return _upgradeButton;
		}
	}

	public OverlayButton DemolishButton
	{
		get
		{
			return _demolishButton;
		}
	}
	#endregion

	#region Methods
	public static OverlayButtons Get(Component comp)
	{
		var overlay = comp.GetComponent<OverlayButtons>();

		// Created only when the object has none, so repeated calls reuse the same overlay.
		if (overlay == null)
		{
			overlay = Create(comp.gameObject);
		}

		return overlay;
	}

	public void ShowOpenAnimation(System.Action onFinished = null)
	{
		if (_tweener.IsPlaying)
		{
			// A running tween is stopped first, so opening can interrupt a close in progress and
			// closing can interrupt an open.
			_tweener.Stop();
		}

		if (onFinished != null)
		{
			// Declared before the lambda is assigned so the lambda can remove itself. The handler
			// unsubscribes before calling onFinished, so each callback runs once and handlers do
			// not pile up over repeated openings.
			Tweening.Tweener.FinishedPlayingEventHandler onFinishedInternal = null;
			onFinishedInternal = (tweener) =>
			{
				tweener.FinishedPlaying -= onFinishedInternal;
				onFinished();
			};

			_tweener.FinishedPlaying += onFinishedInternal;
		}

		_tweener.Reset(reverse: false);
		_tweener.Play();
	}

	public void ShowCloseAnimation(System.Action onFinished = null)
	{
		if (_tweener.IsPlaying)
		{
			_tweener.Stop();
		}

		if (onFinished != null)
		{
			Tweening.Tweener.FinishedPlayingEventHandler onFinishedInternal = null;
			onFinishedInternal = (tweener) =>
			{
				tweener.FinishedPlaying -= onFinishedInternal;
				onFinished();
			};

			_tweener.FinishedPlaying += onFinishedInternal;
		}

		// Closing mirrors opening: reset for reverse, then play the same tween backwards.
		_tweener.Reset(reverse: true);
		_tweener.PlayReverse();
	}

	private static OverlayButtons Create(GameObject go)
	{
		var om = SingletonMonobehaviour<OverlayManager>.Instance;
		return om.CreateOverlay<OverlayButtons>(go, om.ButtonsPrefab);
	}
	#endregion
}
