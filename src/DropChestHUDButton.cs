/*
 * Drives the HUD button for a drop chest. Init subscribes to a CIGDropChestManager's state
 * changes, and UpdateButton shows or hides the button, switches between the timer and check
 * graphics and refreshes the countdown label every second. Clicking while the timer runs opens a
 * generic popup showing the remaining time and refreshes it every second until the popup closes;
 * clicking when the chest is ready drops it. The event subscription and repeating invokes are
 * cancelled on destroy.
 */
using System;
using CIG.Extensions;
using CIG.Translation;
using IXBERO.Core;
using UnityEngine;

public class DropChestHUDButton : MonoBehaviour
{
    #region Inspector Members
    [SerializeField]
    private GameObject _dropChestTimer;
    [SerializeField]
    private GameObject _dropChestCheck;
    [SerializeField]
    private LocalizedText _dropChestTimeLabel;
    #endregion

    #region Fields
    /// <summary>
    /// Null until Init; while it is null the button hides itself and clicks are ignored.
    /// </summary>
    private CIGDropChestManager _manager;
    /// <summary>
    /// Non-null while the timer popup is requested or open; TimerPopupClosed clears it.
    /// </summary>
    private GenericPopupRequest _timerPopupRequest;
    #endregion

    #region MonoBehaviour Methods
    private void OnEnable()
    {
        // Refreshes on enable, because the countdown only starts while the object is active in the
        // hierarchy.
        UpdateButton();
    }
    private void OnDisable() {}
    private void OnDestroy()
    {
        if (_manager != null)
        {
            _manager.StateChangedEvent -= UpdateButton;
            _manager = null;
        }

        // Stops both repeating callbacks so they no longer run after this component is destroyed.
        this.CancelInvoke(UpdateDropTime);
        this.CancelInvoke(ShowOrUpdateTimerPopup);
    }
    #endregion

    #region Public Methods
    public void Init(CIGDropChestManager manager)
    {
        // Unsubscribes from the previous manager so repeated Init calls do not leave duplicate
        // handlers.
        if (_manager != null)
        {
            _manager.StateChangedEvent -= UpdateButton;
        }

        _manager = manager;
        if (_manager != null) 
        {
            _manager.StateChangedEvent += UpdateButton;
        }

        UpdateButton();
    }

    public void OnHUDButtonClick()
    {
        if (_manager == null) return;
        if (_manager.State == CIGDropChestManager.ChestState.Timer) {
            // Shows the popup at once, then restarts a one-second repeat; cancelling first stops
            // repeated clicks from stacking repeats.
            ShowOrUpdateTimerPopup();
            this.CancelInvoke (ShowOrUpdateTimerPopup);
            this.InvokeRepeating (ShowOrUpdateTimerPopup, 1f, 1f, true);
        } else if (_manager.State == CIGDropChestManager.ChestState.Ready) {
            _manager.DropChest();
        }
    }

    #endregion
    #region Private Methods

    private void TimerPopupClosed()
    {
        _timerPopupRequest = null;
        this.CancelInvoke(ShowOrUpdateTimerPopup);
    }

    private void ShowOrUpdateTimerPopup()
    {
        if (_manager == null)
        {
            // Without a manager the remaining time can't be read, so open popups are closed and
            // the repeat is stopped.
            SingletonMonobehaviour<PopupManager>.Instance.CloseRecursive(true);
            TimerPopupClosed();
            return;
        }

        ILocalizedString title = Localization.Key("drop_chest");
        ILocalizedString body = Localization.Format(Localization.Key("drop_chest_time_left"), RemainingTime());
        GenericPopupState popup = FindObjectOfType<GenericPopupState>();
        // The first call requests a popup; later ticks only refresh its text while the open popup
        // still belongs to this request.
        if (_timerPopupRequest == null)
        {
            _timerPopupRequest = new GenericPopupRequest(title, body, null, null, null, null, null, TimerPopupClosed);
            SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(_timerPopupRequest);
        }
        else if (popup.Request == _timerPopupRequest)
        {
            ((GenericPopupView)popup.View).UpdateInfo(title, body, null, null, null, true);
        }
    }

    private ILocalizedString RemainingTime()
    {
        // RemainingTimeUntilDrop is read as seconds, so 90 becomes a span of 1 minute 30 seconds.
        return Localization.TimeSpan(TimeSpan.FromSeconds(_manager.RemainingTimeUntilDrop), false);
    }
    private void UpdateButton()
    {
        // Cancels any running countdown so each call starts at most one repeat.
        this.CancelInvoke(UpdateDropTime);

        if (_manager == null)
        {
            gameObject.SetActive(false);
            return;
        }

        switch (_manager.State)
        {
            case CIGDropChestManager.ChestState.Disabled:
            case CIGDropChestManager.ChestState.Dropped:
                gameObject.SetActive(false);
                this.CancelInvoke(UpdateDropTime);
                break;

            case CIGDropChestManager.ChestState.Timer:
            case CIGDropChestManager.ChestState.Ready:
                gameObject.SetActive(true);
                
                _dropChestCheck.SetActive(_manager.State == CIGDropChestManager.ChestState.Ready);
                _dropChestTimer.SetActive(_manager.State == CIGDropChestManager.ChestState.Timer);
                
                // The repeat is only set up while the object is active in the hierarchy; otherwise
                // OnEnable runs this method again later.
                if (gameObject.activeInHierarchy)
                {
                    UpdateDropTime();

                    // At zero seconds left, the label is set once and no countdown is started.
                    if (_manager.RemainingTimeUntilDrop > 0)
                    {
                        this.InvokeRepeating(UpdateDropTime, 1f, 1f, true);
                    }
                }

                break;
        }
    }

    private void UpdateDropTime()
    {
        _dropChestTimeLabel.LocalizedString = RemainingTime();
    }

    #endregion
}
