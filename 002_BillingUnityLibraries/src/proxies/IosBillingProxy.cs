/*
 * iOS proxy that calls functions linked into the app binary ("__Internal") with plain arguments
 * and no StringHelper packing. At initialization only the GameObject name is sent, and the config
 * is not used.
 */
using System.Runtime.InteropServices;
using BillingUnityLibraries.helpers;

namespace BillingUnityLibraries.proxies
{
    class IosBillingProxy : BillingProxy
    {
        /// <summary>
        /// The product ids are marshalled as a string array, and the count is passed alongside it
        /// for the native side.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void queryInventory(string[] productIds, int count);

        [DllImport("__Internal")]
        private static extern void initializeBilling(string gameObjectName);

        [DllImport("__Internal")]
        private static extern void startPurchase(string productId, string payload);

        [DllImport("__Internal")]
        private static extern void consumePurchase(string transactionId);

        [DllImport("__Internal")]
        private static extern void retryPurchases();

        public override void QueryInventory(string[] productIds)
        {
            // A null array throws NullReferenceException here, before any native call is made.
            queryInventory(productIds, productIds.Length);
        }

        public override void InitializeBilling(BillingConfig config)
        {
            // Native code receives this GameObject's name, which the facade made unique.
            initializeBilling(gameObject.name);
        }


        public override void StartPurchase(string productId, string payload)
        {
            startPurchase(productId, payload);
        }

        public override void ConsumePurchase(string transactionId)
        {
            consumePurchase(transactionId);
        }

        public override void RetryPurchases()
        {
            retryPurchases();
        }
    }
}
