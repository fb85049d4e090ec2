/*
 * Reacts to a PlayNowResponse only when its error code is 99: it hides the loading widget and
 * presents an info popup filled with the maintenance text. Every other code is ignored here.
 */
using strange.extensions.command.impl;

using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    public class PlayNowResponseCommand : Command
    {
        [Inject]
        public PlayNowResponse playNowResponse { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        public override void Execute() {
            if (playNowResponse.error_code == 99) {
                loadingWidgetController.HideLoadingWidget();
                
                InfoPopup maintenancePopup = popupManager.GetInfoPopup();
                // With no popup available, only the widget is hidden.
                if (maintenancePopup == null) {
                    return;
                }

                popupManager.FillMaintenanceInfoPopup(maintenancePopup);
                maintenancePopup.Present();
            }
        }
    }
}
