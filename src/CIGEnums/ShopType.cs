/*
 * Shop pages: gold and cash, each with a sale page, then cranes and four building categories.
 */
namespace CIGEnums
{
    public enum ShopType
    {
        Shop_gold,
        Shop_goldSale,
        Shop_cash,
        Shop_cashSale,
        Shop_cranes,
        Shop_residential,
        Shop_commercial,
        Shop_community,
        Shop_decorations
    }
}
