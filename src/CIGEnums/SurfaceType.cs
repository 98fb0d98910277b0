namespace CIGEnums
{
    /// <summary>
    /// Ground type of a grid cell, the int read from the island's grid file (GridTile
    /// requiredGridType holds one of these, 3 by default). NONE as a requirement means any ground;
    /// as a cell type it is no land. The lower-case name makes the key "surfacetype_x".
    /// </summary>
    public enum SurfaceType
    {
        NONE = 0,
        Water = 1,
        Sand = 2,
        Grass = 3,
        Rock = 4
    }
}
