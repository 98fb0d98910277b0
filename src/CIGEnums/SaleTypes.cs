/*
 * The two currencies a sale can be in: cash or gold.
 */
namespace CIGEnums
{
    public enum SaleTypes
    {
        Cash,
        Gold
    }
}
