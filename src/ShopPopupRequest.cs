/// <summary>
/// Requests the shop opened on one tab. Without enqueue the shop opens at once, on top of any
/// popup showing.
/// </summary>
public class ShopPopupRequest : PopupRequest
{
    public ShopPopupRequest(CIGEnums.ShopMenuTabs tab, bool enqueue) : base(typeof(ShopPopupState), enqueue)
    {
        Tab = tab;
    }

    public CIGEnums.ShopMenuTabs Tab { get; private set; }
}
