/// <summary>
/// Requests the popup of an unlock building (a building that opens the way to another island).
/// </summary>
public class UnlockBuildingPopupRequest : PopupRequest
{
    public UnlockBuildingPopupRequest(CIGUnlockBuilding building) : base(typeof(UnlockBuildingPopupState), true)
    {
        Building = building;
    }

    public CIGUnlockBuilding Building { get; private set; }
}
