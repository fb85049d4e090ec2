/*
 * Shows and hides a shared loading widget, found once in the top canvas, together with a
 * transparent background, using coroutines on the injected runner. Showing waits delay seconds
 * before the widget appears, so an operation that hides it within the delay never shows it. When
 * timeout is positive, the widget hides itself after that many seconds. A new show request stops
 * the previous pending one.
 */
using System.Collections;
using UnityEngine;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy {
	public class LoadingWidgetController {
		[Inject]
		public ICoroutineRunner coroutineRunner { get; set; }

		[Inject]
		public TransparentBackgroundController transparentBackgroundController { get; set; }
		
		[Inject]
		public IPeakLogger logger { get; set; }
		
		private GameObject loadingWidgetObject;
		private IEnumerator showEnumerator;

		public LoadingWidgetController() {
			loadingWidgetObject = ViewUtil.GetGameObjectInTopCanvas("LoadingWidget");
		}

		public void ShowLoadingWidget(float timeout = 10f, float delay = 0.3f) {
			if (showEnumerator != null) {
				coroutineRunner.stopCoroutine(showEnumerator);
			}

			showEnumerator = ShowWithTimeoutAndDelay(timeout, delay);
			coroutineRunner.startCoroutine(showEnumerator);
			logger.I($"Loading Widget is shown. With timeout: {timeout} and delay: {delay}");
		}

		public void HideLoadingWidget() {
			if (showEnumerator != null) {
				coroutineRunner.stopCoroutine(showEnumerator);
				showEnumerator = null;
			}

			// The background is hidden only when the widget was actually visible, which keeps it
			// paired with the Display call.
			if (loadingWidgetObject != null && loadingWidgetObject.activeSelf) {
				loadingWidgetObject.SetActive(false);
				transparentBackgroundController.Hide();
			}
			logger.I("Hide Loading Widget is called.");
		}

		private IEnumerator ShowWithTimeoutAndDelay(float timeout, float delay) {
			yield return new WaitForSeconds(delay);
			if (loadingWidgetObject != null && !loadingWidgetObject.activeSelf) {
				transparentBackgroundController.Display();
				loadingWidgetObject.SetActive(true);
			}
			if (timeout > 0f) {
				yield return new WaitForSeconds(timeout);
				HideLoadingWidget();
			}
		}
	}
}
