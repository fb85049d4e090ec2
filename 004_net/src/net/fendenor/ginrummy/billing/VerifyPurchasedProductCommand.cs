/*
 * Verifies one store transaction with the payment service, acts on the verdict, and reschedules
 * itself when verification could not be completed. Outside a playing editor, Execute retains the
 * command, starts a 30 timer and calls StartVerification. StartVerification fills a missing user
 * id, sends the request and, on a first Android attempt, arms a delayed pending notice. The reply
 * status selects grant, already-granted, failed or retry handling, and every ending runs CleanUp.
 * Each retry re-dispatches the start signal with the same request object, so retryCount and
 * IsFirstTrial carry across attempts.
 */
namespace net.fendenor.ginrummy.billing
{
    using BillingUnityLibraries;
    using gaminglib.audio;
    using gaminglib.build;
    using gaminglib.command;
    using gaminglib.logger;
    using gaminglib.network;
    using gaminglib.util;
    using ginrummy.analytics;
    using ginrummy.signals;
    using System;
    using UnityEngine;

    public class VerifyPurchasedProductCommand : AttributedCommand
    {
        private CoroutineChain showPleaseWaitNotification;
        /// <summary>
        /// Set when the service answers or fails; the delayed pending notice checks it, so a quick
        /// reply suppresses the notice.
        /// </summary>
        private bool verificationFinished;

