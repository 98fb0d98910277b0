// Stand-in for the Unity engine: the base of the UI controls, which can be made non-interactable
// directly or by a CanvasGroup above them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private Graphic _targetGraphic;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public Graphic targetGraphic
        {
            get { return _targetGraphic; }
            set { _targetGraphic = value; }
        }

        public Image image
        {
            get { return _targetGraphic as Image; }
            set { _targetGraphic = value; }
        }

        /// <summary>Interactable itself and not locked by an enabled CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            return _interactable && CanvasGroup.AllowAll(this, g => g.interactable);
        }
    }
}
