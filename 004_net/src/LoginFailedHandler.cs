/*
 * Listens for failed logins while this view exists. On each failure it logs the login type and
 * error text, then switches to the intro scene, passing both values as scene arguments under the
 * keys LoginType and LoginError.
 */
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.logger;

public class LoginFailedHandler : View {

	[Inject]
	public LoginFailedSignal loginFailedSignal { get; set; }

	[Inject]
	public IPeakLogger logger { get; set; }

	private void Start() {
		loginFailedSignal.AddListener(OnLoginFailed);
	}

	protected override void OnDestroy() {
		// Unsubscribing before the base teardown stops the signal from calling into a destroyed
		// view.
		loginFailedSignal.RemoveListener(OnLoginFailed);
		base.OnDestroy();
	}

	private void OnLoginFailed(LoginType loginType, Error error) {
		logger.E($"{loginType} failed with error: {error.errorText}");
		var args = new Dictionary<string, object> {{"LoginType", loginType}, {"LoginError", error}};
		GinCamera.SetScene(SceneMeta.Type.INTRO, args);
	}
}