        [Inject]
        public PaymentVerificationRequest paymentVerificationRequest { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public IBillingLibraryHelper billingHelper { get; set; }

        [Inject]
        public IPaymentServiceHelper paymentHelper { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public INetworkService networkService { get; set; }

        [Inject]
        public IAudioManager audioManager { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        [Inject]
        public ProductModel productModel { get; set; }

        [Inject]
        public PurchaseVerifiedSignal purchaseVerifiedSignal { get; set; }

        [Inject(LogFileType.Iap)]
        public IPeakLogger iapLogger { get; set; }

        [Inject]
        public FacebookHelper facebookHelper { get; set; }

        [Inject]
        public QuerySpecialOffersSignal querySpecialOffersSignal { get; set; }

        [Inject]
        public StartVerifyPurchasedProductSignal startVerifyPurchasedProductSignal { get; set; }

        public override void Execute()
        {
            // In a playing editor, verification is skipped and the command is never retained, so
            // no timer or CleanUp runs.
            if (BuildInfo.isUnityEditor() && Application.isPlaying)
            {
                logger.W("VerifyPurchasedProductCommand is disabled in UnityEditor.");
                loadingWidgetController.HideLoadingWidget();
                return;
            }

            this.Retain();
            this.StartTimer(30);

            StartVerification();
        }

        public void StartVerification()
        {
            if (String.IsNullOrEmpty(paymentVerificationRequest.UserId))
            {
                iapLogger.I("No userId in payload, current user will be used.");
                // The user id is written into the shared request's payload, so later retries of
                // the same request keep it.
                paymentVerificationRequest.payload.userId = userModel.UserId;
            }

            iapLogger.I(String.Format("Start verify purchased product: {0}", paymentVerificationRequest.ToString()));
            paymentHelper.VerifyPurchasedProduct(paymentVerificationRequest, OnVerifySuccess, OnVerifyFail);

            // Only a first, non-replayed attempt on Android arms the notice. After 2, it appears
            // unless a reply has already arrived.
            if (BuildInfo.isAndroid() && !paymentVerificationRequest.retry && paymentVerificationRequest.IsFirstTrial)
            {
                showPleaseWaitNotification = CoroutineChain.StartChain(coroutineRunner);
                showPleaseWaitNotification
                    .Delay(2.0f)
                    .Add(() =>
                    {
                        if (!verificationFinished) // shows the notification in case of delayed verification
                        {
                            notificationManager.ShowNotification("Please Wait... Transaction is pending...", 5, Notification.NotificationId.PleaseWait);
                        }
                    })
                    .Start();
            }
        }

        public void OnVerifySuccess(VerifyProductResponse response)
        {
            iapLogger.I(String.Format("Verify purchased product ({0}) result: {1} - {2}", paymentVerificationRequest.productId, response.status, response.message));
            verificationFinished = true;

            // Any unlisted status is handled like RETRY, and every branch falls through to
            // CleanUp.
            switch (response.status)
            {
                case ProductVerifyStatus.SUCCESS:
                    PurchaseVerificationSuccessful();
                    break;
                case ProductVerifyStatus.ALREADY_SUCCESS:
                    PurchaseAlreadyVerifiedBefore();
                    break;
                case ProductVerifyStatus.FAIL:
                    PurchaseVerificationFailed();
                    break;
                case ProductVerifyStatus.RETRY:
                    PurchaseVerificationWillBeRetried();
                    break;
                default:
                    PurchaseVerificationWillBeRetried();
                    break;
            }

            CleanUp();
        }

        public override void CommandTimeouted()
        {
            // Timeout schedules a retry before failing, but leaves verificationFinished unset.
            PurchaseVerificationWillBeRetried();
            iapLogger.E(String.Format("Verify purchased product ({0}) timeouted.", paymentVerificationRequest.productId));
            Fail();
            CleanUp();
        }

        public void OnVerifyFail()
        {
            verificationFinished = true;
            PurchaseVerificationWillBeRetried();
            iapLogger.E(String.Format("Couldn't verify purchased product ({0}) via payment service.", paymentVerificationRequest.productId));
            Fail();
            CleanUp();
        }

        private void PurchaseVerificationSuccessful()
        {
            // On success the user is refreshed from the server and the transaction consumed before
            // any local model or message work.
            networkService.Send(new UserUpdateRequest());
            billingHelper.ConsumePurchase(paymentVerificationRequest.transactionId);

            ProxyProduct purchasedItem;

            // Gems and coins live in separate lookups, so the kind of id decides which one is
            // searched.
            if (ProxyProduct.isGemWithProductId(paymentVerificationRequest.productId))
            {
                purchasedItem = productModel.GetProxyGemProductWithId(paymentVerificationRequest.productId);
            }
            else
            {
                purchasedItem = productModel.GetProxyCoinProductWithId(paymentVerificationRequest.productId);
            }

            UpdateUserModel(purchasedItem);

            string multiPlatformUserName = userModel.user.name;
            // Guests are addressed with a fixed greeting instead of their stored name.
            if (userModel.user.IsGuest)
            {
                multiPlatformUserName = "Dear Guest";
            }

            string purchasedItemName;
            if (purchasedItem.isGem())
            {
                purchasedItemName = "gems";
            }
            else
            {
                purchasedItemName = "coins";
            }

            // A purpose of collect_all or send_all marks an unlocking purchase, which gets its own
            // message instead of the thanks text.
            bool unlockPurchase = userModel.purchaseModel != null && !String.IsNullOrEmpty(userModel.purchaseModel.purpose)
                && ("collect_all".Equals(userModel.purchaseModel.purpose) || "send_all".Equals(userModel.purchaseModel.purpose));

            if (unlockPurchase)
            {
                String notificationText = String.Format("Congratulations {0}! You unlocked to Collect All & Send All features.\nHave fun!", multiPlatformUserName);
                notificationManager.ShowNotification(notificationText, 5, Notification.NotificationId.Lock);
            }
            else if (paymentVerificationRequest.retry || !paymentVerificationRequest.IsFirstTrial)
            {
                // Replays and later attempts use the "Previously purchased" wording. For example,
                // retry false with retryCount 14 still lands here, because IsFirstTrial is false.
                const string notificationTextPrefix = "{0}, Thanks for shopping! You are a valued player for us!\nPreviously purchased {1} {2} are added to your balance.";
                string notificationText = string.Format(notificationTextPrefix, multiPlatformUserName, purchasedItem.Amount, purchasedItemName);
                ShowNotification(notificationText, true);
            }
            else
            {
                const string notificationTextPrefix = "{0}, Thanks for shopping! You are a valued player for us!\n{1} {2} are added to your balance.";
                string notificationText = string.Format(notificationTextPrefix, multiPlatformUserName, purchasedItem.Amount, purchasedItemName);
                ShowNotification(notificationText, true);
            }

            SendAnalyticsEvent(purchasedItem);
            purchaseVerifiedSignal.Dispatch();
        }

        private void UpdateUserModel(ProxyProduct product)
        {
            // The special-offers query fires only on the transition from unpaid to paid, since
            // is_paid is set right after.
            if (!userModel.paymentInfo.is_paid)
            {
                querySpecialOffersSignal.Dispatch();
            }

            userModel.paymentInfo.is_paid = true;

            if (userModel.features == null)
            {
                return;
            }

            // Any purchase of at least the rule's minimum unlocks the search table; for example, a
            // minimum of 50000 and a 100000-coin pack sets active. Nothing here resets it to
            // false.
            if (product.AmountInLong >= userModel.features.search_table.rules.minimum_amount)
            {
                userModel.features.search_table.active = true;
            }
        }

        private void PurchaseAlreadyVerifiedBefore()
        {
            // An already-verified transaction is still consumed. A message appears only for
            // replays or later attempts, with gems or coins chosen by whether the id contains
            // "gem".
            billingHelper.ConsumePurchase(paymentVerificationRequest.transactionId);

            if (paymentVerificationRequest.retry || !paymentVerificationRequest.IsFirstTrial) // to be displayed after a successful purchase
            {
                if (paymentVerificationRequest.productId.Contains("gem"))
                {
                    ShowNotification("Previously purchased gems added to your account.\nHave fun with your new gems.", true);
                }
                else
                {
                    ShowNotification("Previously purchased coins added to your account.\nHave fun with your new coins.", true);
                }
            }
        }

        private void PurchaseVerificationFailed()
        {
            // A failed verdict is final: the transaction is consumed and no retry is scheduled.
            // Replayed transactions get no message.
            billingHelper.ConsumePurchase(paymentVerificationRequest.transactionId);

            if (! paymentVerificationRequest.retry)
            {
                ShowNotification("Couldn't verify your purchase request.\nPlease try again later.");
            }
        }

        private void PurchaseVerificationWillBeRetried()
        {
            // With no budget left there is no retry and no message; starting from MaxRetryCount
            // 15, this allows up to 15 rescheduled attempts after the first.
            if(paymentVerificationRequest.retryCount <= 0)
            {
                return;
            }

            if (BuildInfo.isUnityEditor())
            {
                logger.W("You can't make any purchase on Unity Editor. Please make purchase tests on real devices.");
                return;
            }

            // The reassurance message is shown only on the first attempt of a fresh purchase,
            // before the count drops.
            if (!paymentVerificationRequest.retry && paymentVerificationRequest.IsFirstTrial)
            {
                ShowNotification("Couldn't verify your purchase request.\nDon't worry, it will be tried again automatically.");
            }

            // Decremented before scheduling, so the next attempt sees IsFirstTrial as false; after
            // 30, the start signal carries this same request object.
            paymentVerificationRequest.retryCount--;
            CoroutineChain.StartChain(coroutineRunner)
                .Delay(30.0f)
                .Add(() =>
                {
                    startVerifyPurchasedProductSignal.Dispatch(paymentVerificationRequest);
                })
                .Start();
        }

        private void CleanUp()
        {
            // Cancels the delayed pending notice and removes any copy already shown.
            if (showPleaseWaitNotification != null)
            {
                showPleaseWaitNotification.Stop();
                notificationManager.RemoveNotificationsWithId(Notification.NotificationId.PleaseWait);
            }

            // Only a fresh first attempt hides the loading widget; retries leave it as it is.
            if (!paymentVerificationRequest.retry && paymentVerificationRequest.IsFirstTrial)
            {
                loadingWidgetController.HideLoadingWidget();
            }

            StopTimer();
            Release();
        }

        private void ShowNotification(string message, bool playSuccessSound = false)
        {
            // Success messages get the ThankYou id and play the buy sound when presented. Any
            // pending notice is removed before the new message is shown.
            Notification notification = new Notification();
            notification.message = message;
            if (playSuccessSound)
            {
                notification.id = Notification.NotificationId.ThankYou;
                notification.presentCallback = () => {
                    audioManager.PlaySfx("Buy coins success", true);
                };
            }
            notificationManager.RemoveNotificationsWithId(Notification.NotificationId.PleaseWait);
            notificationManager.ShowNotification(notification);
        }

        private void SendAnalyticsEvent(ProxyProduct product)
        {
            // Both events are sent for every verified purchase; the second carries price, currency
            // and transaction id.
            analyticsService.TrackEvent(AnalyticsConstants.ADJUST_FIRST_PURCHASE, null, null, null, true);
            analyticsService.TrackEvent(AnalyticsConstants.ADJUST_PURCHASE, product.Price, product.Currency, paymentVerificationRequest.transactionId, false);
        }
    }
}
