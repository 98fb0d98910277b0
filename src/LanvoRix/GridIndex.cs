using System;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// A cell of the grid. It is compared by value, so it can key dictionaries; negative
    /// components mark it invalid.
    /// </summary>
    [Serializable]
    public struct GridIndex : IEquatable<GridIndex>
    {
        public static readonly GridIndex invalid = new GridIndex(-1, -1);

        public int u;
        public int v;

        public GridIndex(int u, int v)
        {
            this.u = u;
            this.v = v;
        }

        /// <summary>
        /// The cell that holds the point, e.g. (2.7, 0.2) is in (2,0).
        /// </summary>
        public GridIndex(GridPoint point)
        {
            u = Mathf.FloorToInt(point.u);
            v = Mathf.FloorToInt(point.v);
        }

        public bool isInvalid
        {
            get { return u < 0 || v < 0; }
        }

        public bool Equals(GridIndex other)
        {
            return u == other.u && v == other.v;
        }

        public override bool Equals(object obj)
        {
            return obj is GridIndex && Equals((GridIndex)obj);
        }

        public override int GetHashCode()
        {
            return (u * 397) ^ v;
        }

        public static bool operator ==(GridIndex a, GridIndex b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GridIndex a, GridIndex b)
        {
            return !a.Equals(b);
        }

        /// <summary>
        /// "(u,v)" without a space; the grid builds its tiles' storage keys from it.
        /// </summary>
        public override string ToString()
        {
            return "(" + u + "," + v + ")";
        }
    }
}
