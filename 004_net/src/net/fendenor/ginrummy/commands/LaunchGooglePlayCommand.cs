/*
 * Runs a guest-authentication login for the Android third-party account and keeps the command
 * alive until the login callback fires or a 60-second timeout expires. A non-empty uid is stored
 * as the account id. An empty uid or the timeout goes through the failure path, which logs, fails
 * the command and notifies the account.
 */
using UnityNativePlugins.GuestAuthentication;
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.logger;

namespace net.fendenor.ginrummy.commands
{
    public class LaunchGooglePlayCommand : AttributedCommand
    {
        [Inject]
        public AndroidThirdPartyAccount AndroidThirdPartyAccount { get; set; }

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        public LaunchGooglePlayCommand() { }

        public override void Execute() {
            this.Retain();
            StartTimer(60);
            // Subscribed before Login is called, so a callback raised during the call is still
            // received. Both exit paths unsubscribe.
            GuestAuthenticationFacade.GetInstance().LoginCallback += OnLogin;

            GuestAuthenticationFacade.GetInstance().Login(AndroidThirdPartyAccount.GetPlatformType(), false);
        }

        public void OnLogin(string uid, string message) {
            if (string.IsNullOrEmpty(uid)) {
                CommandFailed(message);
            } else {
                AndroidThirdPartyAccount.AccountId = uid;

                CommandSuccessful();
            }
        }

        private void CommandSuccessful () {
            GuestAuthenticationFacade.GetInstance().LoginCallback -= OnLogin;
            StopTimer();
            this.Release();
        }

        public override void CommandTimeouted() {
            CommandFailed("Command LaunchGooglePlayCommand has timeouted.");
        }

        private void CommandFailed (string errorMessage) {
            GuestAuthenticationFacade.GetInstance().LoginCallback -= OnLogin;
            PeakLogger.I(string.Format("Google Play Authentication: {0}", errorMessage));
            this.Fail();
            StopTimer();
            this.Release();
            // After the command is failed and released, the account is told about the error and
            // then that guest authentication completed.
            this.AndroidThirdPartyAccount.HandleLoginError();
            this.AndroidThirdPartyAccount.GuestAuthenticationCompleted();
        }
    }
}
