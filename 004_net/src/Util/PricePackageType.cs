/*
 * Two package kinds, coins and gems, valued 0 and 1.
 */
namespace Util
{
	public enum PricePackageType
	{
		PricePackageCoins = 0,
		PricePackageGems = 1
	}
}
