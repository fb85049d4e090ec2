/*
 * Applies a lucky spin reply to the stored quest event state and forwards the reply. A success
 * marks the spin as made on the cached event, and so does error code 3. Only a success shows the
 * claimed popup, and only while the wheel of fortune scene is not the top scene. The spin signal
 * is dispatched for every reply, whatever its outcome.
 */
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.wheeloffortune;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class QuestEventSpinResponseCommand : Command
    {
        [Inject]
        public QuestEventSpinResponse questEventSpinResponse { get; set; }

        [Inject]
        public QuestEventSpinSignal questEventSpinSignal { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        public override void Execute()
        {
            if (questEventSpinResponse.isSuccess())
            {
                // The flag is set before the signal below is dispatched, so listeners see the spin
                // as made.
                gameModel.questEventResponse.WOFEvent.isSpinMade = true;

                if (GinCamera.GetTopScene() != SceneMeta.Type.WHEEL_OF_FORTUNE)
                {
                    ShowRewardClaimedPopup();
                }
            }
            else if (questEventSpinResponse.error_code == 3)
            {
                gameModel.questEventResponse.WOFEvent.isSpinMade = true;
            }
            
            questEventSpinSignal.Dispatch(questEventSpinResponse);
        }

        void ShowRewardClaimedPopup()
        {
            // If no info popup is available the spin is still recorded; only the message is
            // skipped.
            var popup = popupManager.GetInfoPopup();
            if (popup == null)
            {
                return;
            }
            popup.headerText.text = "CONGRATULATIONS!";
            popup.infoText.text = string.Format("You've successfully claimed\nLucky Spin rewards.");
            popup.SetButtonText("OK");
            popup.defaultAction = null;
            popup.Present();
        }
    }
}
