// Stand-in for the Unity engine: layout groups holding their settings. Children are not moved.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// The setters here only store the value, whereas Unity's layout groups mark themselves dirty
    /// on a change so a layout rebuild runs.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] private RectOffset _padding = new RectOffset();
        [SerializeField] private TextAnchor _childAlignment = TextAnchor.UpperLeft;

        public RectOffset padding
        {
            get { return _padding; }
            set { _padding = value; }
        }

        public TextAnchor childAlignment
        {
            get { return _childAlignment; }
            set { _childAlignment = value; }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float _spacing;
        [SerializeField] private bool _childForceExpandWidth = true;
        [SerializeField] private bool _childForceExpandHeight = true;
        [SerializeField] private bool _childControlWidth = true;
        [SerializeField] private bool _childControlHeight = true;

        public float spacing
        {
            get { return _spacing; }
            set { _spacing = value; }
        }

        public bool childForceExpandWidth
        {
            get { return _childForceExpandWidth; }
            set { _childForceExpandWidth = value; }
        }

        public bool childForceExpandHeight
        {
            get { return _childForceExpandHeight; }
            set { _childForceExpandHeight = value; }
        }

        public bool childControlWidth
        {
            get { return _childControlWidth; }
            set { _childControlWidth = value; }
        }

        public bool childControlHeight
        {
            get { return _childControlHeight; }
            set { _childControlHeight = value; }
        }
    }

    /// <summary>
    /// Empty here; Unity's horizontal and vertical groups compute child sizes and place the
    /// children in a row or column.
    /// </summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        [SerializeField] private Vector2 _cellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 _spacing = Vector2.zero;
        [SerializeField] private Constraint _constraint = Constraint.Flexible;
        [SerializeField] private int _constraintCount = 2;

        public Vector2 cellSize
        {
            get { return _cellSize; }
            set { _cellSize = value; }
        }

        public Vector2 spacing
        {
            get { return _spacing; }
            set { _spacing = value; }
        }

        public Constraint constraint
        {
            get { return _constraint; }
            set { _constraint = value; }
        }

        public int constraintCount
        {
            get { return _constraintCount; }
            set { _constraintCount = Mathf.Max(1, value); }
        }
    }
}
