/*
 * Delegate signatures shared by the facade's and the proxies' events. Their parameter order
 * matches the field order decoded from proxy messages.
 */
namespace BillingUnityLibraries.callbacks
{
    public delegate void InitializeResultCallback(bool result, string errorMessage);

    public delegate void PurchaseSuccessCallback(
        string transactionId, string productId, string payload, string transactionInfo, string signature, bool retry);

    public delegate void PurchaseFailCallback(string errorMessage, string productId, bool retry);

    public delegate void QueryInventoryResultCallback(bool result, BillingProduct[] products);

    public delegate void LogCallback(string message);
}
