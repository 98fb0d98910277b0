// Stand-in for the Unity engine: a text entry field. Nothing is typed on a device here; the
// Player's "type" command and tests set text as a user's typing would, which runs onValueChanged
// and shows the text (as asterisks for a password) in textComponent.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string _text = "";
        [SerializeField] private Text _textComponent;
        [SerializeField] private ContentType _contentType = ContentType.Standard;
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return _text; }
            set
            {
                string newText = value ?? "";
                if (_text == newText) return;
                _text = newText;
                if (_textComponent != null) _textComponent.text = shownText;
                _onValueChanged.Invoke(newText);
            }
        }

        /// <summary>The text as the field shows it: asterisks for a password or pin.</summary>
        public string shownText
        {
            get { return _contentType == ContentType.Password || _contentType == ContentType.Pin ? new string('*', _text.Length) : _text; }
        }

        public Text textComponent
        {
            get { return _textComponent; }
            set { _textComponent = value; }
        }

        public ContentType contentType
        {
            get { return _contentType; }
            set { _contentType = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }
    }
}
