/*
 * Android proxy that gets a Java object from a factory class at initialization and forwards each
 * request to it. Multi-value arguments are packed with StringHelper, while a single transaction id
 * is passed as is.
 */
using BillingUnityLibraries.helpers;
using UnityEngine;

namespace BillingUnityLibraries.proxies
{
    class AndroidBillingProxy : BillingProxy
    {
        /// <summary>
        /// Stays null until InitializeBilling, so any other request made before then throws
        /// NullReferenceException.
        /// </summary>
        private AndroidJavaObject _nativeProxy;

        public override void QueryInventory(string[] productIds)
        {
            _nativeProxy.Call("queryInventory", StringHelper.ToStringRepresentation(productIds));
        }

        public override void InitializeBilling(BillingConfig config)
        {
            var proxyFactory = new AndroidJavaClass("net.fendenor.billing.BillingProxyFactory");
            // The Java side receives this GameObject's name, which the facade made unique.
            _nativeProxy = proxyFactory.CallStatic<AndroidJavaObject>("getBillingProxy", gameObject.name);
            _nativeProxy.Call("initializeBilling",
                config.GooglePlayStorePublicKey, config.MarketType.ToString());
        }

        public override void StartPurchase(string productId, string payload)
        {
            _nativeProxy.Call("startPurchase", StringHelper.ToStringRepresentation(productId, payload));
        }

        public override void ConsumePurchase(string transactionId)
        {
            // Sent raw, without StringHelper encoding, unlike the other arguments.
            _nativeProxy.Call("consumePurchase", transactionId);
        }

        public override void RetryPurchases()
        {
            _nativeProxy.Call("retryPurchases");
        }
    }
}
