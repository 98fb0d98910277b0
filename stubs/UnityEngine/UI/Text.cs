// Stand-in for the Unity engine: a UI label holding its text and how it would be set. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";
        [SerializeField] private Font _font;
        [SerializeField] private int _fontSize = 14;
        [SerializeField] private FontStyle _fontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor _alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool _supportRichText = true;
        [SerializeField] private bool _resizeTextForBestFit;
        [SerializeField] private float _lineSpacing = 1f;

        protected Text()
        {
            color = new Color(0.196f, 0.196f, 0.196f, 1f);
        }

        /// <summary>
        /// As in Unity, null is stored as an empty string, but Unity's setter also marks the mesh
        /// and layout dirty when the text changes.
        /// </summary>
        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public Font font
        {
            get { return _font; }
            set { _font = value; }
        }

        public int fontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public FontStyle fontStyle
        {
            get { return _fontStyle; }
            set { _fontStyle = value; }
        }

        public TextAnchor alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }

        public bool supportRichText
        {
            get { return _supportRichText; }
            set { _supportRichText = value; }
        }

        public bool resizeTextForBestFit
        {
            get { return _resizeTextForBestFit; }
            set { _resizeTextForBestFit = value; }
        }

        public float lineSpacing
        {
            get { return _lineSpacing; }
            set { _lineSpacing = value; }
        }
    }
}
