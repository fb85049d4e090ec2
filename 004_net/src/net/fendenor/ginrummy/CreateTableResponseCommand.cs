/*
 * Handles the server's reply to a table-creation request. The loading widget is always hidden. On
 * a failure that is shown, the game returns to the lobby and opens either the buy-coins view or an
 * info popup.
 */
using strange.extensions.command.impl;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.director;

namespace net.fendenor.ginrummy
{
	public class CreateTableResponseCommand : Command
	{
		public const int CREATE_TABLE_NOT_ENOUGH_CHIPS = 4;

		[Inject]
		public CreateTableResponse createTableResponse { get; set; }
		[Inject]
		public IPopupManager popupManager { get; set; }
		[Inject]
		public LoadingWidgetController loadingWidgetController { get; set; }
		[Inject]
		public GameModel gameModel { get; set; }

		public override void Execute ()
		{
			loadingWidgetController.HideLoadingWidget ();
			// The error display is suppressed when the player is already in a table or a game is
			// in progress.
			if (!createTableResponse.isSuccess () && createTableResponse.error_code != CreateTableResponse.ERROR_ALREADY_IN_TABLE && !gameModel.IsGameInProgress())
				DisplayCreateTableErrorPopup (createTableResponse.error_code);
		}

		private void DisplayCreateTableErrorPopup(int errorCode){
			SwitchToLobbyScreen ();

			// Code 4 means not enough chips and opens the buy-coins view instead of a popup.
			// Maintenance gets the manager's maintenance text, and every other code gets a generic
			// apology.
			if (errorCode == CREATE_TABLE_NOT_ENOUGH_CHIPS) {
				BuyCoinsView.PresentBuyCoinsView ("NotEnoughChipsAutoOpenCreate", false);
				return;
			}

			InfoPopup infoPopup = popupManager.GetInfoPopup ();
			// If no popup is available nothing is shown, although the lobby switch has already
			// happened.
			if (infoPopup == null)
				return;

			if (errorCode == CreateTableResponse.ERROR_SERVER_MAINTENANCE) {
				popupManager.FillMaintenanceInfoPopup (infoPopup);
			} else{
				infoPopup.headerText.text = "SORRY!";
				infoPopup.infoText.text = "Can not create table. Please try again later.";
				infoPopup.SetButtonText ("OK");
			}

			infoPopup.Present ();
		}

		private void SwitchToLobbyScreen(){
			if (GinCamera.GetTopScene().IsGame())
				GinCamera.SetScene (SceneMeta.Type.LOBBY, null, null);
		}
	}
}
