// Stand-in for the Unity engine: a blank sprite, a named rectangle of a texture. Nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D _texture;
        [SerializeField] private Rect _rect;
        [SerializeField] private Vector2 _pivot;
        [SerializeField] private float _pixelsPerUnit = 100f;

        private Sprite() { }

        /// <summary>Makes a sprite; pivot is relative to the rectangle (0.5, 0.5 is its centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite._texture = texture;
            sprite._rect = rect;
            sprite._pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite._pixelsPerUnit = pixelsPerUnit;
            return sprite;
        }

        public Texture2D texture
        {
            get { return _texture; }
        }

        public Rect rect
        {
            get { return _rect; }
        }

        public Rect textureRect
        {
            get { return _rect; }
        }

        /// <summary>The pivot in pixels from the rectangle's bottom left corner.</summary>
        public Vector2 pivot
        {
            get { return _pivot; }
        }

        public float pixelsPerUnit
        {
            get { return _pixelsPerUnit; }
        }

        /// <summary>The sprite's box in its own space, in world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit, 0f);
                Vector3 center = new Vector3((_rect.width * 0.5f - _pivot.x) / _pixelsPerUnit, (_rect.height * 0.5f - _pivot.y) / _pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public enum SpriteAlignment
    {
        Center = 0,
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        LeftCenter = 4,
        RightCenter = 5,
        BottomLeft = 6,
        BottomCenter = 7,
        BottomRight = 8,
        Custom = 9
    }
}
