/*
 * Abstract component base for the platform proxies. Subclasses implement the request methods, and
 * results arrive through the NativeCall methods as one string in the StringHelper format. Those
 * methods decode it into typed values and raise the matching event. Each NativeCall method returns
 * without decoding when its event has no subscriber, so the message is dropped.
 */
using System;
using BillingUnityLibraries.callbacks;
using BillingUnityLibraries.helpers;
using UnityEngine;


namespace BillingUnityLibraries
{
    internal abstract class BillingProxy : MonoBehaviour
    {
        //events
        public event InitializeResultCallback OnInitializeResult;
        public event PurchaseFailCallback OnPurchaseFail;
        public event PurchaseSuccessCallback OnPurchaseSuccess;
        public event QueryInventoryResultCallback OnQueryInventoryResult;
        public event LogCallback OnLog;

        //Native Methods
        public void NativeCallLog(string message)
        {
            if (OnLog != null)
            {
                OnLog(message);
            }
        }

        /// <summary>
        /// Expects two fields: the result flag, then the error message, which may decode to null.
        /// </summary>
        public void NativeCallInitializeResult(string message)
        {
            if (OnInitializeResult == null)
            {
                return;
            }
            var split = StringHelper.ToObjectsFromStringRepresentation(message);

            bool resultBool = false;
            // TryParse ignores case and accepts the "True" that bool.ToString produces. An
            // unparseable flag leaves the result false.
            bool.TryParse(split[0], out resultBool);

            string errorMessage = split[1];
            OnInitializeResult(resultBool, errorMessage);
        }

        /// <summary>
        /// Expects three fields, in the order error message, product id, retry flag.
        /// </summary>
        public void NativeCallPurchaseFail(string message)
        {
            Debug.Log("NativeCallPurchaseFail : " + message);
            if (OnPurchaseFail == null)
            {
                return;
            }

            var split = StringHelper.ToObjectsFromStringRepresentation(message);
            string errorMessage = split[0];
            string productId = split[1];
            bool retry;
            bool.TryParse(split[2], out retry);
            OnPurchaseFail(errorMessage, productId, retry);
        }

        /// <summary>
        /// Expects six fields in the delegate's parameter order. The sixth field is the retry flag.
        /// </summary>
        public void NativeCallPurchaseSuccess(string message)
        {
            Debug.Log("NativeCallPurchaseSuccess : " + message);

            if (OnPurchaseSuccess == null)
            {
                return;
            }
            var split = StringHelper.ToObjectsFromStringRepresentation(message);
            string transactionId = split[0];
            string productId = split[1];
            string payload = split[2];
            string transactionInfo = split[3];
            string signature = split[4];
            bool retry;
            bool.TryParse(split[5], out retry);
            OnPurchaseSuccess(transactionId, productId, payload, transactionInfo, signature, retry);
        }

        /// <summary>
        /// Expects the result flag followed by groups of four fields: the marker "p", the currency,
        /// the identifier and the price.
        /// </summary>
        public void NativeCallQueryInventoryResult(string message)
        {
            if (OnQueryInventoryResult == null)
            {
                return;
            }
            var split = StringHelper.ToObjectsFromStringRepresentation(message);
            bool resultBoool;
            bool.TryParse(split[0], out resultBoool);

            // Integer division drops an incomplete trailing group. For example, 9 fields give
            // (9-1)/4 = 2 products, and so do 10 fields, with the last field ignored.
            int productCount = (split.Count - 1)/4;
            BillingProduct[] products = new BillingProduct[productCount];
            for (int i = 0; i < productCount; i++)
            {
                var startIndex = (i*4) + 1;
                // A group that does not start with the marker aborts the whole result, which is
                // reported as failure with a null array even if the flag was true.
                if (!"p".Equals(split[startIndex]))
                {
                    Debug.LogError("Can not parse result!:" + message);
                    OnQueryInventoryResult(false, null);
                    return;
                }
                // The field order currency, identifier, price matches the BillingProduct
                // constructor.
                products[i] = new BillingProduct(split[startIndex + 1], split[startIndex + 2], split[startIndex + 3]);
            }
            OnQueryInventoryResult(resultBoool, products);
        }


        //Native Dependent Methods
        public abstract void QueryInventory(string[] productIds);
        public abstract void InitializeBilling(BillingConfig config);
        public abstract void StartPurchase(string productId, string payload);
        public abstract void ConsumePurchase(string transactionId);
        public abstract void RetryPurchases();

    }
}
