/*
 * Vibrates the device when the turn passes to the local user and the latest play response raised
 * the auto-play count, provided vibration is on in settings. OnPlayerPlay sets the autoPlayed flag
 * that OnTurnChange reads, so the order in which the two signals arrive decides the outcome.
 */
using net.fendenor.gaminglib.build;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.logger;

namespace net.fendenor.ginrummy
{
    public class VibrationManager
    {
        private bool autoPlayed;
        private int autoPlayCount;

        [Inject] public TurnChangeSignal turnChangeSignal { get; set; }

        [Inject] public UserModel userModel { get; set; }

        [Inject] public PlayerPlaySignal playSignal { get; set; }

        [Inject] public HandheldInterface handheld { get; set; }

        [Inject] public SettingsModel settings { get; set; }

        [PostConstruct]
        public void PostConstruct() {
            turnChangeSignal.AddListener(OnTurnChange);
            playSignal.AddListener(OnPlayerPlay);
        }

        private void OnTurnChange(TurnChangeResponse turnChangeResponse) {
            if (userModel.user.uid.Equals(turnChangeResponse.turnInfo.currentPlayerId) && autoPlayed && settings.VibrationOn) {
                handheld.Vibrate(2f);
            }
        }

        /// <summary>
        /// Example: with a stored count of 1, a response with count 2 sets autoPlayed; a following
        /// response still at 2 is not greater, so it clears the flag and stores 0.
        /// </summary>
        private void OnPlayerPlay(PlayResponse playResponse) {
            if (playResponse.autoPlayCount > autoPlayCount) {
                autoPlayed = true;
                autoPlayCount = playResponse.autoPlayCount;
            } else {
                autoPlayed = false;
                autoPlayCount = 0;
            }
        }
    }
}
