using System.Collections.Generic;
using CIG.Translation;
using LanvoRix;

/// <summary>
/// Small helpers for showing currencies and counts.
/// </summary>
public static class CIGUtilities
{
    public static bool HasCash(Currencies currencies)
    {
        return currencies.Contains("Cash");
    }

    public static bool HasGold(Currencies currencies)
    {
        return currencies.Contains("Gold");
    }

    /// <summary>
    /// True when a count takes the singular form of a title ("1 house" against "5 houses").
    /// </summary>
    public static bool IsSingular(int count)
    {
        return count == 1;
    }

    /// <summary>
    /// The non-zero amounts as "100 cash, 5 gold": each amount followed by its currency's
    /// translation (key: the currency name in lower case).
    /// </summary>
    public static ILocalizedString LocalizedString(Currencies currencies)
    {
        List<ILocalizedString> parts = new List<ILocalizedString>();
        foreach (CurrencyValue value in currencies.Values)
        {
            if (value.Value == 0m)
            {
                continue;
            }
            if (parts.Count > 0)
            {
                parts.Add(Localization.Literal(", "));
            }
            parts.Add(Localization.Format("{0} {1}", Localization.Integer(value.Value), Localization.Key(value.Currency.ToLowerInvariant())));
        }
        return parts.Count > 0 ? Localization.Concat(parts.ToArray()) : Localization.EmptyLocalizedString;
    }
}
