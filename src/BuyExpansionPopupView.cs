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

    public void SetPrice(Currencies price)
    {
        _cashPriceLabel.LocalizedString = Localization.Integer(price.GetValue("Cash"));
        _goldPriceLabel.LocalizedString = Localization.Integer(price.GetValue("Gold"));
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
