using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Shows popups by switching the FiniteStateMachine to the PopupBaseState that a request names.
/// A request with Enqueue waits in a queue while any popup shows; one without Enqueue opens at
/// once on top of the shown popup, which stays in its state (it is left only when it closes).
/// Closing the top popup returns the machine to the popup below, or to the state that was current
/// before the first popup, and then the next valid queued request is shown.
/// </summary>
public class PopupManager : SingletonMonobehaviour<PopupManager>
{
    /// <summary>
    /// A popup on the stack: its request, its state and whether its close has started.
    /// </summary>
    private class ShownPopup
    {
        public PopupRequest Request;
        public PopupBaseState State;
        public bool Closing;
    }

    [SerializeField]
    private FiniteStateMachine _fsm;

    /// <summary>
    /// Fullscreen overlay shown over the game while, for example, an advert plays.
    /// </summary>
    [SerializeField]
    private GameObject _overlay;

    private readonly List<PopupRequest> _queue = new List<PopupRequest>();
    private readonly List<ShownPopup> _shown = new List<ShownPopup>();

    /// <summary>
    /// The state that was current when the first popup of the stack opened.
    /// </summary>
    private State _baseState;

    public bool IsShowingPopup
    {
        get { return _shown.Count > 0; }
    }

    private bool IsMachineReady
    {
        get { return _fsm != null && _fsm.CurrentState != null; }
    }

    protected override void Awake()
    {
        base.Awake();

        if (_fsm == null)
        {
            _fsm = FindObjectOfType<FiniteStateMachine>();
        }
    }

    /// <summary>
    /// Shows requests that were queued before the machine was ready.
    /// </summary>
    private void Update()
    {
        if (_queue.Count > 0 && !IsShowingPopup && IsMachineReady)
        {
            ShowNextQueuedPopup();
        }
    }

    public void RequestPopup(PopupRequest request)
    {
        if (request == null)
        {
            return;
        }

        // A state shows one request at a time, so a request for a state already on the stack
        // waits even when it need not be queued. Requests also wait until the machine has
        // entered its first state.
        if ((request.Enqueue && IsShowingPopup) || IndexOfState(request.PopupType) >= 0 || !IsMachineReady)
        {
            _queue.Add(request);
            return;
        }

        ShowPopup(request);
    }

    /// <summary>
    /// Closes the popup of this request, or drops it from the queue. With synchronous the popup is
    /// closed before this returns; otherwise it closes once its close animation has played.
    /// </summary>
    public void ClosePopup(PopupRequest request, Action callback, bool animate, bool synchronous)
    {
        if (request != null && _queue.Remove(request))
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        ShownPopup shown = _shown.Find(p => p.Request == request);
        if (shown == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        if (shown.Closing)
        {
            return;
        }
        shown.Closing = true;
        shown.State.MarkClosed();

        PopupBaseView view = shown.State.View as PopupBaseView;
        float tweenTime = 0f;
        if (view != null && view.TweenTime > 0f)
        {
            if (animate)
            {
                view.AnimateOut();
                tweenTime = view.TweenTime;
            }
            else
            {
                view.SkipAnimation();
            }
        }

        if (synchronous)
        {
            FinishClose(shown, callback);
        }
        else
        {
            StartCoroutine(FinishCloseRoutine(shown, callback, tweenTime));
        }
    }

    /// <summary>
    /// Closes every shown popup, top first. Queued requests stay queued.
    /// </summary>
    public void CloseRecursive(bool animate)
    {
        for (int i = _shown.Count - 1; i >= 0; i--)
        {
            if (i < _shown.Count && !_shown[i].Closing)
            {
                _shown[i].State.ClosePopup(null, animate, !animate);
            }
        }
    }

    public void ShowOverlay()
    {
        if (_overlay != null)
        {
            _overlay.SetActive(true);
        }
    }

    public void HideOverlay()
    {
        if (_overlay != null)
        {
            _overlay.SetActive(false);
        }
    }

    private void ShowPopup(PopupRequest request)
    {
        if (!request.IsValid)
        {
            ShowNextQueuedPopup();
            return;
        }

        PopupBaseState state = _fsm != null ? _fsm.GetState(request.PopupType) as PopupBaseState : null;
        if (state == null)
        {
            Debug.LogError(string.Format("PopupManager: no popup state of type {0}.", request.PopupType));
            ShowNextQueuedPopup();
            return;
        }

        bool covering = _shown.Count > 0;
        if (!covering)
        {
            _baseState = _fsm.CurrentState;
        }

        _shown.Add(new ShownPopup { Request = request, State = state });
        state.PrepareOpen(request);
        if (covering)
        {
            _fsm.CoverState(state);
        }
        else
        {
            _fsm.SwitchState(state, true);
        }
        state.OpenPopup(request);
    }

    private IEnumerator FinishCloseRoutine(ShownPopup shown, Action callback, float tweenTime)
    {
        if (tweenTime > 0f)
        {
            yield return new WaitForSecondsRealtime(tweenTime);
        }
        else
        {
            yield return null;
        }

        FinishClose(shown, callback);
    }

    private void FinishClose(ShownPopup shown, Action callback)
    {
        int index = _shown.IndexOf(shown);
        if (index < 0)
        {
            return;
        }

        bool wasTop = index == _shown.Count - 1;
        _shown.RemoveAt(index);

        State below = index > 0 ? _shown[index - 1].State : _baseState;
        if (wasTop)
        {
            shown.State.View.Close(below);
            if (below != null && _fsm.CurrentState == shown.State)
            {
                if (index > 0)
                {
                    // The popup below was never left.
                    _fsm.UncoverState(below);
                }
                else
                {
                    // The state below is still showing its view, so it is entered without opening it.
                    _fsm.SwitchState(below, false);
                }
            }
        }
        else
        {
            // Popups opened above this one stay; only this one is left and its view goes.
            shown.State.Leave(_fsm.CurrentState);
            shown.State.View.Close(_fsm.CurrentState);
        }

        if (callback != null)
        {
            callback();
        }

        ShowNextQueuedPopup();
    }

    /// <summary>
    /// Shows the first queued request that may show now: one without Enqueue as soon as its state
    /// is free, one with Enqueue only once no popup shows. Requests that are no longer valid are
    /// dropped.
    /// </summary>
    private void ShowNextQueuedPopup()
    {
        for (int i = 0; i < _queue.Count; i++)
        {
            PopupRequest request = _queue[i];
            if (!request.IsValid)
            {
                _queue.RemoveAt(i);
                i--;
                continue;
            }

            if ((!request.Enqueue || !IsShowingPopup) && IndexOfState(request.PopupType) < 0)
            {
                _queue.RemoveAt(i);
                ShowPopup(request);
                return;
            }
        }
    }

    private int IndexOfState(Type popupType)
    {
        for (int i = 0; i < _shown.Count; i++)
        {
            if (_shown[i].State.GetType() == popupType)
            {
                return i;
            }
        }
        return -1;
    }
}
