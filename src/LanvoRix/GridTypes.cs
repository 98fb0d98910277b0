namespace LanvoRix
{
    /// <summary>
    /// The type numbers of grid cells, as in the island's element type file; they match
    /// CIGEnums.SurfaceType (1 water, 2 sand, 3 grass, 4 rock).
    /// </summary>
    public static class GridTypes
    {
        /// <summary>
        /// No land: the sea around the island.
        /// </summary>
        public const int empty = 0;
    }
}
