namespace CIGEnums
{
    /// <summary>
    /// The shop's tabs. ShopPopupView casts the TabView index straight to this enum, so the
    /// values are the tab indices, left to right.
    /// </summary>
    public enum ShopMenuTabs
    {
        Cash = 0,
        Gold = 1,
        Cranes = 2,
        Residential = 3,
        Commercial = 4,
        Community = 5,
        Decoration = 6
    }
}
