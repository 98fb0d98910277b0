using System.Globalization;
using CIG.Translation;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs: the language and whether music and sound effects
/// play (both on by default).
/// </summary>
public class CIGSettings : LanvoRix.Singleton<CIGSettings>
{
    private const string CultureIdentifierKey = "CultureIdentifier";
    private const string SoundEffectsEnabledKey = "SoundEffectsEnabled";
    private const string MusicEnabledKey = "MusicEnabled";

    /// <summary>
    /// The chosen culture, or the device's language until one has been chosen.
    /// </summary>
    public string CultureIdentifier
    {
        get { return PlayerPrefs.GetString(CultureIdentifierKey, CultureInfo.CurrentUICulture.Name); }
    }

    public bool SoundEffectsEnabled
    {
        get { return PlayerPrefs.GetInt(SoundEffectsEnabledKey, 1) != 0; }
        set
        {
            PlayerPrefs.SetInt(SoundEffectsEnabledKey, value ? 1 : 0);
            if (SingletonMonobehaviour<CIGAudioManager>.IsAvailable)
            {
                SingletonMonobehaviour<CIGAudioManager>.Instance.EnableSFX(value);
            }
        }
    }

    public bool MusicEnabled
    {
        get { return PlayerPrefs.GetInt(MusicEnabledKey, 1) != 0; }
        set
        {
            PlayerPrefs.SetInt(MusicEnabledKey, value ? 1 : 0);
            if (SingletonMonobehaviour<CIGAudioManager>.IsAvailable)
            {
                SingletonMonobehaviour<CIGAudioManager>.Instance.EnableMusic(value);
            }
        }
    }

    /// <summary>
    /// Makes the available culture that best fits cultureIdentifier ("en-US" finds "en") current
    /// and remembers it; one that fits none falls back to English.
    /// </summary>
    public void SwitchLanguage(string cultureIdentifier)
    {
        Localization.Culture culture = Localization.FindCulture(cultureIdentifier)
            ?? Localization.FindCulture(Localization.DefaultCultureIdentifier);
        PlayerPrefs.SetString(CultureIdentifierKey, culture.Identifier);
        Localization.CurrentCulture = culture;
    }
}
