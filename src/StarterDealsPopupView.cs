/*
 * Shows the cash and gold starter deals from the starter deals manager, with a countdown that
 * updates every second. Open fills the items, starts the timer coroutine and subscribes to the
 * manager's availability event. Each event rebuilds the view through the same UpdateData path.
 * When the deals are no longer active and available, the view asks its state to close the popup
 * instead of refreshing.
 */
using System.Collections;
using CIG.Translation;
using UnityEngine;

/// <inheritdoc />
/// <summary>
/// View for starter deal popup.
/// </summary>
public class StarterDealsPopupView : PopupBaseView
{
    [SerializeField]
    private LocalizedText _timerLabel;
    [SerializeField]
    private StarterDealItem _cashItem;
    [SerializeField]
    private StarterDealItem _goldItem;

    private IEnumerator _timerRoutine;

    private void OnDestroy()
    {
        // Unsubscribes only when the manager reports it is available, which covers a popup
        // destroyed without going through Close.
        if (StarterDealsManager.IsAvailable)
        {
            StarterDealsManager.Instance.StarterDealsAvailableChangedEvent -= OnStarterDealsAvailableChanged;
        }
    }

    public override void Open()
    {
        base.Open();

        UpdateData();

        // Close removes this handler again, so an open followed by a close leaves no handler
        // attached.
        StarterDealsManager.Instance.StarterDealsAvailableChangedEvent += OnStarterDealsAvailableChanged;
    }

    public override void Close()
    {
        base.Close();

        StarterDealsManager.Instance.StarterDealsAvailableChangedEvent -= OnStarterDealsAvailableChanged;
    }

    /// <summary>
    /// Updates all offers data from StarterDealsManager.
    /// </summary>
    public void UpdateData()
    {
        if (!StarterDealsManager.Instance.IsActiveAndAvailable)
        {
            (State as StarterDealsPopupState).ClosePopup();
            return;
        }

        var cashProduct = StarterDealsManager.Instance.CashProduct;
        // A missing product hides its item rather than leaving old values on screen.
        _cashItem.gameObject.SetActive(cashProduct != null);
        if (cashProduct != null)
        {
            var cashAmount = cashProduct.Currencies.GetValue("Cash");
            // The crane count is cast to decimal before formatting. The singular key is chosen
            // only when it equals 1: for example, 1 gives cranes$1, while 0 or 3 give cranes$n.
            var cashBonus = (decimal)cashProduct.CraneCount;
            _cashItem.Init(
                Localization.Integer(cashAmount),
                Localization.Format(Localization.Key("plus"),
                    Localization.Integer(cashBonus)),
                Localization.Format(
                    Localization.Key(cashBonus == 1
                        ? "iap.title.cranes$1"
                        : "iap.title.cranes$n"),
                    Localization.Integer(cashBonus)),
                Localization.Literal(cashProduct.FormattedPrice),
                StarterDealsManager.Instance.HasBoughtCashProduct);
        }

        var goldProduct = StarterDealsManager.Instance.GoldProduct;
        _goldItem.gameObject.SetActive(goldProduct != null);
        if (goldProduct != null)
        {
            var goldAmount = goldProduct.Currencies.GetValue("Gold");
            // Follows the same pattern as the cash item, using the level count as the bonus and
            // the levels keys.
            var goldBonus = (decimal)goldProduct.LevelCount;
            _goldItem.Init(
                Localization.Integer(goldAmount),
                Localization.Format(Localization.Key("plus"),
                    Localization.Integer(goldBonus)),
                Localization.Format(
                    Localization.Key(goldBonus == 1
                        ? "iap.title.levels$1"
                        : "iap.title.levels$n"),
                    Localization.Integer(goldBonus)),
                Localization.Literal(goldProduct.FormattedPrice),
                StarterDealsManager.Instance.HasBoughtGoldProduct
            );
        }

        // Stopping the previous routine keeps a refresh from leaving two timers writing to the
        // label.
        if (_timerRoutine != null)
        {
            StopCoroutine(_timerRoutine);
        }
        StartCoroutine(_timerRoutine = TimerRoutine());
    }

    /// <summary>
    /// Starts IAP purchase flow for cash product.
    /// </summary>
    public void OnCashIAPClicked()
    {
        ((StarterDealsPopupState)State).HandleCashIAPClicked();
    }

    /// <summary>
    /// Starts IAP purchase flow for gold product.
    /// </summary>
    public void OnGoldIAPClicked()
    {
        ((StarterDealsPopupState)State).HandleGoldIAPClicked();
    }

    private void OnStarterDealsAvailableChanged(bool available)
    {
        UpdateData();
    }

    private IEnumerator TimerRoutine()
    {
        while (true)
        {
            // The remaining time is read again from the manager on each tick, so the label follows
            // the manager and does not count down on its own. The loop ends only when the
            // coroutine is stopped or its object is disabled.
            var remainingTimeSpan = System.TimeSpan.FromSeconds(StarterDealsManager.Instance.TimeRemainingSeconds);
            _timerLabel.LocalizedString = Localization.FullTimeSpan(remainingTimeSpan, true);

            yield return new WaitForSeconds(1f);
        }
    }
}
