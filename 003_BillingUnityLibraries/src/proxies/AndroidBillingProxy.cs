/*
 * Android bridge that forwards each request to a Java object obtained from a factory class,
 * passing lists as StringHelper-encoded strings. InitializeBilling must run first, because it
 * creates the _nativeProxy that every other method calls.
 */
using BillingUnityLibraries.helpers;
using UnityEngine;

namespace BillingUnityLibraries.proxies {
	internal class AndroidBillingProxy : BillingProxy {
		private AndroidJavaObject _nativeProxy;

		public override void QueryInventory(string[] productIds) {
			_nativeProxy.Call("queryInventory", StringHelper.ToStringRepresentation(productIds));
		}

		public override void InitializeBilling(BillingConfig config) {
			AndroidJavaClass billingProxyFac = new AndroidJavaClass("net.fendenor.billing.BillingProxyFactory");
			// The factory receives the name of this component's GameObject.
			_nativeProxy = billingProxyFac.CallStatic<AndroidJavaObject>("getBillingProxy", new object[] {name});
			// The market is sent as its enum name, "Google" or "Amazon", together with the public
			// key.
			_nativeProxy.Call("initializeBilling", config.GooglePlayStorePublicKey, config.MarketType.ToString());
		}

		public override string GetMarketUserId() {
			return _nativeProxy.Call<string>("getMarketUserId");
		}

		public override void StartPurchase(string productId, string payload) {
			_nativeProxy.Call("startPurchase", StringHelper.ToStringRepresentation(productId, payload));
		}

		public override void ConsumePurchase(string transactionId) {
			// The transaction id is passed raw, without StringHelper encoding.
			_nativeProxy.Call("consumePurchase", transactionId);
		}

		public override void RetryPurchases() {
			_nativeProxy.Call("retryPurchases");
		}
	}
}
