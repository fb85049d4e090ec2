/*
 * Reacts to the deck running out before a round winner is found. It shows an info popup counting
 * down to the next round, with its button disabled. It then dispatches the deck-finish signal with
 * the server's response.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.director;

namespace net.fendenor.ginrummy
{
	public class DeckFinishResponseCommand : Command
	{
		[Inject]
		public DeckFinishResponse deckFinishResponse { get; set; }
		[Inject]
		public DeckFinishSignal deckFinishSignal { get; set; }
		[Inject]
		public IPopupManager popupManager { get; set; }

		public override void Execute()
		{
			ShowDeckFinishPopup();
			deckFinishSignal.Dispatch(deckFinishResponse);
		}

		private void ShowDeckFinishPopup(){
			var popup = popupManager.GetInfoPopup ();
			if (popup == null)
				return;

			// The popup times out one second before the next round, so nextRound 10 gives a
			// timeout of 9.
			popup.timeout = deckFinishResponse.nextRound - 1;
			popup.defaultButton.interactable = false;

			popup.headerText.text = "CARD FINISHED";
			popup.infoText.text = "There is not any card left in the stack and the winner was not determined for that round.";
			popup.SetButtonCountdownInfoText ("GAME IS\nSTARTING");
			// Each countdown tick writes the remaining time onto the button.
			popup.countdownAction = (float remainingTime) =>
			{
				popup.SetButtonCountdownText (remainingTime.ToString ());
			};
			popup.Present ();
		}
	}
}
