/*
 * Saves the chosen friend ids to the server as a POST form field and tells the user the outcome. A
 * success shows a stateful info popup with a "Don't show again" box, tied to PNLStateKey; a
 * failure shows a plain error popup. The loading widget is hidden on both paths before any popup
 * appears.
 */
using net.fendenor.gaminglib.http;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands
{
    public class PushNotificationListSaveRequestCommand : Command
    {
        /// <summary>
        /// Key passed to the popup manager for the confirmation popup's stored state.
        /// </summary>
        private const string PNLStateKey = "pushNotificationListInfoPopup";
        
        [Inject] public AppModel                            AppModel        { get; set; }
        [Inject] public IHttpClient                         HttpClient      { get; set; }
        /// <summary>
        /// Sent unchanged as the uids form field; it may be empty when nothing was selected.
        /// </summary>
        [Inject] public string                              UserIDs         { get; set; }
        [Inject] public IPopupManager                       PopupManager    { get; set; }
        [Inject] public LoadingWidgetController             LoadingWidgetController { get; set; }
        
        
        public override void Execute()
        {
            LoadingWidgetController.ShowLoadingWidget(15f, 0.3f);
            var request = new HttpRequest.PeakBuilder(AppModel.HttpHost + "push_notification/friends/save", RequestMethod.POST)
                .AddHeader("token", AppModel.web_token)
                .AddFormField("uids", UserIDs)
                .EnableLog()
                .Build();

            HttpClient.Send(request, apiResponse =>
                {
                    LoadingWidgetController.HideLoadingWidget();
                    // Any non-error reply counts as success; the response body is not read.
                    ShowConfirmationPopup();
                },
                error =>
                {
                    LoadingWidgetController.HideLoadingWidget();
                    ShowErrorPopup();
                });
        }
        
        private void ShowConfirmationPopup()
        {
            StatefulInfoPopup statefulInfoPopup = PopupManager.GetStatefulInfoPopup(PNLStateKey);
            // A null popup from the manager means nothing is shown, with no fallback.
            if (statefulInfoPopup == null)
            {
                return;
            }
            statefulInfoPopup.Priority = PopupPriorty.Normal;
            statefulInfoPopup.headerText.text = "Congratulations!";
            statefulInfoPopup.infoText.text =
                        "You will receive a message when your selected friends are online in the game while you are offline, and you can edit your list any time.";
            statefulInfoPopup.SetCheckBoxText("Don't show again");
            statefulInfoPopup.SetButtonText("OKAY");
            statefulInfoPopup.Present();
        }
        
        private void ShowErrorPopup()
        {
            InfoPopup infoPopup = PopupManager.GetInfoPopup();
            // Same null handling as the confirmation popup.
            if (infoPopup == null)
            {
                return;
            }
            infoPopup.Priority = PopupPriorty.Normal;
            infoPopup.headerText.text = "Oops...";
            infoPopup.infoText.text = "An error occured while saving your list. Please try again later.";
            infoPopup.SetButtonText("OKAY");
            infoPopup.Present();
        }
    }
}
