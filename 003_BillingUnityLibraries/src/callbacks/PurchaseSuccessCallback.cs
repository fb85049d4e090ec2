/*
 * Signature for a completed purchase with its transaction details.
 */
namespace BillingUnityLibraries.callbacks {
	public delegate void PurchaseSuccessCallback(string transactionId, string productId, string payload, string transactionInfo, string signature, bool retry);
}
