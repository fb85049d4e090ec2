/*
 * A balloon offering paid unlocks of the private table feature, one button per server offer. On
 * enable it checks that offers are loaded. If they aren't, it asks for them again and shows an
 * error popup whose OK closes the balloon. With offers present, it subscribes to unlock and
 * purchase signals, starts its animation and fills the buttons. An affordable choice is bought at
 * once behind a loading widget, which the purchase success and failure signals hide. An
 * unaffordable one records the shortfall and retries on the next user info change. OnDisable drops
 * the listeners and any pending choice.
 */
using DG.Tweening;
using net.fendenor.ginrummy.signals;
using TMPro;
using UnityEngine;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
    public class PlayWithFriendsBalloonView : strange.extensions.mediation.impl.View
    {
        [Inject]
        public UserModel userModel { get; set; }

		[Inject]
		public LobbyModel lobbyModel { get; set; }

        [Inject]
        public net.fendenor.gaminglib.audio.IAudioManager audioManager { get; set; }

        [Inject]
        public HidePrivateTableUISignal hidePrivateTableUISignal { get; set; }

        [Inject]
        public LockedFeaturesBuySignal lockedFeaturesBuySignal { get; set; }

        [Inject]
        public LockedFeaturesQuerySignal lockedFeaturesQuerySignal { get; set; }

        [Inject]
        public LockedFeaturesPurchasedSignal lockedFeaturesPurchasedSignal { get; set; }

        [Inject]
        public LockedFeaturesPurchaseFailedSignal lockedFeaturesPurchaseFailedSignal { get; set; }
        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public PrivateTableUnlockedSignal privateTableUnlockedSignal { get; set; }

        [Inject]
        public UserInfoChangeSignal userInfoChangeSignal { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        [Inject]
        public FeaturesAnalytics FeaturesAnalytics { get; set; }

        [Inject]
        public Wellezo.GinRummyPlus.Analytics.PurchaseAnalytics purchaseAnalytics { get; set; }

        [SerializeField]
        private UnlockFeatureButton[] buttons;

        [SerializeField]
        private RectTransform marker;

        [SerializeField]
        private Animator animator;

        private const string StartTrigger = "Start";
        private const string UnlockTrigger = "Unlock";
        private const string ReloopTrigger = "Reloop";

        /// <summary>
        /// Gem shortfall for the pending choice, shared by all instances; zero when nothing is
        /// pending.
        /// </summary>
        public static long neededGemsToUnlock = 0;

        /// <summary>
        /// The offer chosen without enough gems; non-null only while waiting for a balance change.
        /// </summary>
        private FeatureUnlock intendedFeatureUnlock;

        protected override void OnEnable()
        {
            base.OnEnable();

            // Any missing link means no offers are loaded, so it returns before adding listeners,
            // starting the animation or sending analytics.
            if (userModel == null
                || userModel.lockedFeatures == null
                || userModel.lockedFeatures.data == null
                || userModel.lockedFeatures.data.private_table == null)
            {
                lockedFeaturesQuerySignal.Dispatch();
                DisplayErrorPopup();
                return;
            }

            int length = userModel.lockedFeatures.data.private_table.Length;

            if (length == 0)
            {
                lockedFeaturesQuerySignal.Dispatch();
                DisplayErrorPopup();
                return;
            }

            privateTableUnlockedSignal.AddListener(OnPrivateTableUnlock);
            lockedFeaturesPurchasedSignal.AddListener(HideLoadingWidget);
            lockedFeaturesPurchaseFailedSignal.AddListener(HideLoadingWidget);

            audioManager.PlaySfx("PWF balloon over");

			lobbyModel.IsCreateTableViewActive = true;

            animator.SetTrigger(StartTrigger);

            marker.DOKill();
            marker.localEulerAngles = GinRummyConstants.VECTOR_ZERO;
            // Spins 90 degrees every two seconds, restarting from zero each loop; the DOKill and
            // reset keep re-enables from stacking tweens.
            marker.DOLocalRotate(new Vector3(0, 0, 90), 2f).SetLoops(-1).SetEase(Ease.Linear);

            SetButtons();

            FeaturesAnalytics.SendFeaturePrivateTableOfferEvent("offer_seen", -1, 0);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            neededGemsToUnlock = 0;
            intendedFeatureUnlock = null;

            privateTableUnlockedSignal.RemoveListener(OnPrivateTableUnlock);
            lockedFeaturesPurchasedSignal.RemoveListener(HideLoadingWidget);
            lockedFeaturesPurchaseFailedSignal.RemoveListener(HideLoadingWidget);

            userInfoChangeSignal.RemoveListener(OnUserInfoChange);

            audioManager.StopSfx("PWF balloon over");

			lobbyModel.IsCreateTableViewActive = false;
        }

        public void CloseButtonPressed()
        {
            FeaturesAnalytics.SendFeaturePrivateTableOfferEvent("offer_cancel", -1, 0);
            gameObject.SetActive(false);
            hidePrivateTableUISignal.Dispatch();
        }

        public void UnlockButtonPressed(UnlockFeatureButton button)
        {
            FeatureUnlock buttonUnlock = button.featureUnlock;

			FeaturesAnalytics.SetFeatureUnlockData(Wellezo.GinRummyPlus.Analytics.FeatureType.private_table, buttonUnlock.gems, true, "create_table");
			FeaturesAnalytics.SendFeaturePrivateTableOfferEvent("offer_click", buttonUnlock.durationInDays, buttonUnlock.gems);

            // Example: a 50-gem offer with 30 gems on hand sets neededGemsToUnlock to 20 and waits
            // for the balance to change.
            if (buttonUnlock.gems > userModel.user.gems)
            {
                neededGemsToUnlock = buttonUnlock.gems - userModel.user.gems;
                animator.SetTrigger(UnlockTrigger);
                animator.SetTrigger(ReloopTrigger);
                audioManager.StopSfx("PWF balloon over");
                audioManager.PlaySfx("PWF balloon button", true);
                // This listener is added only here, and removed in OnDisable.
                userInfoChangeSignal.AddListener(OnUserInfoChange);
                intendedFeatureUnlock = buttonUnlock;

                userModel.purchaseModel = new PurchaseModel("create_table", purchaseAnalytics.GetFeatureWithDuration(FeatureType.private_table.ToString(), buttonUnlock.durationInDays), "not_enough");
            }
            else
            {
                // Purchase success and failure both hide this widget through HideLoadingWidget.
                loadingWidgetController.ShowLoadingWidget(10f, 0f);
                lockedFeaturesBuySignal.Dispatch(buttonUnlock.id);
            }
        }

        public void OpenBuyCoinsAndReturn()
        {
            net.fendenor.ginrummy.billing.BuyCoinsView.PresentBuyCoinsView("PlayWithFriendsBalloonView", true);
        }

        private void OnPrivateTableUnlock()
        {
            gameObject.SetActive(false);
        }

        private void SetButtons()
        {
            int featureUnlockCount = userModel.lockedFeatures.data.private_table.Length;
            for (int i = 0, count = buttons.Length; i < count; i++)
            {
                UnlockFeatureButton button = buttons[i];
                // More buttons than offers reuse the last offer: three buttons and two offers give
                // indices 0, 1, 1. OnEnable has already ensured there is at least one offer.
                int featureUnlockIndex = i < featureUnlockCount ? i : featureUnlockCount - 1;
                FeatureUnlock unlock = userModel.lockedFeatures.data.private_table[featureUnlockIndex];
                // A positive expire time marks a time-limited offer labelled with its days;
                // otherwise the offer is lifetime.
                if (unlock.expire_time > 0)
                {
                    button.buttonText.text = string.Format("UNLOCK {0} DAYS", unlock.durationInDays);
                }
                else
                {
                    button.buttonText.text = "UNLOCK LIFETIME";
                }
                button.gemAmountText.text = unlock.gems.ToString();
                button.featureUnlock = unlock;
            }
        }

        private void DisplayErrorPopup()
        {
            InfoPopup infoPopup = popupManager.GetInfoPopup();
            // Without a popup, nothing is shown and the balloon stays open.
            if (infoPopup == null) { return; }

            infoPopup.headerText.text = "ERROR!";
            infoPopup.infoText.text = "Can not get response from server. Please try again later.";
            infoPopup.SetButtonText("OK");
            // OK reuses the close handler, so it also logs a cancel, hides the balloon and
            // dispatches the hide signal.
            infoPopup.defaultAction = CloseButtonPressed;
            infoPopup.Present();
        }

        private void OnUserInfoChange(UserInfoChangeResponse response, bool shouldNotInstantUpdate)
        {
            if (intendedFeatureUnlock == null || userModel.user == null)
            {
                return;
            }

            // Only one retry follows a shortfall. The purchase goes ahead if the balance now
            // covers the offer, and either way the pending choice is cleared, so later balance
            // changes do nothing.
            if (userModel.user.gems >= intendedFeatureUnlock.gems)
            {
                loadingWidgetController.ShowLoadingWidget(10f, 0f);
                lockedFeaturesBuySignal.Dispatch(intendedFeatureUnlock.id);
            }

            intendedFeatureUnlock = null;
            neededGemsToUnlock = 0;
        }

        /// <summary>
        /// A parameterless wrapper so it can listen to both purchase signals.
        /// </summary>
        private void HideLoadingWidget()
        {
            loadingWidgetController.HideLoadingWidget();
        }
    }
}
