/*
 * Lets the user buy a chat unlock with gems from a set of buttons that are refilled from the
 * user's locked-feature data each time the panel is enabled. A press records analytics, then
 * either starts the buy-coins flow when gems fall short or dispatches the purchase for the chosen
 * unlock and closes.
 */
using net.fendenor.ginrummy.signals;
using UnityEngine;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
    public class ChatUnlockView : TopSlider
    {
        [Inject] public IPopupManager popupManager { get; set; }
        [Inject] public GameModel gameModel { get; set; }
        [Inject] public UserModel userModel { get; set; }
        [Inject] public LockedFeaturesBuySignal lockedFeaturesBuySignal { get; set; }
        [Inject] public UserInfoChangeSignal userInfoChangeSignal { get; set; }
        [Inject] public FeatureUnlockProcessStartedSignal FeatureUnlockProcessStartedSignal { get; set; }
        [Inject] public FeaturesAnalytics FeaturesAnalytics { get; set; }
        [Inject] public PurchaseAnalytics purchaseAnalytics { get; set; }

        [SerializeField] private UnlockFeatureButton[] buttons;

        protected override void OnEnable()
        {
            base.OnEnable();
            SetButtons();
        }

        public void UnlockButtonPressed(UnlockFeatureButton button)
        {
            FeatureUnlock unlock = button.featureUnlock;
            FeaturesAnalytics.SetFeatureUnlockData(FeatureType.chat, unlock.gems, true, "table");
            
            // A price equal to the balance counts as affordable; for example 50 gems against a
            // 50-gem unlock takes the buy branch.
            if (unlock.gems > userModel.user.gems)
            {
                FeatureUnlockProcessStartedSignal.Dispatch(unlock);

                BuyCoinsWidget.PresentBuyCoinsWidget("Chat", true);
                // Records the source, the feature with its duration and the not_enough reason for
                // the purchase that may follow.
                userModel.purchaseModel = new PurchaseModel("table", purchaseAnalytics.GetFeatureWithDuration(FeatureType.chat.ToString(), unlock.durationInDays), "not_enough");
            }
            else
            {
                lockedFeaturesBuySignal.Dispatch(unlock.id);
                Close();
            }
        }

        private void SetButtons()
        {
            int lockedFeaturesSize = userModel.lockedFeatures.data.chat.Length;
            int size = buttons.Length;

            for (int i = 0; i < size; i++)
            {
                UnlockFeatureButton button = buttons[i];

                FeatureUnlock data;

                // Surplus buttons reuse the last entry: with three buttons and two entries the
                // indices are 0, 1, 1.
                int dataIndex = i < lockedFeaturesSize ? i : lockedFeaturesSize - 1;
                data = userModel.lockedFeatures.data.chat[dataIndex];

                // A positive expire_time marks a timed unlock; otherwise the button shows it as
                // lifetime.
                if (data.expire_time > 0)
                {
                    button.buttonText.text = string.Format("FOR {0} DAYS", data.durationInDays);
                }
                else
                {
                    button.buttonText.text = "FOR LIFETIME";
                }

                button.gemAmountText.text = data.gems.ToString();
                button.featureUnlock = data;
            }
        }
    }
}
