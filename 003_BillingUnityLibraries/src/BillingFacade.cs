/*
 * Gives the Unity game one billing entry point, passing each store operation to a platform-chosen
 * proxy component and re-raising that proxy's callbacks as its own events. The private constructor
 * builds a GameObject that survives scene loads, adds either the device proxy or the editor proxy
 * to it, and subscribes to the proxy's five events. Requests go straight to the proxy. Results
 * come back through the private handlers, which forward them to subscribers. Initialization state
 * is tracked here, so repeated InitializeBilling requests are answered without reaching the proxy.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BillingUnityLibraries.callbacks;
using BillingUnityLibraries.helpers;
using BillingUnityLibraries.proxies;
using UnityEngine;

namespace BillingUnityLibraries
{
    [SuppressMessage("ReSharper", "ConvertToAutoProperty")]
    [SuppressMessage("ReSharper", "ConvertPropertyToExpressionBody")]
    public class BillingFacade
    {
        /// <summary>
        /// Created on first read of Instance; the private constructor means no other instance can
        /// be made.
        /// </summary>
        private static BillingFacade _instance;
        private BillingProxy _billingProxy;
        /// <summary>
        /// Set only by a successful initialization result and never cleared afterwards.
        /// </summary>
        private bool _isInitializationDone;
        /// <summary>
        /// True from the proxy call until InitializeResult runs, whatever the outcome.
        /// </summary>
        private bool _isInitializationInProgress;
        /// <summary>
        /// Static, so every proxy GameObject gets a distinct suffix: the first is named
        /// "BillingProxy-1".
        /// </summary>
        private static int _counter;

        public static readonly string Version = "96";

        private BillingFacade()
        {
            CreatePlatformSpecificProxy();

            // Subscribing needs the proxy, which CreatePlatformSpecificProxy assigns just above.
            _billingProxy.OnInitializeResult += InitializeResult;
            _billingProxy.OnPurchaseSuccess += PurchaseSuccess;
            _billingProxy.OnPurchaseFail += PurchaseFail;
            _billingProxy.OnQueryInventoryResult += QueryInventoryResult;
            _billingProxy.OnLog += LogRequested;
        }

        public event InitializeResultCallback OnInitializeResult;
        public event PurchaseFailCallback OnPurchaseFail;
        public event PurchaseSuccessCallback OnPurchaseSuccess;
        public event QueryInventoryResultCallback OnQueryInventoryResult;
        public event LogCallback OnLog;

        /// <summary>
        /// Messages are dropped when nobody subscribes to OnLog.
        /// </summary>
        private void LogRequested(string message, bool purchaseInProgress = false)
        {
            if (OnLog != null)
            {
                OnLog(message, purchaseInProgress);
            }
        }

        private void CreatePlatformSpecificProxy()
        {
            _counter++;
            var proxyGameObject = new GameObject {name = "BillingProxy-" + _counter};

            // Keeps the proxy component alive across scene loads, so asynchronous callbacks are
            // not lost on a scene change.
            UnityEngine.Object.DontDestroyOnLoad(proxyGameObject);

            // Android and iPhone players get AndroidBillingProxy; every other platform, including
            // the editor, gets EditorBillingProxy.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                LogRequested("Billing Platform: Android");
                _billingProxy = proxyGameObject.AddComponent<AndroidBillingProxy>();
            }
            else
            {
                LogRequested("Billing Platform: Editor");
                _billingProxy = proxyGameObject.AddComponent<EditorBillingProxy>();
            }
        }

        public static BillingFacade Instance
        {
            get { return _instance ?? (_instance = new BillingFacade()); }
        }

        public void InitializeBilling(BillingConfig config)
        {
            // Answers through the same handler as a real result, so subscribers receive true
            // without a new proxy call.
            if (_isInitializationDone == true)
            {
                InitializeResult(true, "Already Done.");
                return;
            }

            if (_isInitializationInProgress == true)
            {
                InitializeResult(false, "Already waiting for another initialization.");
                return;
            }

            LogRequested("Initialization started. Version:" + Version);
            // Set before calling the proxy so a second request arriving before the result is
            // turned away.
            _isInitializationInProgress = true;
            _billingProxy.InitializeBilling(config);
        }

        private void InitializeResult(bool result, string errormessage)
        {
            // Cleared on success and failure alike; a failure leaves _isInitializationDone false,
            // so InitializeBilling can be called again.
            _isInitializationInProgress = false;

            if (result)
            {
                _isInitializationDone = true;
            }

            if (OnInitializeResult != null)
            {
                OnInitializeResult(result, errormessage);
            }
        }

        public string GetMarketUserId()
        {
            return _billingProxy.GetMarketUserId();
        }

        public void QueryInventory(string[] productIds)
        {
            _billingProxy.QueryInventory(productIds);
        }

        private void QueryInventoryResult(bool result, BillingProduct[] products)
        {
            if (OnQueryInventoryResult != null)
            {
                OnQueryInventoryResult(result, products);
            }
        }

        public void StartPurchase(string productId, string payload)
        {
            _billingProxy.StartPurchase(productId, payload);
        }


        /// <summary>
        /// Passes all six values to subscribers unchanged, including the retry flag.
        /// </summary>
        private void PurchaseSuccess(string transactionId, string productId, string payload, string transactionInfo,
            string signature, bool retry)
        {
            if (OnPurchaseSuccess != null)
            {
                OnPurchaseSuccess(transactionId, productId, payload, transactionInfo, signature, retry);
            }
        }

        private void PurchaseFail(ErrorCode errorcode, string errormessage, string productId, bool retry)
        {
            if (OnPurchaseFail != null)
            {
                OnPurchaseFail(errorcode, errormessage, productId, retry);
            }
        }

        /// <summary>
        /// Takes a transactionId such as the one delivered by OnPurchaseSuccess.
        /// </summary>
        public void ConsumePurchase(string transactionId)
        {
            _billingProxy.ConsumePurchase(transactionId);
        }

        public void RetryPurchases()
        {
            _billingProxy.RetryPurchases();
        }
    }
}
