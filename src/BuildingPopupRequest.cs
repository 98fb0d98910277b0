using LanvoRix;

/// <summary>
/// Requests the building popup for one building. It opens at once, so the shop can show a
/// building's preview on top of itself.
/// </summary>
public class BuildingPopupRequest : PopupRequest
{
    public BuildingPopupRequest(Building building, CIGEnums.BuildingPopupContent content)
        : base(typeof(BuildingPopupState), false)
    {
        Building = building;
        Content = content;
    }

    public Building Building { get; private set; }
    public CIGEnums.BuildingPopupContent Content { get; private set; }
}
