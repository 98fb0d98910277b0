using CIG.Translation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One language of the language popup: its flag and native name. A click selects it.
/// </summary>
public class LanguageItem : MonoBehaviour
{
    [SerializeField]
    private Image _flagImage;
    [SerializeField]
    private LocalizedText _nameLabel;

    private LanguagePopupState _state;
    private Localization.Culture _culture;

    public void Initialize(LanguagePopupState state, Localization.Culture culture)
    {
        _state = state;
        _culture = culture;
        _flagImage.sprite = FlagSpriteAssetCollection.Instance.GetAsset(culture.Identifier);
        _nameLabel.LocalizedString = Localization.Literal(culture.NativeName);
    }

    public void OnClicked()
    {
        ((LanguagePopupView)_state.View).OnLanguageSelected(_culture);
    }
}
