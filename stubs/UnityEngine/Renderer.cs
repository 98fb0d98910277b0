// Stand-in for the Unity engine: renderers that hold their material, sorting and bounds. Nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material _sharedMaterial;
        [SerializeField] private int _sortingOrder;
        [SerializeField] private string _sortingLayerName = "Default";
        [SerializeField] private bool _receiveShadows = true;
        [SerializeField] private ShadowCastingMode _shadowCastingMode = ShadowCastingMode.On;
        private bool _materialIsOwnCopy;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set
            {
                _sharedMaterial = value;
                _materialIsOwnCopy = false;
            }
        }

        /// <summary>
        /// The renderer's own material: the first read copies the shared material, as Unity does,
        /// so changes to it touch this renderer only.
        /// </summary>
        public Material material
        {
            get
            {
                if (!_materialIsOwnCopy && _sharedMaterial != null)
                {
                    Material copy = new Material(_sharedMaterial);
                    copy.name = _sharedMaterial.name + " (Instance)";
                    _sharedMaterial = copy;
                    _materialIsOwnCopy = true;
                }
                return _sharedMaterial;
            }
            set
            {
                _sharedMaterial = value;
                _materialIsOwnCopy = true;
            }
        }

        public int sortingOrder
        {
            get { return _sortingOrder; }
            set { _sortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { return _sortingLayerName; }
            set { _sortingLayerName = string.IsNullOrEmpty(value) ? "Default" : value; }
        }

        public int sortingLayerID
        {
            get { return SortingLayer.NameToID(_sortingLayerName); }
            set { _sortingLayerName = SortingLayer.IDToName(value) ?? "Default"; }
        }

        public bool receiveShadows
        {
            get { return _receiveShadows; }
            set { _receiveShadows = value; }
        }

        public ShadowCastingMode shadowCastingMode
        {
            get { return _shadowCastingMode; }
            set { _shadowCastingMode = value; }
        }

        /// <summary>The world box of what is drawn: an empty box at the object's position unless the kind of renderer knows better.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        /// <summary>A local box placed in the world by the object's position and scale.</summary>
        internal Bounds ToWorld(Bounds local, bool flipX, bool flipY)
        {
            Vector3 c = local.center;
            if (flipX) c.x = -c.x;
            if (flipY) c.y = -c.y;
            Vector3 scale = transform.lossyScale;
            Vector3 size = Vector3.Scale(local.size, scale);
            return new Bounds(transform.TransformPoint(c), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _flipX;
        [SerializeField] private bool _flipY;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool flipX
        {
            get { return _flipX; }
            set { _flipX = value; }
        }

        public bool flipY
        {
            get { return _flipY; }
            set { _flipY = value; }
        }

        /// <summary>The sprite's box around the object's position, scaled with it.</summary>
        public override Bounds bounds
        {
            get { return _sprite == null ? base.bounds : ToWorld(_sprite.bounds, _flipX, _flipY); }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
        /// <summary>The box of the mesh in the MeshFilter beside this renderer.</summary>
        public override Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null) return base.bounds;
                return ToWorld(filter.sharedMesh.bounds, false, false);
            }
        }
    }
}
