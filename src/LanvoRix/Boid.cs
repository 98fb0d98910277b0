using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// A creature of the island that runs away when the player taps near it.
    /// </summary>
    [RequireComponent(typeof(CIGMovingUnit))]
    public class Boid : MonoBehaviour
    {
        private static readonly List<Boid> _boids = new List<Boid>();

        /// <summary>
        /// How near (in cells) a tap must be to scare it.
        /// </summary>
        [SerializeField]
        private float _fleeRadius = 4f;
        /// <summary>
        /// How far (in cells) it runs.
        /// </summary>
        [SerializeField]
        private float _fleeDistance = 3f;

        private void OnEnable()
        {
            _boids.Add(this);
        }

        private void OnDisable()
        {
            _boids.Remove(this);
        }

        /// <summary>
        /// Every creature near the tapped cell runs directly away from it.
        /// </summary>
        public static void RunAwayFrom(GridIndex index)
        {
            if (index.isInvalid)
            {
                return;
            }

            GridPoint tap = new GridPoint(index.u + 0.5f, index.v + 0.5f);
            foreach (Boid boid in new List<Boid>(_boids))
            {
                CIGMovingUnit unit = boid.GetComponent<CIGMovingUnit>();
                if (unit == null || unit.grid == null)
                {
                    continue;
                }

                GridPoint away = unit.position - tap;
                if (away.magnitude > boid._fleeRadius)
                {
                    continue;
                }
                if (away.magnitude <= 0f)
                {
                    away = new GridPoint(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                }
                unit.SetTargetLocation(unit.position + away.normalized.times(boid._fleeDistance));
            }
        }
    }
}
