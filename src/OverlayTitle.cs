/*
 * Shows a title and an optional subtitle over an object and animates them open or closed with a
 * tweener. The finish callback removes itself after it runs. Get reuses the component already on
 * the object, or has OverlayManager create one from its title prefab.
 */
using IXBERO.Core;
using UnityEngine;
using CIG.Translation;

public class OverlayTitle : MonoBehaviour
{
	#region Fields
	[SerializeField]
	private LocalizedText _title;

	[SerializeField]
	private LocalizedText _subtitle;

	[SerializeField]
	private Tweening.Tweener _tweener;
	#endregion

	#region Methods
	public void Initialize(ILocalizedString titleText, ILocalizedString subtitleText = null)
	{
		_title.LocalizedString = titleText;
		// A null or empty subtitle hides its text object, and a later call with text shows it
		// again, so one overlay can be reused.
		if (Localization.IsNullOrEmpty(subtitleText))
		{
			_subtitle.gameObject.SetActive(false);
		}
		else
		{
			_subtitle.gameObject.SetActive(true);
			_subtitle.LocalizedString = subtitleText;
		}
	}

	public void ShowOpenAnimation(System.Action onFinished = null)
	{
		if (_tweener.IsPlaying)
		{
			// Stopping first lets a new animation replace one that is still running.
			_tweener.Stop();
		}

		if (onFinished != null)
		{
			Tweening.Tweener.FinishedPlayingEventHandler onFinishedInternal = null;
			// The handler unsubscribes itself before calling onFinished, so each callback fires
			// only once.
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

		// Reset for reverse, then play the tween backwards to close.
		_tweener.Reset(reverse: true);
		_tweener.PlayReverse();
	}

	public static OverlayTitle Get(Component comp)
	{
		var overlay = comp.GetComponent<OverlayTitle>();

		// Created only when the object has no title overlay yet.
		if (overlay == null)
		{
			overlay = Create(comp.gameObject);
		}

		return overlay;
	}

	private static OverlayTitle Create(GameObject go)
	{
		var om = SingletonMonobehaviour<OverlayManager>.Instance;
		return om.CreateOverlay<OverlayTitle>(go, om.TitlePrefab);
	}
	#endregion
}
