using System;
using CIG.Translation;
using IXBERO.Core;
using LanvoRix;

/// <summary>
/// Shown when the balance does not cover a purchase. It tells how much of each currency is
/// missing, with one button per missing currency that opens the bank on its tab. However it
/// closes, the purchase's callback learns that nothing was bought.
/// </summary>
public class MoreCashGoldPopupState : PopupBaseState
{
    private MoreCashGoldPopupRequest _request;

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        _request = (MoreCashGoldPopupRequest)request;
        Currencies balance = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Balance;

        Currencies missing = Currencies.Zero;
        BuyMoreCurrencyButton.BuyMoreCurrency[] options = new BuyMoreCurrencyButton.BuyMoreCurrency[0];
        foreach (string currency in new[] { CIGGameState.CashCurrency, CIGGameState.GoldCurrency })
        {
            decimal lacking = _request.PurchasePrice.GetValue(currency) - balance.GetValue(currency);
            if (lacking > 0m)
            {
                Currencies lackingCurrency = new Currencies(currency, lacking);
                missing = missing + lackingCurrency;
                CIGEnums.ShopMenuTabs tab = currency == CIGGameState.GoldCurrency ? CIGEnums.ShopMenuTabs.Gold : CIGEnums.ShopMenuTabs.Cash;
                Array.Resize(ref options, options.Length + 1);
                options[options.Length - 1] = new BuyMoreCurrencyButton.BuyMoreCurrency(CIGUtilities.LocalizedString(lackingCurrency), () => OpenBank(tab));
            }
        }

        ILocalizedString body = Localization.Format(Localization.Key("not_enough_currency"), CIGUtilities.LocalizedString(missing));
        ((MoreCashGoldPopupView)View).UpdateInfo(body, options);
    }

    public override void ClosePopup(Action callback, bool animate, bool synchronous)
    {
        MoreCashGoldPopupRequest request = _request;
        base.ClosePopup(() =>
        {
            if (request != null && request.PurchaseCallback != null)
            {
                request.PurchaseCallback(false, Currencies.Zero);
            }
            if (callback != null)
            {
                callback();
            }
        }, animate, synchronous);
    }

    /// <summary>
    /// Closes this popup and opens the bank on the tab of the first missing currency.
    /// </summary>
    public void OpenBank()
    {
        bool lacksGold = _request.PurchasePrice.GetValue(CIGGameState.GoldCurrency) > SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Balance.GetValue(CIGGameState.GoldCurrency);
        bool lacksCash = _request.PurchasePrice.GetValue(CIGGameState.CashCurrency) > SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Balance.GetValue(CIGGameState.CashCurrency);
        OpenBank(lacksGold && !lacksCash ? CIGEnums.ShopMenuTabs.Gold : CIGEnums.ShopMenuTabs.Cash);
    }

    private void OpenBank(CIGEnums.ShopMenuTabs tab)
    {
        ClosePopup(() => SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new ShopPopupRequest(tab, false)));
    }
}
