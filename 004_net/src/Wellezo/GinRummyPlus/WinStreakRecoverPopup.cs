/*
 * Ties the recover button to the server round trip. SetData fills the button with the offer's win
 * count and gem price. A press registers a one-time handler on the result signal, then dispatches
 * the request signal. The handler dismisses the popup with a message on codes 0 and 1. On code 2
 * it records the purchase context in UserModel, then calls BuyCoinsView.PresentBuyCoinsView. Any
 * other code does nothing.
 */
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.signals;
using UnityEngine;

namespace Wellezo.GinRummyPlus
{
    /// <summary>
    /// Lobby popup offering to bring back a lost win streak for gems. The recover result comes
    /// back through WinStreakRecoverSignal: 0 recovered, 1 failed, 2 not enough gems, which opens
    /// the gem shop and keeps the popup up.
    /// </summary>
    public class WinStreakRecoverPopup : Popup
    {
        public class PopupData
        {
            public int gemPrice;
            public int winCount;
        }

        [Inject] public UserModel UserModel { get; set; }
        [Inject] public INotificationManager NotificationManager { get; set; }
        [Inject] public WinStreakRecoverSignal WinStreakRecoverSignal { get; set; }
        [Inject] public WinStreakRecoverRequestSignal WinStreakRecoverRequestSignal { get; set; }

        [SerializeField] private WinStreakRecoverButton recoverButton;

        public void SetData(PopupData data)
        {
            recoverButton.SetData(data.winCount, data.gemPrice);
        }

        public void OnRecoverButtonPressed()
        {
            // Registered before Dispatch so that a result dispatched at once is not missed;
            // AddOnce ties each press to a single result, so after code 2 another press must
            // re-register.
            WinStreakRecoverSignal.AddOnce(OnRecoverResult);
            WinStreakRecoverRequestSignal.Dispatch();
        }

        private void OnRecoverResult(int errorCode)
        {
            switch (errorCode)
            {
                case 0:
                    Dismiss();
                    NotificationManager.ShowNotification("CONGRATULATIONS, YOU SUCCESSFULLY BROUGHT BACK YOUR WINNING STREAK SERIES!", Notification.defaultTimeout);
                    break;
                case 1:
                    Dismiss();
                    NotificationManager.ShowNotification("Sorry, something went wrong while recovering your win streak.", Notification.defaultTimeout);
                    break;
                case 2:
                    UserModel.purchaseModel = new PurchaseModel("lobby", "win_streak_bring_back", "not_enough");
                    BuyCoinsView.PresentBuyCoinsView("win_streak_bring_back", true);
                    break;
            }
        }
    }
}
