using System;
using CIG.Translation;
using CIG.Translation.ArabicSupport;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an ILocalizedString in the Text on the same object and translates it again when the
/// culture changes. Arabic text is reshaped with ArabicFixer, since Text does not join letters.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
    private Text _textField;
    private ILocalizedString _localizedString;
    private Localization.Culture _shownCulture;

    /// <summary>
    /// Setting it translates at once, so a format that does not fit its arguments throws here.
    /// </summary>
    public ILocalizedString LocalizedString
    {
        get { return _localizedString; }
        set
        {
            _localizedString = value;
            UpdateText();
        }
    }

    public Text TextField
    {
        get
        {
            if (_textField == null)
            {
                _textField = GetComponent<Text>();
            }
            return _textField;
        }
    }

    private void OnEnable()
    {
        Localization.CultureChangedEvent += OnCultureChanged;
        // The culture may have changed while this label was disabled.
        if (_localizedString != null && _shownCulture != Localization.CurrentCulture)
        {
            OnCultureChanged();
        }
    }

    private void OnDisable()
    {
        Localization.CultureChangedEvent -= OnCultureChanged;
    }

    private void OnCultureChanged()
    {
        try
        {
            UpdateText();
        }
        catch (FormatException e)
        {
            Debug.LogErrorFormat("LocalizedText {0} failed to format {1} in {2}: {3}", name, _localizedString, Localization.CurrentCulture, e.Message);
        }
    }

    private void UpdateText()
    {
        string text = _localizedString == null ? string.Empty : _localizedString.Translate();
        if (Localization.IsCurrentCultureArabic)
        {
            text = ArabicFixer.Fix(text);
        }
        _shownCulture = Localization.CurrentCulture;
        TextField.text = text;
    }
}
