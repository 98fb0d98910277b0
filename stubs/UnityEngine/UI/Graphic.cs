// Stand-in for the Unity engine: the base of the visible UI components, holding colour and material.
// Nothing is drawn; the rectangle is used only to find what lies under the pointer.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material _defaultGraphicMaterial;

        [SerializeField] private Color _color = Color.white;
        [SerializeField] private Material _material;
        [SerializeField] private bool _raycastTarget = true;

        /// <summary>The material used when none is set, the same object every time.</summary>
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (_defaultGraphicMaterial == null)
                {
                    _defaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
                    _defaultGraphicMaterial.name = "Default UI Material";
                }
                return _defaultGraphicMaterial;
            }
        }

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public virtual Material material
        {
            get { return _material != null ? _material : defaultGraphicMaterial; }
            set { _material = value; }
        }

        public virtual bool raycastTarget
        {
            get { return _raycastTarget; }
            set { _raycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>The nearest enabled canvas above the graphic, if any.</summary>
        public Canvas canvas
        {
            get
            {
                foreach (Canvas c in GetComponentsInParent<Canvas>())
                {
                    if (c.enabled) return c;
                }
                return null;
            }
        }

        /// <summary>The outermost canvas, whose render mode and camera the canvases inside it share.</summary>
        private Canvas RootCanvas
        {
            get
            {
                Canvas[] canvases = GetComponentsInParent<Canvas>();
                return canvases.Length > 0 ? canvases[canvases.Length - 1] : null;
            }
        }

        /// <summary>Whether a pointer at this screen position hits the graphic, as the event system's raycast asks.</summary>
        internal bool IsRaycastHit(Vector2 screenPoint)
        {
            if (!IsActive() || !_raycastTarget) return false;
            if (!CanvasGroup.AllowAll(this, g => g.blocksRaycasts)) return false;
            return ContainsScreenPoint(screenPoint);
        }

        /// <summary>
        /// Whether the rectangle holds the screen point. Under no canvas or a screen-space overlay
        /// canvas the rectangle's world position is in screen pixels; under any other canvas it is
        /// turned into pixels by the root canvas's camera (or the main camera).
        /// </summary>
        internal bool ContainsScreenPoint(Vector2 screenPoint)
        {
            RectTransform rt = rectTransform;
            if (rt == null) return false;
            Rect r = rt.rect;
            Vector3 a = rt.TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            Vector3 b = rt.TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            Canvas c = RootCanvas;
            if (c != null && c.renderMode != RenderMode.ScreenSpaceOverlay)
            {
                Camera cam = c.worldCamera != null ? c.worldCamera : Camera.main;
                if (cam == null) return false;
                a = cam.WorldToScreenPoint(a);
                b = cam.WorldToScreenPoint(b);
            }
            return screenPoint.x >= Mathf.Min(a.x, b.x) && screenPoint.x <= Mathf.Max(a.x, b.x)
                && screenPoint.y >= Mathf.Min(a.y, b.y) && screenPoint.y <= Mathf.Max(a.y, b.y);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool _maskable = true;

        public bool maskable
        {
            get { return _maskable; }
            set { _maskable = value; }
        }
    }
}
