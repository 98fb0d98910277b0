/*
 * Fills one starter-deal entry with its four localized texts and switches it between a buyable
 * look and a bought look. A bought item disables its background button, hides the buy button and
 * gives every listed graphic the disabled panel material.
 */
using CIG;
using CIG.Translation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class to handle starter deal item.
/// </summary>
public class StarterDealItem : MonoBehaviour
{
    [SerializeField]
    private LocalizedText _amountLabel;
    [SerializeField]
    private LocalizedText _bonusAmountLabel;
    [SerializeField]
    private LocalizedText _bonusTextLabel;
    [SerializeField]
    private LocalizedText _priceLabel;
    [SerializeField]
    private Button _backgroundButton;
    [SerializeField]
    private GameObject _button;
    [SerializeField]
    private Graphic[] _renderers;

    /// <summary>
    /// Initializes the view.
    /// </summary>
    /// <param name="amount">Amount text.</param>
    /// <param name="bonusAmount">Bonus amount text.</param>
    /// <param name="bonusText">Bonus text.</param>
    /// <param name="price">Price text.</param>
    /// <param name="bought">Indicates if item was already bought.</param>
    public void Init(ILocalizedString amount, ILocalizedString bonusAmount, ILocalizedString bonusText, ILocalizedString price,  bool bought)
    {
        _amountLabel.LocalizedString = amount;
        _bonusAmountLabel.LocalizedString = bonusAmount;
        _bonusTextLabel.LocalizedString = bonusText;
        _priceLabel.LocalizedString = price;

        UpdateLook(bought);
    }

    private void UpdateLook(bool bought)
    {
        // All three visual changes depend on this one flag, so the button state and the material
        // stay in step.
        bool interactable = !bought;
        _backgroundButton.interactable = interactable;

        _button.SetActive(interactable);

        // The material is looked up once and shared by every renderer. An empty renderer array
        // just skips the loop.
        var material = MaterialAssetCollection.Instance.GetAsset(
            (interactable) ? CIGEnums.MaterialType.SecondaryPanel : CIGEnums.MaterialType.SecondaryPanelDisabled);
        for (int i = 0, length = _renderers.Length; i < length; i++)
        {
            _renderers[i].material = material;
        }
    }
}
