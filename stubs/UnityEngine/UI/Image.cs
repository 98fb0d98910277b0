// Stand-in for the Unity engine: a UI image holding its sprite and fill. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4
        }

        [SerializeField] private Sprite _sprite;
        [SerializeField] private Type _type = Type.Simple;
        [SerializeField] private FillMethod _fillMethod = FillMethod.Radial360;
        [SerializeField] private float _fillAmount = 1f;
        [SerializeField] private bool _preserveAspect;

        /// <summary>
        /// The setter here only stores the sprite, whereas Unity's Image also marks the graphic's
        /// layout and mesh dirty so they are rebuilt.
        /// </summary>
        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public Type type
        {
            get { return _type; }
            set { _type = value; }
        }

        public FillMethod fillMethod
        {
            get { return _fillMethod; }
            set { _fillMethod = value; }
        }

        /// <summary>How much of a filled image shows, from 0 to 1.</summary>
        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        public bool preserveAspect
        {
            get { return _preserveAspect; }
            set { _preserveAspect = value; }
        }
    }
}
