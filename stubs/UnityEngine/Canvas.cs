// Stand-in for the Unity engine: the canvas that UI lives on, and groups that fade or lock a part of it.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode _renderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera _worldCamera;
        [SerializeField] private int _sortingOrder;

        /// <summary>ScreenSpaceOverlay: UI positions are screen pixels; otherwise they are world points seen by worldCamera.</summary>
        public RenderMode renderMode
        {
            get { return _renderMode; }
            set { _renderMode = value; }
        }

        public Camera worldCamera
        {
            get { return _worldCamera; }
            set { _worldCamera = value; }
        }

        public int sortingOrder
        {
            get { return _sortingOrder; }
            set { _sortingOrder = value; }
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _interactable = true;
        [SerializeField] private bool _blocksRaycasts = true;
        [SerializeField] private bool _ignoreParentGroups;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return _blocksRaycasts; }
            set { _blocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return _ignoreParentGroups; }
            set { _ignoreParentGroups = value; }
        }

        /// <summary>
        /// Whether the groups above a component (on its object and its parents, up to one that
        /// ignores its parents) all allow what the test asks, as Unity's UI checks them.
        /// </summary>
        internal static bool AllowAll(Component c, System.Func<CanvasGroup, bool> test)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!test(g)) return false;
                    if (g._ignoreParentGroups) return true;
                }
            }
            return true;
        }
    }
}
