/*
 * Handles a chest error code injected into the command. Code 4, not enough gems, opens the buy
 * view, shows a notification and records a purchase context on the user model. Every other code
 * gets an info popup whose text is chosen by code.
 */
using net.fendenor.ginrummy.billing;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class ChestErrorCommand : Command
    {
        [Inject] public int errorCode { get; set; }

        [Inject] public IPopupManager PopupManager { get; set; }
        [Inject] public INotificationManager NotificationManager { get; set; }
        [Inject] public UserModel UserModel { get; set; }

        public override void Execute()
        {
            // This branch shows no popup, so GetErrorTextByCode needs no case for this code.
            if (errorCode == ChestError.ErrorNotEnoughGems)
            {
                BuyCoinsView.PresentBuyCoinsView("chestNotEnough", true);
                NotificationManager.ShowNotification("Unfortunately, You don't have enough gems to OPEN THIS.\nOPEN SAFES & DON'T LET YOUR WINNING STREAK BONUS BE WASTED!",
                    5, Notification.NotificationId.Sorry);
                // Replaces any earlier purchaseModel on the user.
                UserModel.purchaseModel =
                    new PurchaseModel("lobby",
                        "safe", "not_enough");
            }
            else
            {
                ShowErrorPopup();
            }
        }

        private void ShowErrorPopup()
        {
            var popup = PopupManager.GetInfoPopup();
            // With no popup available, the error is dropped without any message.
            if (popup == null)
            {
                return;
            }

            var errorText = GetErrorTextByCode();

            // Shown immediately rather than queued; the header and button are fixed and only the
            // body varies by code.
            popup.Priority = PopupPriorty.ShowImmediately;
            popup.headerText.text = "Sorry...";
            popup.infoText.text = errorText;
            popup.SetButtonText("OK");
            popup.Present();
        }

        private string GetErrorTextByCode()
        {
            switch (errorCode)
            {
                case ChestError.ErrorNoChestOnIndex:
                    return "Failed to retrieve the safe. Please try again later.";
                case ChestError.ErrorCountdownNotEnded:
                    return "This safe is not ready yet. Please try again later.";
                case ChestError.ErrorAnotherChestAlreadyActive:
                    return "You already have an active safe.";
                // Unknown codes show their number, e.g. code 7 gives "Unexpected error occured.
                // (Code: 7)".
                default:
                    return "Unexpected error occured. (Code: " + errorCode + ")";
            }
        }
    }
}
