/*
 * Fills a currency-shortage popup. UpdateInfo sets the body text and destroys the payment buttons
 * made by the previous call. It then instantiates one prefab for each payment option under the
 * container, in array order, and shows an ad banner. The _instances list is the only record of the
 * created buttons, so every button must be added to it for the next call to clear it. The bank and
 * close handlers forward to the popup state and destroy the banner that UpdateInfo showed, and the
 * three-argument overload also sets the bank button's label.
 */
using System;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;
using UnityEngine.Serialization;
using Random = System.Random;

public class MoreCashGoldPopupView : PopupBaseView {
    [SerializeField]
    private LocalizedText _bodyText;

    [SerializeField]
    private Transform _buttonsContainerTransform;
    [SerializeField]
    private GameObject _paymentButtonPrefab;
    private BuyMoreCurrencyButton.BuyMoreCurrency[] _paymentOptions;
    private List<GameObject> _instances = new List<GameObject>();

    public void UpdateInfo(CIG.Translation.ILocalizedString bodyText, BuyMoreCurrencyButton.BuyMoreCurrency[] paymentOptions)
    {
        _bodyText.LocalizedString = bodyText;
	
        _paymentOptions = paymentOptions;
		
        // All previously instantiated payment buttons need to be removed
        for (int i = _instances.Count - 1; i > -1; i--) {
            // Detaching before Destroy takes the old button out of the container at once. Destroy
            // only takes effect at the end of the frame, so without this the old buttons would
            // throw off the sibling indices given to the new ones.
            _instances[i].transform.SetParent(null);
            Destroy(_instances[i]);
            _instances.RemoveAt(i);
        }

        // Put the new payment options into the buttons

        for (int i = 0; i < _paymentOptions.Length; i++)
        {
            GameObject instance = Instantiate(_paymentButtonPrefab);
            Transform instanceTransform = instance.transform;
            instanceTransform.SetParent(_buttonsContainerTransform, false);
            instanceTransform.SetSiblingIndex(i);
			
            instance.GetComponent<BuyMoreCurrencyButton>().Data = _paymentOptions[i];
            _instances.Add(instance);
        }
        YcoolSDKManager.instance.ShowBanner();
    }
    public void OnGoToBankClicked() 
    {
        ((MoreCashGoldPopupState)State).OpenBank();
        YcoolSDKManager.instance.DestroyBanner();
    }
    public override void OnCloseClicked() 
    {
        ((MoreCashGoldPopupState)State).ClosePopup();
        YcoolSDKManager.instance.DestroyBanner();
    }

	public void UpdateInfo(CIG.Translation.ILocalizedString bodyText, string btnText, BuyMoreCurrencyButton.BuyMoreCurrency[] paymentOptions)
	{
		_bodyText.LocalizedString = bodyText;
		
		_paymentOptions = paymentOptions;

		// All previously instantiated payment buttons need to be removed
		for (int i = _instances.Count - 1; i > -1; i--) {
			_instances[i].transform.SetParent(null);
			Destroy(_instances[i]);
			_instances.RemoveAt(i);
		}

		// Put the new payment options into the buttons
		
		for (int i = 0; i < _paymentOptions.Length; i++)
		{
			GameObject instance = Instantiate(_paymentButtonPrefab);
			Transform instanceTransform = instance.transform;
			instanceTransform.SetParent(_buttonsContainerTransform, false);
			instanceTransform.SetSiblingIndex(i);
			
			instance.GetComponent<BuyMoreCurrencyButton>().Data = _paymentOptions[i];
			_instances.Add(instance);
		}
		
		// This walks two parents up from the body text to reach the bank label, so it depends on
		// that exact hierarchy. If the path changes, Find returns null and the next call throws.
		_bodyText.transform.parent.parent.Find("Buttons/BankButton/BankText").GetComponent<LocalizedText>().LocalizedString =
			CIG.Translation.Localization.Key("确定");
		YcoolSDKManager.instance.ShowBanner();
	}
}
