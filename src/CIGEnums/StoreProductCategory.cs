/*
 * Store product groups read from the first field of each product line.
 */
namespace CIGEnums
{
    public enum StoreProductCategory
    {
        Shop,
        ShopSale,
        Cranes,
        StarterDeal
    }
}
