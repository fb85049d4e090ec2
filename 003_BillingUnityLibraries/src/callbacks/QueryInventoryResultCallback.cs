/*
 * Signature for the inventory outcome and parsed product list.
 */
namespace BillingUnityLibraries.callbacks {
	public delegate void QueryInventoryResultCallback(bool result, BillingProduct[] products);
}
