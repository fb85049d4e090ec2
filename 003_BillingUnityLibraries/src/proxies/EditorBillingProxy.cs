/*
 * Fakes billing in the editor. Each request logs a message, then after a fixed delay feeds a
 * hand-built encoded reply into the same NativeCall handlers the Android bridge relies on. Delays
 * run as coroutines on a helper GameObject created in InitializeBilling, so that method must be
 * called before any delayed request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BillingUnityLibraries.helpers;
using UnityEngine;

namespace BillingUnityLibraries.proxies {
	/// <summary>
	/// Empty component that only hosts the proxy's coroutines.
	/// </summary>
	public class EditorMonoBehaviour : MonoBehaviour {
	}

	internal class EditorBillingProxy : BillingProxy {
		private EditorMonoBehaviour _player;

		public override void QueryInventory(string[] productIds) {
			NativeCallLog(StringHelper.ToStringRepresentation("EditiorBillingProxy queries inventory. Fake wait: 2s", false.ToString()));
			// Builds the layout NativeCallQueryInventoryResult parses: a success flag, then "p",
			// "EUR", the id and a price for each product. Prices grow by position, so ["a","b"]
			// yields a at "10" and b at "20".
			var productString = new List<string>(productIds.Length * 4 + 1);
			var fakePrice = 1;
			productString.Add(true.ToString());
			foreach (var productId in productIds) {
				productString.Add("p");
				productString.Add("EUR");
				productString.Add(productId);
				productString.Add("" + fakePrice * 10);
				fakePrice++;
			}

			string message = StringHelper.ToStringRepresentation(productString.ToArray());
			InvokeLater(() => NativeCallQueryInventoryResult(message), 2F);
		}

		public override void InitializeBilling(BillingConfig config) {
			var go = new GameObject();
			go.AddComponent<EditorMonoBehaviour>();
			// _player must be set before the InvokeLater below, which starts its coroutine on it.
			_player = go.GetComponent<EditorMonoBehaviour>();
			UnityEngine.Object.DontDestroyOnLoad(go);
			NativeCallLog(StringHelper.ToStringRepresentation("EditiorBillingProxy InitializeBilling. Fake wait: 2s", false.ToString()));

			InvokeLater(() => {
				var message = StringHelper.ToStringRepresentation(true.ToString(), null);
				NativeCallInitializeResult(message);
				NativeCallLog(StringHelper.ToStringRepresentation("Editor Proxy Initialized.", false.ToString()));
			}, 2f);
		}

		public override void StartPurchase(string productId, string payload) {
			NativeCallLog(StringHelper.ToStringRepresentation("EditiorBillingProxy StartPurchase. Fake wait: 3s", true.ToString()));
			// Each purchase gets a new GUID as its transaction id, and the payload is echoed back
			// with retry false.
			var transactionId = Guid.NewGuid().ToString();
			InvokeLater(() => NativeCallPurchaseSuccess(StringHelper.ToStringRepresentation(transactionId, productId, payload, "editorinfo", "signatureInfo", false.ToString())), 3f);
		}

		public override void ConsumePurchase(string transactionId) {
			NativeCallLog(StringHelper.ToStringRepresentation("EditiorBillingProxy ConsumePurchase applied.", true.ToString()));
		}

		public override void RetryPurchases() {
			NativeCallLog(StringHelper.ToStringRepresentation("EditiorBillingProxy RetryPurchases. Fake wait: 3s", false.ToString()));
			// Replays one fixed old purchase with retry true.
			InvokeLater(() => NativeCallPurchaseSuccess(StringHelper.ToStringRepresentation("someOldTransactionId","someOldProductId", "someOldPayLoad", "editorinfo", "signatureInfo", true.ToString())), 3f);
		}

		private void InvokeLater(Action action, float duration) {
			_player.StartCoroutine(DelayedAction(action, duration));
		}

		private IEnumerator DelayedAction(Action action, float duration) {
			// WaitForSeconds counts scaled game time.
			yield return new WaitForSeconds(duration);
			action?.Invoke();
		}
	}
}
