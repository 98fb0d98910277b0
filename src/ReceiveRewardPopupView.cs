/*
 * Shows a reward popup listing the cash and gold in a Currencies value. Clicks on the black
 * overlay are overridden to do nothing, so they never close it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CIG.Translation;
using IXBERO.Core;
using LanvoRix;


public class ReceiveRewardPopupView:PopupBaseView{

    [SerializeField]
    private LocalizedText _cashAmount;
	[SerializeField]
	private LocalizedText _goldAmount;
	
	[SerializeField]
	private GameObject _goldRewardGroup;
	[SerializeField]
	private GameObject _cashRewardGroup;

	public override void OnBlackOverlayClicked()
	{
		// overriding as we don't want to do anything when an overlay is clicked
	}
	
	public void SetCurrencyReward(Currencies currencies) {
        UpdateCurrencies(currencies);    
	}
    
    private void UpdateCurrencies(Currencies currency) {
        bool hasCash = CIGUtilities.HasCash(currency);
        bool hasGold = CIGUtilities.HasGold(currency);
		
        // Both labels are written every time; whether each group is shown depends only on the
        // HasCash and HasGold checks.
        _cashAmount.LocalizedString = Localization.Integer(currency.GetValue("Cash"));
        _goldAmount.LocalizedString = Localization.Integer(currency.GetValue("Gold"));
		
        _cashRewardGroup.SetActive(hasCash);
        _goldRewardGroup.SetActive(hasGold);
    }
}
