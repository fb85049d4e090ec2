/*
 * Keeps at most one top slider open and completes a pending feature unlock once the user can
 * afford it. When a slider signals it is opening, the previously recorded slider is closed if
 * still open, and the new one is recorded. A started feature unlock is stored until the buy-coins
 * widget is closed by hand or a purchase fails. While it is stored, a user-info change for the
 * current user with enough gems dispatches LockedFeaturesBuySignal with the unlock's id. Listeners
 * are added in Start and removed in OnDestroy.
 */
using strange.extensions.mediation.impl;
using net.fendenor.ginrummy.signals;
using BillingUnityLibraries.helpers;

namespace net.fendenor.ginrummy {
	public class TopSliderController : View
	{
		[Inject]
		public TopSliderOpeningSignal TopSliderOpeningSignal { get; set; }

		[Inject]
		public UserModel UserModel { get; set; }

		[Inject]
		public LockedFeaturesBuySignal LockedFeaturesBuySignal { get; set; }

		[Inject]
		public UserInfoChangeSignal UserInfoChangeSignal { get; set; }

		[Inject]
		public FeatureUnlockProcessStartedSignal FeatureUnlockProcessStartedSignal { get; set; }

		[Inject]
		public BuyCoinsWidgetManuallyClosedSignal BuyCoinsWidgetManuallyClosedSignal { get; set; }

		[Inject]
		public PurchaseFailedSignal PurchaseFailedSignal { get; set; }

		private ITopSlider activeTopSlider;
		private FeatureUnlock intendedFeatureUnlock;

		protected override void Start()
		{
			base.Start();

			TopSliderOpeningSignal.AddListener(TopSliderOpening);
			UserInfoChangeSignal.AddListener(OnUserInfoChange);
			FeatureUnlockProcessStartedSignal.AddListener(OnFeatureUnlockProcessStarted);
			BuyCoinsWidgetManuallyClosedSignal.AddListener(OnBuyCoinsWidgetManuallyClosed);
			PurchaseFailedSignal.AddListener(OnPurchaseFailed);
		}

		protected override void OnDestroy()
		{
			TopSliderOpeningSignal.RemoveListener(TopSliderOpening);
			UserInfoChangeSignal.RemoveListener(OnUserInfoChange);
			FeatureUnlockProcessStartedSignal.RemoveListener(OnFeatureUnlockProcessStarted);
			BuyCoinsWidgetManuallyClosedSignal.RemoveListener(OnBuyCoinsWidgetManuallyClosed);
			PurchaseFailedSignal.RemoveListener(OnPurchaseFailed);

			base.OnDestroy();
		}

		private void TopSliderOpening(ITopSlider topSlider)
		{
			// Only the slider recorded last is closed, so sliders stay mutually exclusive as long
			// as each one dispatches the opening signal.
			if (activeTopSlider != null && activeTopSlider.isSliderOpen())
			{
				activeTopSlider.Close();
			}

			activeTopSlider = topSlider;
		}

		private void OnUserInfoChange(UserInfoChangeResponse response, bool shouldNotInstantUpdate)
		{
			// Example: an unlock costs 50 gems; at 40 gems this returns, and after a change
			// bringing the user to 60 the buy signal fires. The stored unlock isn't cleared here,
			// so any later qualifying change dispatches it again.
			if (intendedFeatureUnlock == null ||
			   UserModel.user == null ||
			   UserModel.user.uid != response.user.uid ||
			   UserModel.user.gems < intendedFeatureUnlock.gems)
			{
				return;
			}

			LockedFeaturesBuySignal.Dispatch(intendedFeatureUnlock.id);
		}

		private void OnFeatureUnlockProcessStarted(FeatureUnlock featureUnlock)
		{
			intendedFeatureUnlock = featureUnlock;
		}

		private void OnBuyCoinsWidgetManuallyClosed()
		{
			intendedFeatureUnlock = null;
		}

		private void OnPurchaseFailed(ErrorCode errorCode)
		{
			intendedFeatureUnlock = null;
		}
	}
}
