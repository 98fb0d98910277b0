/*
 * Popup request that opens MoreCashGoldPopupState with a purchase price and a maximum gold price.
 * It also carries a callback that receives a bool and Currencies.
 */
using System;
using LanvoRix;


public class MoreCashGoldPopupRequest : PopupRequest
{
	public MoreCashGoldPopupRequest(Currencies purchasePrice, int maxGoldPrice, Action<bool, Currencies> purchaseCallback) : base(typeof(MoreCashGoldPopupState), false)
	{
		PurchasePrice = purchasePrice;
		MaxGoldPrice = maxGoldPrice;
		PurchaseCallback = purchaseCallback;
	}

	public Currencies PurchasePrice { get; private set; }

	public int MaxGoldPrice { get; private set; }

	public Action<bool, Currencies> PurchaseCallback { get; private set; }
}
