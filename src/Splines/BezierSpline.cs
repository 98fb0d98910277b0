using UnityEngine;

namespace Splines
{
    /// <summary>
    /// A path of cubic Bézier curves joined end to end: control points 0-3 make the first curve,
    /// 3-6 the next, and so on, in the object's local space.
    /// </summary>
    public class BezierSpline : MonoBehaviour
    {
        [SerializeField]
        private Vector3[] _points = new Vector3[0];

        /// <summary>
        /// The world position at t, from 0 (start) to 1 (end). With fewer than four points the
        /// points are joined by straight lines.
        /// </summary>
        public Vector3 GetPoint(float t)
        {
            if (_points.Length == 0)
            {
                return transform.position;
            }

            t = Mathf.Clamp01(t);
            Vector3 local;
            if (_points.Length < 4)
            {
                float position = t * (_points.Length - 1);
                int i = Mathf.Min(Mathf.FloorToInt(position), _points.Length - 1);
                int next = Mathf.Min(i + 1, _points.Length - 1);
                local = Vector3.Lerp(_points[i], _points[next], position - i);
            }
            else
            {
                int curves = (_points.Length - 1) / 3;
                float position = t * curves;
                int curve = Mathf.Min(Mathf.FloorToInt(position), curves - 1);
                float s = position - curve;
                int first = curve * 3;
                float r = 1f - s;
                local = r * r * r * _points[first]
                    + 3f * r * r * s * _points[first + 1]
                    + 3f * r * s * s * _points[first + 2]
                    + s * s * s * _points[first + 3];
            }
            return transform.position + local;
        }
    }
}
