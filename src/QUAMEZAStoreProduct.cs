/*
 * Describes one store product and orders products for display.
 */
using System;
using LanvoRix;

/// <summary>
/// A product of the store: a currency pack, a crane pack or a starter deal. Products sort by
/// price, then by the amount of currency they give.
/// </summary>
public class QUAMEZAStoreProduct : IComparable<QUAMEZAStoreProduct>
{
    public QUAMEZAStoreProduct(CIGEnums.StoreProductCategory category, string identifier, Currencies currencies, decimal price, string formattedPrice, int craneCount, int levelCount)
    {
        Category = category;
        Identifier = identifier;
        Currencies = currencies;
        Price = price;
        FormattedPrice = formattedPrice;
        CraneCount = craneCount;
        LevelCount = levelCount;
    }

    public CIGEnums.StoreProductCategory Category { get; private set; }
    public string Identifier { get; private set; }
    public Currencies Currencies { get; private set; }
    /// <summary>
    /// Only Price and FormattedPrice can change after construction; a list sorted earlier is not
    /// re-sorted when Price changes.
    /// </summary>
    public decimal Price { get; set; }
    public string FormattedPrice { get; set; }
    public int CraneCount { get; private set; }
    public int LevelCount { get; private set; }

    public bool IsSale
    {
        // Only the ShopSale category counts as a sale.
        get { return Category == CIGEnums.StoreProductCategory.ShopSale; }
    }

    public int CompareTo(QUAMEZAStoreProduct other)
    {
        if (other == null)
        {
            // Any product sorts after null.
            return 1;
        }
        int byPrice = Price.CompareTo(other.Price);
        if (byPrice != 0)
        {
            return byPrice;
        }
        // Equal prices fall back to the summed amounts of all currencies, then to crane count.
        // Example: two products at 0.99, one with Cash:100 and one with Gold:20, compare 100 with
        // 20, so the gold product comes first.
        int byAmount = Currencies.SumValues.CompareTo(other.Currencies.SumValues);
        return byAmount != 0 ? byAmount : CraneCount.CompareTo(other.CraneCount);
    }

    public override string ToString()
    {
        return Identifier;
    }
}
