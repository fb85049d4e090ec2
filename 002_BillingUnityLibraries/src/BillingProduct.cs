/*
 * Holds one product returned by an inventory query, with the currency, identifier and price all
 * kept as strings.
 */
using System.Globalization;

namespace BillingUnityLibraries
{
    public class BillingProduct
    {
        public readonly string Currency;
        public readonly string Identifier;
        public readonly string Price;

        public BillingProduct(string currency, string identifier, string price)
        {
            Currency = currency;
            Identifier = identifier;
            Price = price;
        }

        /// <summary>
        /// Parses with the invariant culture, so "9.99" gives 9.99f on any device locale. A
        /// non-numeric price throws.
        /// </summary>
        public float PriceAsFloat()
        {
            return float.Parse(Price, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            // For example, identifier "coins", price "10" and currency "EUR" give "coins-10-EUR".
            return string.Format("{0}-{1}-{2}", Identifier, Price, Currency);
        }
    }
}
