/*
 * Mediates the help view. It opens the view with a named screenshot when help is requested, and
 * closes it when the player leaves a table while its canvas is active.
 */
using strange.extensions.mediation.impl;
using net.fendenor.ginrummy.signals;
using UnityEngine;

namespace net.fendenor.ginrummy {

	public class HelpMediator : Mediator {
		[Inject]
		public HelpView view { get; set; }

		[ListensTo(typeof(LeaveTableSignal))]
		private void OnLeaveTable(LeaveTableResponse response) {
			if (view.GetComponent<Canvas>().isActiveAndEnabled) {
				view.CloseCanvas();
			}
		}

		[ListensTo(typeof(DisplayHelpViewSignal))]
		public void DisplayHelpView(string screenshotName, Texture2D screenshot) {
			view.OpenCanvas();
			screenshot.name = screenshotName;
			view.Init(screenshot);
		}
	}

}
