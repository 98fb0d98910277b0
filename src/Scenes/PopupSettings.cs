/*
 * Builds the settings popup and the language list, creating the list first. Settings has music and
 * sound toggle buttons, each holding on and off label objects the view keeps, plus a language
 * button and a close button. The language popup lays out flag items in a grid, from a template
 * made by LanguageItemPrefab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The settings (music, sound effects, language) and the language list.
    /// </summary>
    internal static class PopupSettings
    {
        /// <summary>
        /// The language list opens on top of the settings, so it comes first.
        /// </summary>
        public static void Build(GameSceneContext context)
        {
            BuildLanguage(context);
            BuildSettings(context);
        }

        /// <summary>
        /// The music and sound buttons each hold an on and an off look.
        /// </summary>
        private static void BuildSettings(GameSceneContext context)
        {
            SettingsPopupView view = PopupParts.View<SettingsPopupView>(context, "SettingsPopup");
            PopupParts.State<SettingsPopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "settings");
            Button music = SceneBuilder.Button(window, "MusicButton", view.OnMusicClicked);
            // Both looks are label children of the same button. Only their GameObjects go to the
            // view, so one can be shown while the other is hidden.
            SceneBuilder.SetField(view, "_musicOn", PopupParts.Label(music.gameObject, "MusicOn", "settings_music_on").gameObject);
            SceneBuilder.SetField(view, "_musicOff", PopupParts.Label(music.gameObject, "MusicOff", "settings_music_off").gameObject);
            Button sound = SceneBuilder.Button(window, "SoundButton", view.OnSoundClicked);
            SceneBuilder.SetField(view, "_soundOn", PopupParts.Label(sound.gameObject, "SoundOn", "settings_sound_on").gameObject);
            SceneBuilder.SetField(view, "_soundOff", PopupParts.Label(sound.gameObject, "SoundOff", "settings_sound_off").gameObject);
            PopupParts.Button(window, "LanguageButton", view.OnLanguageClicked, "settings_language");
            PopupParts.CloseButton(window, view);
        }

        private static void BuildLanguage(GameSceneContext context)
        {
            LanguagePopupView view = PopupParts.View<LanguagePopupView>(context, "LanguagePopup");
            PopupParts.State<LanguagePopupState>(context, view);
            GameObject window = PopupParts.Window(view);

            PopupParts.Label(window, "Title", "settings_language");
            GameObject content = PopupParts.Container(window, "Content");
            // The grid lays out the flag items the view places under _contentTransform.
            content.AddComponent<GridLayoutGroup>();
            SceneBuilder.SetField(view, "_contentTransform", content.transform);
            SceneBuilder.SetField(view, "_flagButtonPrefab", LanguageItemPrefab());
            PopupParts.CloseButton(window, view);
        }

        /// <summary>
        /// A language: its flag and native name; the whole item is the button.
        /// </summary>
        private static GameObject LanguageItemPrefab()
        {
            // The LanguageItem root is itself the clickable button, wired to its own OnClicked,
            // with a flag image and a name label as children.
            return EngineLoop.BuildPrefab(() =>
            {
                LanguageItem item = PopupParts.PrefabRoot<LanguageItem>("LanguageItem");
                PopupParts.MakeButton(item.gameObject, item.OnClicked);
                SceneBuilder.SetField(item, "_flagImage", PopupParts.Image(item.gameObject, "Flag"));
                SceneBuilder.SetField(item, "_nameLabel", PopupParts.Label(item.gameObject, "Name"));
                return item.gameObject;
            });
        }
    }
}
