/// <summary>
/// The islands of the game. The names key the islands' storage ("GoneGreenlandsGrid") and their
/// display names; the numbers are stored in saves, so they must not change.
/// </summary>
public enum Island
{
    None = -1,
    GoneGreenlands = 0,
    BountyBreeze = 1,
    DesertShore = 2,
    JungleSlush = 3,
    RoughRocks = 4,
    LagoonAtoll = 5
}
