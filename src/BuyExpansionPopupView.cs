using CIG.Translation;
using LanvoRix;
using UnityEngine;

/// <summary>
/// View of BuyExpansionPopupState: the price of the land block and the ways to pay for it.
/// </summary>
public class BuyExpansionPopupView : PopupBaseView
{
    [SerializeField]
    private LocalizedText _cashPriceLabel;
    [SerializeField]
    private LocalizedText _goldPriceLabel;

    /// <summary>
    /// Shows what BuyExpansionPopupState.BuyWith charges: ten times the block's Cash price, or
    /// that amount / 10000 * 0.8 in Gold.
    /// </summary>
    public void SetPrice(Currencies price)
    {
        decimal cash = price.GetValue("Cash") * 10;
        _cashPriceLabel.LocalizedString = Localization.Integer(cash);
        _goldPriceLabel.LocalizedString = Localization.Integer(cash / 10000 * (decimal)0.8f);
    }

    public void OnBuyWithCashClicked()
    {
        ((BuyExpansionPopupState)State).BuyWith("Cash");
    }

    public void OnBuyWithGoldClicked()
    {
        ((BuyExpansionPopupState)State).BuyWith("Gold");
    }

    public void OnBuyWithVideoClicked()
    {
        ((BuyExpansionPopupState)State).BuyWithRewardVideo("Cash");
    }
}
