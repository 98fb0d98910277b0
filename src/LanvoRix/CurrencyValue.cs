/*
 * Holds a currency name and amount, serializing the amount as text and parsing it lazily, with
 * rounding to decimal places and value equality.
 */
using System;
using UnityEngine;

namespace LanvoRix
{
	[Serializable]
	public class CurrencyValue
	{
		#region Fields
		[SerializeField]
		private string currency;
		[SerializeField]
		private string stringValue;
		/// <summary>
		/// decimal.MinValue marks the amount as not yet parsed from stringValue, its only
		/// serialized form.
		/// </summary>
		private decimal value = decimal.MinValue;
		private int hash;
		#endregion

		#region Constructors
		public CurrencyValue()
		{
		}

		public CurrencyValue(string currency, decimal value)
		{
			this.currency = currency;
			this.value = value;
			this.stringValue = value.ToString();
		}
		#endregion

		#region Properties
		public string Currency
		{
			get
			{
				return currency;
			}
		}

		public decimal Value
		{
			get
			{
				if (value == decimal.MinValue)
				{
					if (string.IsNullOrEmpty(stringValue))
					{
						value = 0.0m;
						stringValue = value.ToString();
					}
					else
					{
						value = decimal.Parse(stringValue);
					}
				}
				return value;
			}
		}
		#endregion

		#region Methods
		public CurrencyValue Round(Currencies.RoundingMethod method, int precision)
		{
			decimal result = Value;
			decimal factor = 1.0m;
			// Example: Floor with precision 2 on 12.345 scales by 100 to 1234.5, floors to 1234
			// and returns 12.34; precision 0 or less rounds to whole units.
			if (precision > 0)
			{
				for (int i = 0; i < precision; i++)
				{
					factor *= 10.0m;
				}
				result *= factor;
			}

			switch (method)
			{
				case Currencies.RoundingMethod.Nearest:
					// Decimal Math.Round sends midpoints to the even neighbour, so 2.5 becomes 2.
					result = Math.Round(result);
					break;
				case Currencies.RoundingMethod.Floor:
					result = Math.Floor(result);
					break;
				case Currencies.RoundingMethod.Ceiling:
					result = Math.Ceiling(result);
					break;
			}

			if (precision > 0)
			{
				result /= factor;
			}

			return new CurrencyValue(currency, result);
		}

		public override int GetHashCode()
		{
			// Cached from the "currency:value" text; a hash of 0 is recomputed on each call.
			if (hash == 0)
			{
				hash = ToString().GetHashCode();
			}
			return hash;
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}", Currency, Value);
		}

		public override bool Equals(object obj)
		{
			CurrencyValue other = obj as CurrencyValue;
			return other != null && object.Equals(other.Currency, Currency) && other.Value == Value;
		}
		#endregion
	}
}
