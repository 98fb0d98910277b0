/// <summary>
/// The starter deals: a cash offer and a gold offer, each bought once through the store.
/// </summary>
public class StarterDealsPopupState : PopupBaseState
{
    public void HandleCashIAPClicked()
    {
        Purchase(StarterDealsManager.Instance.CashProduct);
    }

    public void HandleGoldIAPClicked()
    {
        Purchase(StarterDealsManager.Instance.GoldProduct);
    }

    private static void Purchase(QUAMEZAStoreProduct product)
    {
        if (product != null)
        {
            YcoolSDKManager.instance.InitiatePurchase(product);
        }
    }
}
