using CIG.Translation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One language of the language popup: its flag and native name, named after its culture
/// ("LanguageItem(en)"). A click selects it.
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
        name = string.Format("LanguageItem({0})", culture.Identifier);
        _flagImage.sprite = FlagSpriteAssetCollection.Instance.GetAsset(culture.Identifier);
        _nameLabel.LocalizedString = Localization.Literal(culture.NativeName);
    }

    public void OnClicked()
    {
        ((LanguagePopupView)_state.View).OnLanguageSelected(_culture);
    }
}
