/*
 * Shows the ad-insist popup at high priority, but only when the video ad model's daily bonus data
 * asks to insist on an ad and the popup's don't-ask-again option is not checked.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using UnityEngine.SceneManagement;

namespace net.fendenor.ginrummy
{
	public class AdInsistCommand : Command
	{
		[Inject]
		public VideoAdModel videoAdModel { get; set; }

        [Inject]
		public IPopupManager PopupManager { get; set; }

        public override void Execute ()
		{
			if (videoAdModel.data == null || videoAdModel.data.daily_bonus == null || !videoAdModel.data.daily_bonus.should_insist_ad) {
				return;
			}

			if (AdInsistPopup.AdInsistDontAskAgainChecked()) {
				return;
			}
            
			AdInsistPopup popup = PopupManager.GetAdInsistPopup ();
			popup.Priority = PopupPriorty.High;
			popup.Present ();
                      
        }
	}
}
