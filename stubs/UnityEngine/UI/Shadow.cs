// Stand-in for the Unity engine: text and image effects holding their colour and offset. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color _effectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 _effectDistance = new Vector2(1f, -1f);
        [SerializeField] private bool _useGraphicAlpha = true;

        public Color effectColor
        {
            get { return _effectColor; }
            set { _effectColor = value; }
        }

        public Vector2 effectDistance
        {
            get { return _effectDistance; }
            // The distance is stored as given, unlike Unity, which clamps each axis to ±600.
            set { _effectDistance = value; }
        }

        public bool useGraphicAlpha
        {
            get { return _useGraphicAlpha; }
            set { _useGraphicAlpha = value; }
        }
    }

    public class Outline : Shadow
    {
    }
}
