/*
 * Handles the server's reply to an automatic room pick. A successful reply needs no action here. A
 * failed one hides the loading widget, returns a game scene to the lobby and opens the buy-coins
 * view.
 */
using System;
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.director;

namespace net.fendenor.ginrummy
{
	public class AutoPickRoomResponseCommand : Command
	{
		[Inject]
		public AutoPickRoomResponse response { get; set; }
		[Inject]
		public IPopupManager popupManager { get; set; }
		[Inject]
		public LoadingWidgetController loadingWidgetController { get; set; }
		[Inject]
		public UserModel userModel { get; set; }

		public override void Execute()
		{
			if( !response.isSuccess() )
			{
				loadingWidgetController.HideLoadingWidget();
				SwitchToLobbyScreen();
				BuyCoinsView.PresentBuyCoinsView("NotEnoughChipsAutoOpenJoinRoom", false);
			}
		}

		private void SwitchToLobbyScreen(){
			// The scene changes only when the top scene is a game; in the lobby nothing is
			// switched.
			if (GinCamera.GetTopScene().IsGame())
				GinCamera.SetScene (SceneMeta.Type.LOBBY, null, null);
		}
	}
}
