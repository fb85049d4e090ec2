/*
 * Forwards the opponent-ready response to OpponentReadyToStartSignal when a game start popup is
 * active. With no active popup it only sets the static GameStartPopup.opponentReadyBeforePopup
 * flag, and the response itself is not kept.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.ginrummy.commands {
	public class OpponentReadyToStartCommand : Command {
		[Inject]
		public OpponentReadyToStartResponse opponentReadyToStartResponse { get; set; }
		
		[Inject]
		public OpponentReadyToStartSignal opponentReadyToStartSignal { get; set; }

		[Inject]
		public IPopupManager PopupManager { get; set; }

		public override void Execute() {
			GameStartPopup gameStartPopup = this.PopupManager.GetActiveGameStartPopup();
			if (gameStartPopup != null) {
				opponentReadyToStartSignal.Dispatch(opponentReadyToStartResponse);
			} else {	
				GameStartPopup.opponentReadyBeforePopup = true;
			}
		}
	}
}
