/*
 * Shows a popup of language buttons, one per available culture, built from a prefab on the first
 * Open and kept for later opens. A chosen culture is passed on to the popup state.
 */
using System.Collections.Generic;
using CIG.Translation;
using UnityEngine;

    public class LanguagePopupView : PopupBaseView
    {
        [SerializeField]
        private GameObject _flagButtonPrefab;
        [SerializeField]
        private Transform _contentTransform;

        private bool _switchingLanguage;
        private bool _initialized;
        
        public override void Open()
        {
            base.Open();
            // This guard keeps repeated opens from adding a second set of buttons.
            if (!_initialized)
            {
                InitializeLangButtons();
            }
        }
        
        public void OnLanguageSelected(Localization.Culture culture)
        {
            // Once a selection has been forwarded, further clicks on this view are ignored.
            if (_switchingLanguage)
            {
                return;
            }
            
            _switchingLanguage = true;
            
            (State as LanguagePopupState).SelectLanguage(culture);
        }

        private void InitializeLangButtons()
        {
            for (int i = 0, length = Localization.AvailableCultures.Length; i < length; i++)
            {
                var langButton = Instantiate(_flagButtonPrefab);
                // Passing false makes the button keep the prefab's local layout values under the
                // content transform instead of its world position.
                langButton.transform.SetParent(_contentTransform, false);
                langButton.GetComponent<LanguageItem>().Initialize(State as LanguagePopupState, Localization.AvailableCultures[i]);
            }

            _initialized = true;
        }
    }
