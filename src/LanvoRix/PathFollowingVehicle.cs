using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Drives back and forth along a spline, through points sampled evenly along it.
    /// </summary>
    public class PathFollowingVehicle : Vehicle
    {
        /// <summary>
        /// World units per second.
        /// </summary>
        [SerializeField]
        private float _speed = 100f;

        private Vector3[] _points;
        private int _target;
        private int _step = 1;

        /// <summary>
        /// Puts the vehicle at the start of the path, below the path's object so that it leaves
        /// with its island.
        /// </summary>
        public void Init(Splines.BezierSpline path, int pointCount)
        {
            if (path == null || pointCount < 2)
            {
                Debug.LogWarning("A path following vehicle needs a path of at least two points.", this);
                return;
            }

            _points = new Vector3[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                _points[i] = path.GetPoint(i / (float)(pointCount - 1));
            }

            transform.SetParent(path.transform, true);
            transform.position = _points[0];
            _target = 1;
            _step = 1;
        }

        private void Update()
        {
            if (_points == null)
            {
                return;
            }

            Vector3 target = _points[_target];
            transform.position = Vector3.MoveTowards(transform.position, target, _speed * Time.deltaTime);
            if (transform.position == target)
            {
                // At either end the vehicle turns round.
                if (_target + _step < 0 || _target + _step >= _points.Length)
                {
                    _step = -_step;
                }
                _target += _step;
            }
        }
    }
}
