using System;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// A point on the grid in cell units; (u,v) is the corner of cell (u,v) and (u+0.5,v+0.5) its
    /// centre.
    /// </summary>
    [Serializable]
    public struct GridPoint
    {
        public float u;
        public float v;

        public GridPoint(float u, float v)
        {
            this.u = u;
            this.v = v;
        }

        public GridPoint(GridIndex index)
        {
            u = index.u;
            v = index.v;
        }

        public float magnitude
        {
            get { return Mathf.Sqrt(u * u + v * v); }
        }

        /// <summary>
        /// The same direction with length 1; the zero point stays zero.
        /// </summary>
        public GridPoint normalized
        {
            get
            {
                float length = magnitude;
                if (length <= 0f)
                {
                    return new GridPoint(0f, 0f);
                }
                return new GridPoint(u / length, v / length);
            }
        }

        public GridPoint times(float factor)
        {
            return new GridPoint(u * factor, v * factor);
        }

        public float DistanceTo(GridPoint other)
        {
            return (other - this).magnitude;
        }

        public static GridPoint operator +(GridPoint a, GridPoint b)
        {
            return new GridPoint(a.u + b.u, a.v + b.v);
        }

        public static GridPoint operator -(GridPoint a, GridPoint b)
        {
            return new GridPoint(a.u - b.u, a.v - b.v);
        }

        public override string ToString()
        {
            return "(" + u + "," + v + ")";
        }
    }
}
