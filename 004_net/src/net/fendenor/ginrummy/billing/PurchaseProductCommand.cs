/*
 * Runs one store purchase for the injected payload, optionally gated by a server blacklist check.
 * The command tears itself down on whichever outcome arrives. Execute retains the command, starts
 * a 60 timer, and either starts the purchase directly or first runs FraudCheck as a coroutine,
 * which starts the same purchase unless the server answers 403. Success, failure, fraud rejection
 * and timeout all end in CleanUp. While the purchase is pending, an app resume schedules a short
 * delayed step that hides the buy view and, on iOS, shows a pending notice; a later failure stops
 * that step and removes the notice.
 */
namespace net.fendenor.ginrummy.billing
{
    using BillingUnityLibraries;
    using BillingUnityLibraries.callbacks;
    using BillingUnityLibraries.helpers;
    using gaminglib.build;
    using gaminglib.command;
    using gaminglib.logger;
    using gaminglib.util;
    using System.Collections;
    using System.Text;
    using UnityEngine;
    using UnityEngine.Networking;
    using ginrummy.signals;
    using Wellezo.GinRummyPlus.Analytics;
    using Wellezo.Dravalin.Services.Track;

    public class PurchaseProductCommand : AttributedCommand
    {
        /// <summary>
        /// Stays null unless the app resumed mid-purchase. CleanNotificationIfNecessary uses that
        /// null to decide whether there is a pending notice to cancel.
        /// </summary>
        private CoroutineChain onApplicationResumeActions;

