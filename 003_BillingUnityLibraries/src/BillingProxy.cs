/*
 * Base class for the platform billing bridges. Subclasses send requests such as initialize, query,
 * purchase, consume and retry to a backend. Results come back as single strings passed to the
 * NativeCall methods. Each string is a '|'-joined list of Base64 fields decoded by StringHelper,
 * read by fixed position, and raised again as a typed C# event. A message whose event has no
 * subscriber is dropped before it is decoded. Each message must carry at least as many fields as
 * its handler reads.
 */
using BillingUnityLibraries.callbacks;
using BillingUnityLibraries.helpers;
using UnityEngine;

namespace BillingUnityLibraries {
	internal abstract class BillingProxy : MonoBehaviour {
		public event InitializeResultCallback OnInitializeResult;
		public event PurchaseFailCallback OnPurchaseFail;
		public event PurchaseSuccessCallback OnPurchaseSuccess;
		public event QueryInventoryResultCallback OnQueryInventoryResult;
		public event LogCallback OnLog;

		public abstract void QueryInventory(string[] productIds);

		public abstract void InitializeBilling(BillingConfig config);

		public virtual string GetMarketUserId() {
			return null;
		}
		
		public abstract void StartPurchase(string productId, string payload);

		public abstract void ConsumePurchase(string transactionId);

		public abstract void RetryPurchases();

		public void NativeCallLog(string message) {
			if (OnLog == null) {
				return;
			}

			var list = StringHelper.ToObjectsFromStringRepresentation(message);
			var msg = list[0];
			// TryParse leaves purchaseInProgress false when the field is not "True" or "False"
			// (case-insensitive).
			bool.TryParse(list[1], out var purchaseInProgress);
			OnLog(msg, purchaseInProgress);
		}

		public void NativeCallInitializeResult(string message) {
			if (OnInitializeResult == null) {
				return;
			}

			var list = StringHelper.ToObjectsFromStringRepresentation(message);
			bool.TryParse(list[0], out var result);
			var errorMessage = list[1];
			OnInitializeResult(result, errorMessage);
		}

		public void NativeCallPurchaseFail(string message) {
			Debug.Log("NativeCallPurchaseFail : " + message);
			if (OnPurchaseFail == null) {
				return;
			}

			var list = StringHelper.ToObjectsFromStringRepresentation(message);
			// Field 0 holds a numeric ErrorCode value; unparsable or undefined numbers become
			// UnknownError.
			var errorCode = StringHelper.ToErrorCodeFromString(list[0]);
			var errorMessage = list[1];
			var productId = list[2];
			bool.TryParse(list[3], out var retry);
			OnPurchaseFail(errorCode, errorMessage, productId, retry);
		}

		public void NativeCallPurchaseSuccess(string message) {
			Debug.Log("NativeCallPurchaseSuccess : " + message);
			if (OnPurchaseSuccess == null) {
				return;
			}

			var list = StringHelper.ToObjectsFromStringRepresentation(message);
			var transactionId = list[0];
			var productId = list[1];
			var payload = list[2];
			var transactionInfo = list[3];
			var signature = list[4];
			bool.TryParse(list[5], out var retry);
			OnPurchaseSuccess(transactionId, productId, payload, transactionInfo, signature, retry);
		}

		public void NativeCallQueryInventoryResult(string message) {
			if (OnQueryInventoryResult == null) {
				return;
			}

			var list = StringHelper.ToObjectsFromStringRepresentation(message);
			bool.TryParse(list[0], out var result);
			// Field 0 is the success flag; each product then takes four fields: the marker "p",
			// currency, id and price. With 9 fields, (9-1)/4 = 2 products start at indexes 1 and
			// 5; fields left over from a partial group are ignored.
			var productListSize = (list.Count - 1) / 4;
			var products = new BillingProduct[productListSize];
			for (var i = 0; i < productListSize; i++) {
				var index = i * 4 + 1;
				// A group not starting with "p" fails the whole result with false and null
				// products, even when earlier groups parsed.
				if (!"p".Equals(list[index])) {
					Debug.LogError("Can not parse result!:" + message);
					OnQueryInventoryResult(false, null);
					return;
				}

				var currency = list[index + 1];
				var productIdentifier = list[index + 2];
				var price = list[index + 3];
				products[i] = new BillingProduct(currency, productIdentifier, price);
			}

			OnQueryInventoryResult(result, products);
		}
	}
}
