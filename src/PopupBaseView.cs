/*
 * Base view for popups. An optional tweener animates the popup in and out, and both the close
 * button and the black overlay call the state's ClosePopup. AnimateIn and AnimateOut first reset a
 * tweener that is still playing, then play it forward or in reverse.
 */
using LanvoRix;
using Tweening;
using UnityEngine;

public class PopupBaseView : GUIView
{
  [SerializeField]
  private Tweener _tweener;

  public static int PopupCount;

  public float TweenTime
  {
    get
    {
      // Returns 0 when no tweener is assigned.
      return _tweener != null ? _tweener.AnimationTime : 0;
    }
  }

  protected PopupBaseState PopupState
  {
    get
    {
      // Returns null when the state is not a PopupBaseState.
      return State as PopupBaseState;
    }
  }

  public virtual void OnBlackOverlayClicked()
  {
    OnCloseClicked();
  }

  public virtual void OnCloseClicked()
  {
    PopupState.ClosePopup();
  }

  public void AnimateIn()
  {
    if (_tweener != null)
    {
      // A tweener caught mid-animation is stopped and reset using its current reverse flag before
      // it is played again.
      if (_tweener.IsPlaying)
      {
        _tweener.StopAndReset(_tweener.IsPlaybackReversed);
      }

      _tweener.Play();
    }
  }

  public void SkipAnimation()
  {
    if (_tweener != null)
    {
      _tweener.Reset(true);
    }
  }

  public void AnimateOut()
  {
    if (_tweener != null)
    {
      if (_tweener.IsPlaying)
      {
        _tweener.StopAndReset(_tweener.IsPlaybackReversed);
      }

      _tweener.PlayReverse();
    }
  }
}
