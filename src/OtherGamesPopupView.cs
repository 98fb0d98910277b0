/*
 * Popup with a scroll view that goes back to its top whenever the view is enabled. Closing also
 * pops this view's unlimited-FPS request.
 */
using UnityEngine;
using UnityEngine.UI;

public class OtherGamesPopupView : PopupBaseView
{
    [SerializeField]
    private ScrollRect _scrollRect;
    
    public override void Open()
    {
        return;
    }

    public override void Close()
    {
        FPSLimiter.Instance.PopUnlimitedFPSRequest(this);
        base.Close();
    }

    public void ResetScroll()
    {
        _scrollRect.verticalScrollbar.value = 1f;
    }

    private void OnEnable()
    {
        ResetScroll();
    }
}
