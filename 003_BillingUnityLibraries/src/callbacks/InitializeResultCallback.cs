/*
 * Signature for the initialization outcome and its error text.
 */
namespace BillingUnityLibraries.callbacks {
	public delegate void InitializeResultCallback(bool result, string errorMessage);
}
