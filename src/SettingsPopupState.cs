/*
 * Keeps the settings popup in step with CIGSettings. Opening the popup and each toggle flip or
 * read the stored flags, then UpdateView pushes both flags to the view. The language choice is
 * handed off to a separate popup request.
 */
using IXBERO.Core;

/// <summary>
/// The settings: music and sound effects on or off, and the language.
/// </summary>
public class SettingsPopupState : PopupBaseState
{
    private SettingsPopupView SettingsView
    {
        // The cast throws if the popup's view is not a SettingsPopupView.
        get { return (SettingsPopupView)View; }
    }

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        UpdateView();
    }

    public void ToggleMusic()
    {
        // The stored setting changes first, and then the view is redrawn from CIGSettings, not
        // from the view's own state.
        CIGSettings.Instance.MusicEnabled = !CIGSettings.Instance.MusicEnabled;
        UpdateView();
    }

    public void ToggleSoundEffects()
    {
        CIGSettings.Instance.SoundEffectsEnabled = !CIGSettings.Instance.SoundEffectsEnabled;
        UpdateView();
    }

    public void OpenLanguagePopup()
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new LanguagePopupRequest());
    }

    private void UpdateView()
    {
        SettingsView.SetMusicEnabled(CIGSettings.Instance.MusicEnabled);
        SettingsView.SetSoundEffectsEnabled(CIGSettings.Instance.SoundEffectsEnabled);
    }
}
