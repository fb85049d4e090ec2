/*
 * Signature for a failed purchase, its product and retry flag.
 */
using BillingUnityLibraries.helpers;

namespace BillingUnityLibraries.callbacks {
	public delegate void PurchaseFailCallback(ErrorCode errorCode, string errorMessage, string productId, bool retry);
}
