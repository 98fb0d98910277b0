/*
 * Keeps a UI button's clickable state and its look in step. Setting Interactable stores the flag,
 * passes it to the Button, then swaps the image sprite, the label color and the shadow color
 * between the two serialized sets. In the code shown, UpdateLook runs only from that setter, so
 * the serialized _interactable value does not restyle the button until the property is assigned.
 */
using UnityEngine;
using UnityEngine.UI;


namespace CIG
{
    [ExecuteInEditMode]
    public class InteractableButton : MonoBehaviour
    {
        #region Serialized Properties
        [SerializeField] private Image _image;
        [SerializeField] private Button _button;
        [SerializeField] private LocalizedText _text;
        [SerializeField] private Shadow _textShadow;
        [SerializeField] private bool _interactable;


        [Space(8)]
        [SerializeField] private Sprite _interactableButtonSprite;
        [SerializeField] private Color _interactableTextColor;
        [SerializeField] private Color _interactableTextOutlineColor;

        [Space(8)]
        [SerializeField] private Sprite _nonInteractableButtonSprite;
        [SerializeField] private Color _nonInteractableTextColor;
        [SerializeField] private Color _nonInteractableTextOutlineColor;
        #endregion



        #region Public API
        public bool Interactable
        {
            get { return _interactable; }
            set
            {
                _interactable = value;
                // Unlike the visuals in UpdateLook, _button is used without a null check, so it
                // has to be assigned before the setter runs.
                _button.interactable = value;
                UpdateLook();
            }
        }


        public void SetText(Translation.ILocalizedString text)
        {
            _text.LocalizedString = text;
        }
        #endregion


        #region Private Methods
        private void UpdateLook()
        {
            // Each visual is checked for null on its own, so a button with no label or shadow
            // still gets its sprite updated. A false flag picks the non-interactable asset.
            if (_image != null)
            {
                _image.sprite = !_interactable ? _nonInteractableButtonSprite : _interactableButtonSprite;
            }

            if (_text != null)
            {
                _text.TextField.color = !_interactable ? _nonInteractableTextColor : _interactableTextColor;
            }

            if (_textShadow != null)
            {
                _textShadow.effectColor = !_interactable ? _nonInteractableTextOutlineColor : _interactableTextOutlineColor;
            }
        }
        #endregion
    }
}
