using System;
using IXBERO.Core;

/// <summary>
/// A state shown as a popup by the PopupManager. The manager enters the state, then passes it the
/// request through OpenPopup; closing goes back through the manager, which returns the machine to
/// the popup below or to the state that was current before the first popup.
/// </summary>
public class PopupBaseState : State
{
    private PopupRequest _request;

    /// <summary>
    /// True from the moment a close starts until the popup is opened again, so a view can ignore
    /// clicks that arrive while it animates out.
    /// </summary>
    public bool Closed { get; private set; }

    internal PopupRequest Request
    {
        get { return _request; }
    }

    public virtual void OpenPopup(PopupRequest request)
    {
    }

    public override void Enter(State oldState, bool openView)
    {
        base.Enter(oldState, openView);

        PopupBaseView popupView = View as PopupBaseView;
        if (openView && popupView != null)
        {
            popupView.AnimateIn();
        }
    }

    public void ClosePopup()
    {
        ClosePopup(null);
    }

    public void ClosePopup(Action callback)
    {
        ClosePopup(callback, true, false);
    }

    /// <summary>
    /// The callback runs after the popup has closed. A second close while the first is running is
    /// ignored, callback included.
    /// </summary>
    public virtual void ClosePopup(Action callback, bool animate, bool synchronous)
    {
        if (Closed)
        {
            return;
        }

        Closed = true;
        SingletonMonobehaviour<PopupManager>.Instance.ClosePopup(_request, callback, animate, synchronous);
    }

    /// <summary>
    /// Called for a tap on the black overlay. Popups that may not be dismissed override this.
    /// </summary>
    protected virtual void DismissPopup()
    {
        ClosePopup();
    }

    internal void Dismiss()
    {
        if (!Closed)
        {
            DismissPopup();
        }
    }

    internal void PrepareOpen(PopupRequest request)
    {
        _request = request;
        Closed = false;
    }

    internal void MarkClosed()
    {
        Closed = true;
    }
}
