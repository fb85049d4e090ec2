/*
 * Signature for log messages carrying a purchase-in-progress flag.
 */
namespace BillingUnityLibraries.callbacks {
	public delegate void LogCallback(string message, bool purchaseInProgress);
}
