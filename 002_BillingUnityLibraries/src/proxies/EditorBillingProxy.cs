using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BillingUnityLibraries.helpers;
using UnityEngine;

namespace BillingUnityLibraries.proxies
{
    /// <summary>
    /// Empty component used only as a host for coroutines.
    /// </summary>
    public class EditorMonoBehaviour : MonoBehaviour
    {
    }
    class EditorBillingProxy : BillingProxy
    {
        /// <summary>
        /// Stays null until InitializeBilling, so InvokeLater throws NullReferenceException before
        /// then.
        /// </summary>
        private EditorMonoBehaviour _player;
        public override void QueryInventory(string[] productIds)
        {
            NativeCallLog("EditiorBillingProxy queries inventory. Fake wait: 2s");
            // The capacity is the one flag field plus four fields per product, the layout
            // NativeCallQueryInventoryResult parses.
            List<string> response = new List<string>(productIds.Length*4 + 1);
            var randomProduct = 1;
            // true + "" gives "True", which the base parser accepts.
            response.Add(true + "");
            foreach (var productId in productIds)
            {
                response.Add("p");
                response.Add("EUR");
                response.Add(productId);
                // Prices rise by ten per product. For example, ids ["a","b"] give "a" at "10" EUR
                // and "b" at "20" EUR.
                response.Add("" + (randomProduct * 10));
                randomProduct++;
            }
            var result = StringHelper.ToStringRepresentation(response.ToArray());

            InvokeLater(() => NativeCallQueryInventoryResult(result), 2);
        }

        public override void InitializeBilling(BillingConfig config)
        {
            // Each call creates another host. DontDestroyOnLoad keeps pending delays running
            // across scene loads.
            GameObject player = new GameObject();
            player.AddComponent<EditorMonoBehaviour>();
            _player = player.GetComponent<EditorMonoBehaviour>();
            DontDestroyOnLoad(player);

            NativeCallLog("EditiorBillingProxy InitializeBilling. Fake wait: 2s");

            InvokeLater(() =>
            {
                // The null error message goes through the sentinel and decodes back to null.
                string result = StringHelper.ToStringRepresentation(true.ToString(), null);
                NativeCallInitializeResult(result);
                NativeCallLog("Editor Proxy Initialized.");
            }, 2);
        }

        public override void StartPurchase(string productId, string payload)
        {
            NativeCallLog("EditiorBillingProxy StartPurchase. Fake wait: 3s");
            // A fresh GUID is made for each purchase, so every simulated transaction id differs.
            var transactionId = Guid.NewGuid().ToString();
            InvokeLater(
                () =>
                NativeCallPurchaseSuccess(StringHelper.ToStringRepresentation(transactionId, productId, payload,
                    "editorinfo", "signatureInfo", false.ToString())), 3);
        }

        /// <summary>
        /// Only logs. No purchase state is kept, so nothing is removed.
        /// </summary>
        public override void ConsumePurchase(string transactionId)
        {
            NativeCallLog("EditiorBillingProxy ConsumePurchase applied.");
            Debug.Log("ConsumePurchase");
        }

        public override void RetryPurchases()
        {
            NativeCallLog("EditiorBillingProxy RetryPurchases. Fake wait: 3s");
            InvokeLater(
                () =>
                NativeCallPurchaseSuccess(StringHelper.ToStringRepresentation("someOldTransactionId", "someOldProductId",
                    "someOldPayLoad", "editorinfo", "signatureInfo", true.ToString())), 3);
        }

        private void InvokeLater(Action action, float duration)
        {
            _player.StartCoroutine(DelayedAction(action, duration));
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a time scale of zero holds the callback back
        /// indefinitely.
        /// </summary>
        private IEnumerator DelayedAction(Action action, float duration)
        {
            yield return new WaitForSeconds(duration);
            if (action != null)
            {
                action();
            }
        }
    }
}
