/*
 * Immutable record of one product's currency, identifier and price text. PriceAsFloat parses with
 * invariant culture, so "9.99" gives 9.99f on any device locale.
 */
using System.Globalization;

namespace BillingUnityLibraries {
	public class BillingProduct {
		public readonly string Currency;
		public readonly string Identifier;
		public readonly string Price;

		public BillingProduct(string currency, string identifier, string price) {
			Currency = currency;
			Identifier = identifier;
			Price = price;
		}

		public float PriceAsFloat() {
			return float.Parse(Price, CultureInfo.InvariantCulture);
		}

		public override string ToString() {
			return string.Format("{0}-{1}-{2}", Identifier, Price, Currency);
		}
	}
}
