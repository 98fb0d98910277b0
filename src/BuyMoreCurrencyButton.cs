/*
 * Pairs a label with an action. Whoever builds the popup assigns a BuyMoreCurrency to Data, which
 * sets the label text, and a click runs the stored action.
 */
using System;
using CIG.Translation;
using UnityEngine;

/// <summary>
/// One payment option of the not-enough-currency popup: a label and what a click does.
/// </summary>
public class BuyMoreCurrencyButton : MonoBehaviour
{
    public class BuyMoreCurrency
    {
        public BuyMoreCurrency(ILocalizedString label, Action onClick)
        {
            Label = label;
            OnClick = onClick;
        }

        public ILocalizedString Label { get; private set; }
        public Action OnClick { get; private set; }
    }

    [SerializeField]
    private LocalizedText _label;

    private BuyMoreCurrency _data;

    /// <summary>
    /// Write-only. The value must not be null, because its Label is read at once.
    /// </summary>
    public BuyMoreCurrency Data
    {
        set
        {
            _data = value;
            _label.LocalizedString = value.Label;
        }
    }

    public void OnClicked()
    {
        // Before Data is set, or when it has no action, a click does nothing.
        if (_data != null && _data.OnClick != null)
        {
            _data.OnClick();
        }
    }
}
