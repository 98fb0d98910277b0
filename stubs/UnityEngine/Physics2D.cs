// Stand-in for the Unity engine: 2D colliders as boxes, and point queries over the live ones.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        /// <summary>Every active, enabled collider whose box holds the point (z is ignored).</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType(typeof(Collider2D)))
            {
                if (c.OverlapPoint(point)) result.Add(c);
            }
            return result.ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D[] all = OverlapPointAll(point);
            return all.Length > 0 ? all[0] : null;
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 _offset;
        [SerializeField] private bool _isTrigger;

        public Vector2 offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        public bool isTrigger
        {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }

        /// <summary>The world box of the collider; an empty box at its centre unless the shape says more.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(_offset), Vector3.zero); }
        }

        /// <summary>Whether the point lies in the collider's box; a disabled or inactive collider holds none.</summary>
        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled) return false;
            Bounds b = bounds;
            Vector3 min = b.min, max = b.max;
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _size = Vector2.one;

        public Vector2 size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>The box at the transform's position plus offset (both in the object's scale), its size scaled by lossyScale.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 extent = new Vector3(Mathf.Abs(_size.x * scale.x), Mathf.Abs(_size.y * scale.y), 0f);
                return new Bounds(transform.TransformPoint(offset), extent);
            }
        }
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] private bool _isKinematic;

        public bool isKinematic
        {
            get { return _isKinematic; }
            set { _isKinematic = value; }
        }
    }
}
