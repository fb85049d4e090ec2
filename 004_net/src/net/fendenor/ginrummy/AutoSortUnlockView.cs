/*
 * Shows a slide-in panel that sells time-limited or lifetime auto-sort unlocks for gems. Each time
 * it is enabled, its buttons are filled from the user's locked-feature data. When a button is
 * pressed, the gem price is checked against the user's balance: if it is too high, the buy-coins
 * flow opens, otherwise a buy signal goes out and the panel closes. Text set through SetInfoText
 * is auto-sized, and auto-sizing is switched off again one second after the panel opens.
 */
using System.Collections;
using Wellezo.GinRummyPlus.Analytics;
using net.fendenor.ginrummy.signals;
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class AutoSortUnlockView : TopSlider
    {
        [SerializeField] private TextMeshProUGUI infoText;
        [SerializeField] private UnlockFeatureButton[] buttons;

        [Inject] public UserModel userModel { get; set; }
        [Inject] public LockedFeaturesBuySignal lockedFeaturesBuySignal { get; set; }
        [Inject] public UserInfoChangeSignal userInfoChangeSignal { get; set; }
        [Inject] public FeatureUnlockProcessStartedSignal FeatureUnlockProcessStartedSignal { get; set; }
        [Inject] public FeaturesAnalytics FeaturesAnalytics { get; set; }
        [Inject] public PurchaseAnalytics purchaseAnalytics { get; set; }
        
        /// <summary>
        /// The buttons are refilled on every enable, so prices and durations follow the current
        /// locked-feature data.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            SetButtons();
        }

        protected override void DidOpen()
        {
            StartCoroutine(DisableAutoSize());
        }

        /// <summary>
        /// Auto-sizing is turned on so the new message fits, and DisableAutoSize turns it off once
        /// the panel has opened.
        /// </summary>
        public void SetInfoText(string message)
        {
            infoText.enableAutoSizing = true;
            infoText.text = message;
        }

        /// <summary>
        /// Reads the unlock stored on the pressed button by SetButtons, so SetButtons must have run
        /// first.
        /// </summary>
        public void UnlockButtonPressed(UnlockFeatureButton button)
        {
            FeatureUnlock featureUnlock = button.featureUnlock;
            
            // Analytics are recorded before the gem check, so both outcomes are logged.
            FeaturesAnalytics.SetFeatureUnlockData(FeatureType.auto_sort, featureUnlock.gems, true, "table");
            
            // The check is strict, so a balance equal to the price counts as affordable.
            if (featureUnlock.gems > userModel.user.gems)
            {
                FeatureUnlockProcessStartedSignal.Dispatch(featureUnlock);
                
                BuyCoinsWidget.PresentBuyCoinsWidget("AutoSort", true);
                
                // The pending purchase is marked "not_enough" with the feature and its duration,
                // ready for the purchase flow.
                userModel.purchaseModel = new PurchaseModel("table", 
                    purchaseAnalytics.GetFeatureWithDuration(FeatureType.auto_sort.ToString(), featureUnlock.durationInDays), "not_enough");
            }
            else
            {
                lockedFeaturesBuySignal.Dispatch(featureUnlock.id);
                Close();
            }
        }

        /// <summary>
        /// Button i shows entry i; extra buttons reuse the last entry. Example: with 3 buttons and
        /// 2 entries, the third button gets entry 1.
        /// </summary>
        private void SetButtons()
        {
            int featureLength = userModel.lockedFeatures.data.auto_card_sort.Length;
            for (int i = 0, n = buttons.Length; i < n; i++)
            {
                UnlockFeatureButton button = buttons[i];
                
                int index = i < featureLength ? i : featureLength - 1;
                
                FeatureUnlock featureUnlock = userModel.lockedFeatures.data.auto_card_sort[index];

                // A positive expire_time means a limited unlock labelled with its day count,
                // otherwise it is a lifetime unlock.
                if (featureUnlock.expire_time > 0)
                    button.buttonText.text = string.Format("FOR {0} DAYS", featureUnlock.durationInDays);
                else
                    button.buttonText.text = "FOR LIFETIME";

                button.gemAmountText.text = featureUnlock.gems.ToString();
                button.featureUnlock = featureUnlock;
            }
        }

        private IEnumerator DisableAutoSize()
        {
            yield return new WaitForSeconds(1f);
            infoText.enableAutoSizing = false;
        }
    }
}
