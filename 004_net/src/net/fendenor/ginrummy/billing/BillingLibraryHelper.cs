/*
 * Wraps the BillingFacade singleton for in-app purchases and routes its events to injected loggers
 * and signals. ConfigureHelper must run first: it sets up the IAP log file, fetches the facade and
 * subscribes permanent log and purchase-success handlers. Callers then use Start/Finish pairs that
 * add and remove their own facade event delegates around each initialize, inventory query or
 * purchase. Every purchase success, including retried ones, becomes a PaymentVerificationRequest
 * dispatched on StartVerifyPurchasedProductSignal. The market user id captured when initialization
 * finishes is included in it.
 */
using BillingUnityLibraries;
using BillingUnityLibraries.helpers;
using net.fendenor.gaminglib;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using UnityEngine;

namespace net.fendenor.ginrummy.billing
{
	public class BillingLibraryHelper : IBillingLibraryHelper
	{
		[Inject]
		public IPeakLogger logger { get; set; }

		[Inject(LogFileType.Iap)]
		public IPeakLogger iapLogger { get; set; }

		[Inject]
		public StartVerifyPurchasedProductSignal startVerifyPurchasedProductSignal { get; set; }

		public const int PURCHASE_TIMEOUT = 30;

		private BillingFacade billingFacade;
		private string marketUserId;
		bool initializationSuccess = false;
		public BillingLibraryHelper() { 
			
		}

		/// <summary>
		/// Must be called before any Start method, since billingFacade stays null until here.
		/// Calling it twice would subscribe both handlers twice, so each log line and success would
		/// be handled twice.
		/// </summary>
		public void ConfigureHelper() {
			ConfigureLogger();
			billingFacade = BillingFacade.Instance;
			billingFacade.OnLog += PerformBillingLibraryLog;
			billingFacade.OnPurchaseSuccess += OnPurchaseSuccess;	
		}
			
		void ConfigureLogger() {
			bool isProductionMode = BuildInfo.isProductionBuild();
			net.fendenor.gaminglib.logger.LoggerConfig config = new LoggerConfig.Builder()
				.Prefix("iap-")
				.RotationDays(7)
				.AutoSaveInterval(1)
				.MaxArchiveFiles(100)
				.SetProductionMode(isProductionMode)
				.Build();
			iapLogger.Initialize(config);
			// Console output for the IAP log is enabled only in non-production builds; production
			// builds write through the configured log files only.
			if (!isProductionMode) {
				iapLogger.EnableConsoleLogs();
			}
		}

		/// <summary>
		/// Each Start call adds a subscription that only the matching Finish call removes. Unpaired
		/// Start calls leave extra subscriptions, so the caller's callback fires once per
		/// subscription.
		/// </summary>
		public void StartInitialize(BillingConfig config, BillingUnityLibraries.callbacks.InitializeResultCallback callback) {
			billingFacade.OnInitializeResult += callback;
			billingFacade.InitializeBilling(config);
		}

		public void FinishInitialize(BillingUnityLibraries.callbacks.InitializeResultCallback callback, bool result) {
			initializationSuccess = result;
			// The market user id is read only here. Until FinishInitialize runs, OnPurchaseSuccess
			// sends a null marketUserId in its verification request.
			marketUserId = billingFacade.GetMarketUserId();
			billingFacade.OnInitializeResult -= callback;
		}

		public void StartQueryInventory(string[] productIds, BillingUnityLibraries.callbacks.QueryInventoryResultCallback callback) {
			billingFacade.OnQueryInventoryResult += callback;
			billingFacade.QueryInventory(productIds);
		}

		public void FinishQueryInventory(BillingUnityLibraries.callbacks.QueryInventoryResultCallback callback) {
			billingFacade.OnQueryInventoryResult -= callback;
		}
			
		public void StartPurchase(DeveloperPayload payload, BillingUnityLibraries.callbacks.PurchaseSuccessCallback success, BillingUnityLibraries.callbacks.PurchaseFailCallback fail) {
			billingFacade.OnPurchaseSuccess += success;
			billingFacade.OnPurchaseFail += fail;
			// The whole payload, product id included, is serialized with JsonUtility and passed as
			// the purchase's developer payload string alongside the product id.
			billingFacade.StartPurchase(payload.productId, JsonUtility.ToJson(payload));
		}

		public void FinishPurchase(BillingUnityLibraries.callbacks.PurchaseSuccessCallback success, BillingUnityLibraries.callbacks.PurchaseFailCallback fail) {
			billingFacade.OnPurchaseSuccess -= success;
			billingFacade.OnPurchaseFail -= fail;
		}

		public void StartRetry() {
			billingFacade.RetryPurchases();
		}

		public void ConsumePurchase(string transactionId) {
			billingFacade.ConsumePurchase(transactionId);
		}

		// private methods
		void PerformBillingLibraryLog(string message, bool purchaseInProgress)
		{
			string logMessage = string.Format("Billing Native Log: {0}", message);
			// Native messages logged while a purchase is running go to the IAP log file; all
			// others go to the general logger.
			if (purchaseInProgress) {
				iapLogger.I(logMessage);
			} else {
				logger.I(logMessage);
			}
		}

		private void OnPurchaseSuccess(string transactionId, string productId, string payload, string transactioninfo, string signature, bool retry) {
			// This handler stays subscribed for the helper's lifetime, so it runs alongside any
			// caller success callback added by StartPurchase.
			PaymentVerificationRequest p = new PaymentVerificationRequest(marketUserId, transactionId, productId, payload, transactioninfo, signature, retry);
			startVerifyPurchasedProductSignal.Dispatch(p);
		}

		public bool IsInitializationSuccessful()
		{
			return initializationSuccess;
		}
	}
}
