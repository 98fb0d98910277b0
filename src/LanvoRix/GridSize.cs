using System;

namespace LanvoRix
{
    /// <summary>
    /// An extent on the grid in cells along u and v.
    /// </summary>
    [Serializable]
    public struct GridSize
    {
        public int u;
        public int v;

        public GridSize(int u, int v)
        {
            this.u = u;
            this.v = v;
        }

        public override string ToString()
        {
            return "(" + u + "," + v + ")";
        }
    }
}
