using UnityEngine;

/// <summary>
/// View of SettingsPopupState: an on and an off look for the music and sound buttons, and the
/// language button.
/// </summary>
public class SettingsPopupView : PopupBaseView
{
    [SerializeField]
    private GameObject _musicOn;
    [SerializeField]
    private GameObject _musicOff;
    [SerializeField]
    private GameObject _soundOn;
    [SerializeField]
    private GameObject _soundOff;

    public void SetMusicEnabled(bool enabled)
    {
        _musicOn.SetActive(enabled);
        _musicOff.SetActive(!enabled);
    }

    public void SetSoundEffectsEnabled(bool enabled)
    {
        _soundOn.SetActive(enabled);
        _soundOff.SetActive(!enabled);
    }

    public void OnMusicClicked()
    {
        ((SettingsPopupState)State).ToggleMusic();
    }

    public void OnSoundClicked()
    {
        ((SettingsPopupState)State).ToggleSoundEffects();
    }

    public void OnLanguageClicked()
    {
        ((SettingsPopupState)State).OpenLanguagePopup();
    }
}
