/*
 * Holds amounts per currency name as a list of CurrencyValue entries and does arithmetic on whole
 * sets. Each operator builds a new list and a new Currencies, so both operands stay unchanged.
 * Lookups go through GetValue, which treats a missing currency as 0, so addition, subtraction and
 * Covers work across sets with different currencies. TryParse and ToString convert to and from the
 * comma-separated text. ToStorage and FromStorage map each currency name to its amount as
 * invariant-culture text, and FromStorage is the one member that replaces the list in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using IXBERO.Storage;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// An immutable set of currency amounts ("Cash", "Gold", "XP"), one entry per currency. Text
    /// form: "Cash:100,Gold:5" (invariant culture), as read by TryParse and written by ToString.
    /// </summary>
    [Serializable]
    public class Currencies : IStorable
    {
        public enum RoundingMethod
        {
            Nearest,
            Floor,
            Ceiling
        }

        public const string XPCurrency = "XP";

        /// <summary>
        /// Serialized by Unity; entries stay in the order their currencies were first added, and
        /// ToString and Combine keep that order.
        /// </summary>
        [SerializeField]
        private List<CurrencyValue> _values = new List<CurrencyValue>();

        public Currencies()
        {
        }

        public Currencies(string currency, decimal value)
        {
            _values.Add(new CurrencyValue(currency, value));
        }

        private Currencies(List<CurrencyValue> values)
        {
            // Takes the list as given, without copying; the callers below always pass a list they
            // have just built.
            _values = values;
        }

        public static Currencies Zero
        {
            // Builds a new empty set on every read, so callers never share one instance.
            get { return new Currencies(); }
        }

        public IList<CurrencyValue> Values
        {
            // A read-only view of the current list; after FromStorage replaces the list, a view
            // taken earlier still shows the old entries.
            get { return _values.AsReadOnly(); }
        }

        /// <summary>
        /// The sum of every amount, whatever its currency.
        /// </summary>
        public decimal SumValues
        {
            get
            {
                // Adds amounts of different currencies together, e.g. Cash:100,Gold:5 gives 105.
                decimal sum = 0m;
                foreach (CurrencyValue value in _values)
                {
                    sum += value.Value;
                }
                return sum;
            }
        }

        /// <summary>
        /// The amount of one currency, 0 if it is not in the set.
        /// </summary>
        public decimal GetValue(string currency)
        {
            foreach (CurrencyValue value in _values)
            {
                // Exact, case-sensitive match; the first entry with this name wins.
                if (value.Currency == currency)
                {
                    return value.Value;
                }
            }
            return 0m;
        }

        /// <summary>
        /// True if the set holds a non-zero amount of exactly this currency.
        /// </summary>
        public bool Contains(string currency)
        {
            return GetValue(currency) != 0m;
        }

        /// <summary>
        /// True if the set holds a non-zero amount of a currency whose name contains the given
        /// text, ignoring case ("cash" matches "Cash").
        /// </summary>
        public bool ContainsApproximate(string currency)
        {
            foreach (CurrencyValue value in _values)
            {
                // Zero entries never match, and null names are skipped before IndexOf is called on
                // them.
                if (value.Value != 0m && value.Currency != null
                    && value.Currency.IndexOf(currency, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsEmpty()
        {
            // True both for a set with no entries and for one whose entries are all zero.
            foreach (CurrencyValue value in _values)
            {
                if (value.Value != 0m)
                {
                    return false;
                }
            }
            return true;
        }

        public Currencies WithoutXPCurrency()
        {
            List<CurrencyValue> values = new List<CurrencyValue>();
            foreach (CurrencyValue value in _values)
            {
                // Compares by exact name, so a currency spelled "xp" stays in the result.
                if (value.Currency != XPCurrency)
                {
                    values.Add(value);
                }
            }
            return new Currencies(values);
        }

        /// <summary>
        /// True if every amount in cost is covered by this set.
        /// </summary>
        public bool Covers(Currencies cost)
        {
            // Only cost's entries are checked, so currencies this set has but cost lacks do not
            // matter. A cost currency missing here counts as 0, so any positive amount of it
            // fails. Example: Cash:100 covers Cash:60 but not Cash:60,Gold:1.
            foreach (CurrencyValue value in cost._values)
            {
                if (value.Value > GetValue(value.Currency))
                {
                    return false;
                }
            }
            return true;
        }

        public static Currencies operator +(Currencies a, Currencies b)
        {
            return Combine(a, b, 1m);
        }

        public static Currencies operator -(Currencies a, Currencies b)
        {
            return Combine(a, b, -1m);
        }

        public static Currencies operator *(Currencies a, decimal factor)
        {
            List<CurrencyValue> values = new List<CurrencyValue>();
            foreach (CurrencyValue value in a._values)
            {
                // Scales every entry, e.g. Cash:10 times 1.5 gives Cash:15.0; entries are kept
                // even when the product is zero.
                values.Add(new CurrencyValue(value.Currency, value.Value * factor));
            }
            return new Currencies(values);
        }

        private static Currencies Combine(Currencies a, Currencies b, decimal sign)
        {
            List<CurrencyValue> values = new List<CurrencyValue>();
            foreach (CurrencyValue value in a._values)
            {
                // Every currency of a keeps its position and gets b's amount added or subtracted,
                // and results may be negative. Example: Cash:5,Gold:2 minus Gold:3,XP:1 gives
                // Cash:5,Gold:-1 here, and the next loop adds XP:-1.
                values.Add(new CurrencyValue(value.Currency, value.Value + sign * b.GetValue(value.Currency)));
            }
            foreach (CurrencyValue value in b._values)
            {
                // Only currencies absent from a are appended, in b's order, so none is counted
                // twice.
                if (a.IndexOf(value.Currency) < 0)
                {
                    values.Add(new CurrencyValue(value.Currency, sign * value.Value));
                }
            }
            return new Currencies(values);
        }

        private int IndexOf(string currency)
        {
            for (int i = 0; i < _values.Count; i++)
            {
                if (_values[i].Currency == currency)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Parses "Name:amount" entries separated by commas, e.g. "Cash:100,Gold:5". Fails on an
        /// empty text or on any malformed entry.
        /// </summary>
        public static bool TryParse(string text, out Currencies currencies)
        {
            currencies = null;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            Currencies result = new Currencies();
            foreach (string entry in text.Split(','))
            {
                string[] parts = entry.Split(':');
                decimal amount;
                // An entry fails if it has no colon or more than one, an empty name, or an amount
                // the invariant culture cannot read; a trailing comma, as in "Cash:1,", also
                // fails. One bad entry rejects the whole text and leaves currencies null.
                if (parts.Length != 2 || parts[0].Trim().Length == 0
                    || !decimal.TryParse(parts[1].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
                {
                    return false;
                }
                // Adding instead of appending merges repeated names, so Cash:1,Cash:2 parses as
                // Cash:3.
                result = result + new Currencies(parts[0].Trim(), amount);
            }
            currencies = result;
            return true;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (CurrencyValue value in _values)
            {
                if (builder.Length > 0)
                {
                    builder.Append(',');
                }
                // Decimals keep their scale in invariant form, e.g. 15.0 stays 15.0, and TryParse
                // reads that text back to the same value.
                builder.Append(value.Currency).Append(':').Append(value.Value.ToString(CultureInfo.InvariantCulture));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Stored as currency name to amount text (invariant culture).
        /// </summary>
        public IDictionary<string, object> ToStorage()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (CurrencyValue value in _values)
            {
                // Assigning through the indexer means a later entry with the same name overwrites
                // an earlier one.
                dict[value.Currency] = value.Value.ToString(CultureInfo.InvariantCulture);
            }
            return dict;
        }

        public void FromStorage(IDictionary<string, object> dict)
        {
            // Starts from an empty list, so entries held before the call are dropped rather than
            // merged.
            _values = new List<CurrencyValue>();
            foreach (KeyValuePair<string, object> pair in dict)
            {
                // Reads each value with the invariant culture, which matches the text ToStorage
                // writes.
                decimal amount = Convert.ToDecimal(pair.Value, CultureInfo.InvariantCulture);
                _values.Add(new CurrencyValue(pair.Key, amount));
            }
        }
    }
}