        [Inject]
        public DeveloperPayload purchasePayload { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        [Inject]
        public IBillingLibraryHelper billingHelper { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public PurchaseFailedSignal purchaseFailedSignal { get; set; }

        [Inject(LogFileType.Iap)]
        public IPeakLogger iapLogger { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public WellezoModel wellezoModel { get; set; }

        [Inject]
        public IZTrackManager zTrackManager { get; set; }

        [Inject]
        public ZTrackHelper zTrackHelper { get; set; }

        [Inject]
        public ProductModel productModel { get; set; }

        [Inject]
        public PurchaseAnalytics purchaseAnalytics { get; set; }

        public override void Execute()
        {
            // Keeps the command alive past Execute so the asynchronous callbacks can finish it;
            // CleanUp calls the matching Release.
            Retain();
            StartTimer(60);

            iapLogger.I("Start purchase for product: " + purchasePayload.productId);

            // This config flag decides whether the purchase must first pass the server check in
            // FraudCheck.
            if (userModel.config.wellezo_iap_blacklist_request)
            {
                coroutineRunner.startCoroutine(FraudCheck());
            }
            else
            {
                billingHelper.StartPurchase(purchasePayload, OnPurchaseSuccess, OnPurchaseFail);
                // On both paths, the resume handler is attached only after the store purchase has
                // been started.
                coroutineRunner.OnResume += OnApplicationResume;
            }
        }

        private IEnumerator FraudCheck()
        {
            iapLogger.I("Making Fraud Check.");

            // Chooses the store name for the request body: iOS first, then the Amazon market, and
            // any other build falls through to the last value.
            string store = BuildInfo.isIOS() ? "apple" :
                BuildInfo.isAmazonMarket() ? "amazon" : "google_play";

            // Doubled braces are literal braces in an interpolated string, so the body is a
            // one-field JSON object such as {"store":"apple"}.
            string data = $"{{\"store\":\"{ store }\"}}";

            // The request is created with an empty body, which the raw upload handler below
            // replaces so the JSON is sent with an application/json content type.
            UnityWebRequest request = UnityWebRequest.Post(AppModel.PaymentFraudUrl, string.Empty);

            request.SetRequestHeader("authorization", $"token {wellezoModel.wellezoData.ztoken}");
            // UnityWebRequest.timeout is in seconds.
            request.timeout = 10;

            UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
            uploadHandler.contentType = "application/json";
            request.uploadHandler = uploadHandler;

            yield return request.SendWebRequest();

            // Only HTTP 403 stops the purchase. Every other response code continues to
            // StartPurchase, whether or not the request itself succeeded.
            const int responseCheck = 403;

            long response = request.responseCode;

            // The code is reported before branching, so both rejected and passed checks are
            // tracked.
            SendFraudCheckEvent(response);

            if (response == responseCheck)
            {
                // OnFraudCheckFail ends the command itself, so the coroutine exits without
                // starting the purchase or attaching the resume handler.
                OnFraudCheckFail();

                yield break;
            }

            billingHelper.StartPurchase(purchasePayload, OnPurchaseSuccess, OnPurchaseFail);
            coroutineRunner.OnResume += OnApplicationResume;
        }

        private void OnFraudCheckFail()
        {
            iapLogger.E("Fraud Check Fail.");

            loadingWidgetController.HideLoadingWidget();

            // Reuses BillingNotAvailable so listeners of the failure signal handle a barred player like
            // an unbillable store.
            purchaseFailedSignal.Dispatch(ErrorCode.BillingNotAvailable);

            InfoPopup infoPopup = popupManager.GetInfoPopup();

            infoPopup.Priority = PopupPriorty.ShowImmediately;
            infoPopup.headerText.text = "SORRY";
            infoPopup.infoText.text = "You are banned from purchasing items. If you have any questions, please send a feedback.";

            infoPopup.SetButtonText("OK");

            infoPopup.Present();

            // Same ending as the other terminal paths; CleanUp releases the command retained in
            // Execute.
            Fail();
            CleanUp();
        }

        /// <summary>
        /// Unlike the failure and timeout paths, success does not hide the loading widget here. It
        /// only tears down and reports the purchase event.
        /// </summary>
        public void OnPurchaseSuccess(string transactionId, string productId, string payload, string transactioninfo, string signature, bool retry)
        {
            CleanUp();
            SendPurchaseEvent(productId);
        }

        public void OnPurchaseFail(ErrorCode errorCode, string errormessage, string transactioninfo, bool retry)
        {
            // Stops any pending-notice chain started by a resume, so the notice cannot appear
            // after the failure feedback.
            CleanNotificationIfNecessary();
            loadingWidgetController.HideLoadingWidget();
            purchaseFailedSignal.Dispatch(errorCode);
            iapLogger.E(string.Format("BillingLibrary purchase product failed for {0} with error: {1} - {2}", transactioninfo, errorCode, errormessage));

            // Only UnknownError and BillingNotAvailable show a message; other codes fail silently apart from
            // the signal and log.
            switch (errorCode)
            {
                case ErrorCode.UnknownError:
                    ShowUnknownErrorNotification();
                    break;

                case ErrorCode.BillingNotAvailable:
                    ShowBillingNotAvailablePopup();
                    break;
                
                default:
                    break;
            }

            Fail();
            CleanUp();
        }

        private void SendPurchaseEvent(string productId)
        {
            // Nothing is sent when no purchase context was recorded or the id is empty.
            if (userModel.purchaseModel == null || string.IsNullOrEmpty(productId))
            {
                return;
            }

            // The id is looked up as a coin product first, then as a gem product; an unknown id
            // sends nothing.
            ProxyProduct proxyProduct = productModel.GetProxyCoinProductWithId(productId) ?? productModel.GetProxyGemProductWithId(productId);

            if (proxyProduct == null)
            {
                return;
            }

            string currencyAndPrice = purchaseAnalytics.GetCurrenyAndPrice(proxyProduct.Currency, proxyProduct.Price);

            Taxonomy taxonomy = new Taxonomy(userModel.purchaseModel.trigger, userModel.purchaseModel.purpose,
                                                userModel.purchaseModel.reason, productId,
                                                zTrackHelper.GetUserChipGemLevel());

            // The taxonomy carries the trigger, purpose and reason recorded in the purchase model,
            // together with the product id.
            zTrackManager.SendPurchaseEvent((int)proxyProduct.AmountInLong, taxonomy, currencyAndPrice);
        }

        private void SendFraudCheckEvent(long resultCode)
        {
            // A missing user reports level 0. The result code takes the fourth taxonomy slot as
            // text, so 403 becomes "403".
            int level = userModel.user == null ? 0 : userModel.user.level;

            Taxonomy taxonomy = new Taxonomy(string.Empty, string.Empty, string.Empty, resultCode.ToString(),
                                                zTrackHelper.GetUserChipGemLevel());

            zTrackManager.SendFraudCheckEvent(level, taxonomy);
        }

        private void ShowBillingNotAvailablePopup()
        {
            InfoPopup popup = popupManager.GetInfoPopup();
            popupManager.FillBillingNotAvailablePopup(popup);
            popup.Present();
        }

        private void ShowUnknownErrorNotification()
        {
            // Every non-Android build gets one fixed message, while Android builds choose the
            // store name by market.
            if (!BuildInfo.isAndroid())
            {
                notificationManager.ShowNotification("The iTUNES Store is unable to process your purchase at the moment. Please check your purchase settings and try again.", 5, Notification.NotificationId.Default);
            }
            else
            {
                notificationManager.ShowNotification(string.Concat("The ", BuildInfo.isAmazonMarket() ? "Amazon" : "Play", " Store is unable to process your purchase at the moment. Please check your purchase settings and try again."), 5, Notification.NotificationId.Default);
            }
        }

        /// <summary>
        /// Unlike OnPurchaseFail, the timeout path dispatches no failure signal and shows no
        /// message.
        /// </summary>
        public override void CommandTimeouted()
        {
            loadingWidgetController.HideLoadingWidget();
            iapLogger.E(string.Format("BillingLibrary purchase product ({0}) timeouted.", purchasePayload.productId));
            Fail();
            CleanUp();
        }

        /// <summary>
        /// This is the single exit for every outcome: it detaches the resume handler, passes both
        /// callbacks back to FinishPurchase, stops the timer and releases the retained command.
        /// </summary>
        private void CleanUp()
        {
            coroutineRunner.OnResume -= OnApplicationResume;
            billingHelper.FinishPurchase(OnPurchaseSuccess, OnPurchaseFail);
            StopTimer();
            Release();
        }

        /// <summary>
        /// Detaches itself first, so a purchase schedules this step at most once; the chain is kept
        /// in a field so a later failure can stop it.
        /// </summary>
        private void OnApplicationResume()
        {
            coroutineRunner.OnResume -= OnApplicationResume;
            loadingWidgetController.HideLoadingWidget();

            // Waits 0.3 before hiding the buy view; the pending notice is shown only on iOS.
            onApplicationResumeActions = CoroutineChain.StartChain(coroutineRunner);
            onApplicationResumeActions
                .Delay(0.3f)
                .Add(() =>
                {
                    BuyCoinsView.HideBuyCoinsView();
                    if (BuildInfo.isIOS())
                    {
                        notificationManager.ShowNotification("Please Wait... Transaction is pending...", 5, Notification.NotificationId.PleaseWait);
                    }
                })
                .Start();
        }

        private void CleanNotificationIfNecessary()
        {
            // Acts only if a resume chain was started, stopping it and removing any PleaseWait
            // notice it already showed.
            if (onApplicationResumeActions != null)
            {
                onApplicationResumeActions.Stop();
                notificationManager.RemoveNotificationsWithId(Notification.NotificationId.PleaseWait);
            }
        }
    }
}
