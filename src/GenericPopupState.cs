/*
 * Shows a general-purpose popup from a GenericPopupRequest: opening copies its texts, icon and
 * dismissable flag to the view and keeps its three callbacks. The green and red buttons close the
 * popup and then run their callback if one was given. The close button passes its callback
 * straight to ClosePopup, and dismissal closes the popup only when the view reports it as
 * dismissable.
 */
using System;
using IXBERO.Core;
using CIG.Translation;

public class GenericPopupState : PopupBaseState
{
    private Action _greenButtonAction;
    private Action _redButtonAction;
    private Action _closeAction;

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);
        // The request must be a GenericPopupRequest; the cast throws for any other request type.
        var genericRequest = (GenericPopupRequest)request;
        UpdateInfo(genericRequest.Title, genericRequest.Bodytext, genericRequest.Greentext, genericRequest.Redtext, genericRequest.Icon, genericRequest.GreenAction, genericRequest.RedAction, genericRequest.CloseAction, genericRequest.Dismissable);
    }

    public void GreenButton()
    {
        // The null check inside the callback lets a request leave out the green action.
        ClosePopup(() =>
        {
            if (_greenButtonAction != null)
            {
                _greenButtonAction();
            }
        });
    }

    public void RedButton()
    {
        ClosePopup(() =>
        {
            if (_redButtonAction != null)
            {
                _redButtonAction();
            }
        });
    }

    public void CloseButton()
    {
        ClosePopup(_closeAction);
    }

    protected override void DismissPopup()
    {
        // When the view is not dismissable, the dismiss gesture is ignored and the popup stays
        // open.
        if (((GenericPopupView)View).Dismissable)
        {
            ClosePopup(_closeAction);
        }
    }

    private void UpdateInfo(ILocalizedString title, ILocalizedString bodytext, ILocalizedString greentext, ILocalizedString redtext, UnityEngine.Sprite icon, Action greenButtonAction, Action redButtonAction, Action closeAction, bool dismissable)
    {
        // All three callbacks are replaced on every opening, so actions from an earlier request
        // never carry over.
        _redButtonAction = redButtonAction;
        _greenButtonAction = greenButtonAction;
        _closeAction = closeAction;
        ((GenericPopupView)View).UpdateInfo(title, bodytext, greentext, redtext, icon, dismissable);
    }
}
