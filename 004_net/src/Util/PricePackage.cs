/*
 * Turns a price popup description into an amount plus a currency kind; the type "GEMS" maps to
 * gems, and every other type string maps to coins.
 */
using net.fendenor.ginrummy;

namespace Util
{
    public class PricePackage
    {
        public long amount;
        public PricePackageType type;

        public PricePackage(PricePopupInfo pricePopupInfo)
        {
            amount = pricePopupInfo.amount;
            if (pricePopupInfo.type.Equals("GEMS"))
            {
                type = PricePackageType.PricePackageGems;
            }
            else
            {
                type = PricePackageType.PricePackageCoins;
            }
        }
    }
}
