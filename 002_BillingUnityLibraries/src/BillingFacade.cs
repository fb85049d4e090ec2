/*
 * Keeps one shared billing object that builds a platform proxy component on a persistent
 * GameObject, forwards each request to it, and re-raises the proxy's result events to its own
 * subscribers. Two flags track initialization. Once an initialization has succeeded, later calls
 * report success at once without reaching the proxy. A call made while one is still pending
 * reports failure at once. Proxy events are wired in the constructor, so callers only need to
 * subscribe to this object's events before calling its request methods.
 */
using System;
using BillingUnityLibraries.callbacks;
using BillingUnityLibraries.helpers;
using BillingUnityLibraries.proxies;
using UnityEngine;

namespace BillingUnityLibraries
{
    public class BillingFacade
    {
        private static BillingFacade _instance;
        private BillingProxy _billingProxy;
        private bool _isInitializationDone;
        private bool _isInitializationInProgress;
        /// <summary>
        /// Counts proxy creations across the process so that each proxy GameObject gets a distinct
        /// name such as "BillingProxy-1". The Android and iOS proxies hand that name to native
        /// code.
        /// </summary>
        private static int _counter;

        public static readonly string Version = "39";

        /// <summary>
        /// The proxy must exist before its events can be subscribed, so creation comes first. An
        /// unsupported platform throws here, so the Instance getter throws too.
        /// </summary>
        private BillingFacade()
        {
            CreatePlatformSpecificProxy();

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

        private void LogRequested(string message)
        {
            if (OnLog != null)
            {
                OnLog(message);
            }
        }

        private void CreatePlatformSpecificProxy()
        {
            _counter++;
            GameObject proxyGameObject = new GameObject { name = "BillingProxy-" + _counter };
            // Keeps the proxy alive across scene loads, because the singleton holds a reference to
            // it for the life of the process.
            UnityEngine.Object.DontDestroyOnLoad(proxyGameObject);

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // This runs inside the constructor, before the instance is returned, so no OnLog
                // subscriber can exist yet and these platform messages reach no one.
                LogRequested("Billing Platform: IOS");
                _billingProxy = proxyGameObject.AddComponent<IosBillingProxy>();
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                LogRequested("Billing Platform: Android");
                _billingProxy = proxyGameObject.AddComponent<AndroidBillingProxy>();
            }
            else if (Application.platform == RuntimePlatform.OSXEditor ||
                     Application.platform == RuntimePlatform.WindowsEditor ||
                     Application.platform == RuntimePlatform.OSXPlayer ||
                     Application.platform == RuntimePlatform.WindowsPlayer)
            {
                LogRequested("Billing Platform: Editor");
                _billingProxy = proxyGameObject.AddComponent<EditorBillingProxy>();
            }
            else
            {
                // Because this throws during construction, _instance stays null and each later
                // access to Instance tries again and throws again.
                throw new Exception("Unsupported payment system.");
            }
        }

        public static BillingFacade Instance
        {
            get { return _instance ?? (_instance = new BillingFacade()); }
        }

        public void InitializeBilling(BillingConfig config)
        {
            if (_isInitializationDone)
            {
                // This calls InitializeResult synchronously, so OnInitializeResult fires before
                // InitializeBilling returns.
                InitializeResult(true, "Already Done.");
                return;
            }
            if (_isInitializationInProgress)
            {
                InitializeResult(false, "Already waiting for another initialization.");
                return;
            }

            LogRequested("Initialization started. Version:" + Version);
            _isInitializationInProgress = true;
            _billingProxy.InitializeBilling(config);
        }

        /// <summary>
        /// Handles both the proxy's asynchronous result and the local short-circuit replies. A
        /// success latches the done flag. A failure leaves it false, so a later InitializeBilling
        /// can try again.
        /// </summary>
        private void InitializeResult(bool result, string errormessage)
        {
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


        /// <summary>
        /// There is no initialization check here. On Android and in the editor, the proxy's working
        /// objects are only created by InitializeBilling.
        /// </summary>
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
        /// Passes the proxy's decoded fields through unchanged. A true retry comes from a
        /// RetryPurchases replay and not from a fresh purchase.
        /// </summary>
        private void PurchaseSuccess(string transactionId, string productId, string payload, string transactionInfo,
            string signature, bool retry)
        {
            if (OnPurchaseSuccess != null)
            {
                OnPurchaseSuccess(transactionId, productId, payload, transactionInfo, signature, retry);
            }
        }

        private void PurchaseFail(string errormessage, string productId, bool retry)
        {
            if (OnPurchaseFail != null)
            {
                OnPurchaseFail(errormessage, productId, retry);
            }
        }

        public void ConsumePurchase( string transactionId)
        {
            _billingProxy.ConsumePurchase( transactionId);
        }

        public void RetryPurchases()
        {
            _billingProxy.RetryPurchases();
        }
    }
}
