/*
 * Decides when to show video ads from server VideoData. Country-based ads appear after a set
 * number of finished games that match a win/lose rule, and a lobby button timer is reset each time
 * it runs out. Update must be called with new data before GameCompleted does anything; it resets
 * the game counter, stops any running countdown and starts a new one if the lobby button is shown.
 * A verified purchase, heard once through PurchaseVerifiedSignal, turns country ads off.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.signals;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class VideoAdModel
    {
        [Inject]
        public PurchaseVerifiedSignal PurchaseVerifiedSignal { get; set; }

        [Inject]
        public UserModel UserModel { get; set; }

        [Inject]
        public AdDataUpdatedSignal adDataUpdatedSignal { get; set; }
        
        [Inject]
        public IPeakLogger logger { get; set; }

        public bool showBannedUserAd;
        public bool showForceUpdateAd;
        public VideoAdData data;
        public bool shouldShowCountryAd { get; private set; }

        // Hide this from unity editor to not lose the data when assemblies are loaded.
        int completedGameCount;
        bool isUserFromAdCountry;
        /// <summary>
        /// Copied from login.cycle_count and only read while isUserFromAdCountry is true.
        /// </summary>
        int gameLimitPerAd;
        CoroutineHandle lobbyButtonCountdown;

        public VideoAdModel()
        {

        }

        public void Update(VideoData videoData)
        {
            data = videoData.data;
            completedGameCount = 0;

            if (data == null || data.login == null)
            {
                isUserFromAdCountry = false;
                shouldShowCountryAd = false;
            }
            else
            {
                isUserFromAdCountry = data.login.show;
                gameLimitPerAd = data.login.cycle_count;
                shouldShowCountryAd = data.login.show && data.login.first_show;
            }

            if (isUserFromAdCountry)
            {
                // With AddOnce, PurchaseCompleted runs on the next verified purchase only.
                PurchaseVerifiedSignal.AddOnce(PurchaseCompleted);
            }

            StopLobbyButtonCountdown();
            if (data != null && data.lobby_button != null && data.lobby_button.show)
            {
                lobbyButtonCountdown = Timing.RunCoroutine(LobbyButtonCountdown());
            }
        }

        public void CountryBasedVideoAdWatched()
        {
            shouldShowCountryAd = false;
        }

        /// <summary>
        /// Example: cycle_count 3 and trigger_type 2 (must lose). After three games the count is 3.
        /// A win leaves it unmet at 3, and the next loss makes it 4, meets the rule, sets the ad
        /// flag and resets the count to 0.
        /// </summary>
        public void GameCompleted(bool winner)
        {
            if (UserModel == null || UserModel.user == null)
            {
                return;
            }

            if (!isUserFromAdCountry)
            {
                return;
            }

            completedGameCount++;
            if (completedGameCount >= gameLimitPerAd && CompletedAsRequested(winner))
            {
                shouldShowCountryAd = true;
                completedGameCount = 0;
                logger.I("Should Show Country Ad");
            }
        }

        /// <summary>
        /// Trigger types: 3 counts any result, 2 only a loss and 1 only a win; any other value
        /// never triggers.
        /// </summary>
        private bool CompletedAsRequested(bool winner)
        {
            if (data == null || data.login == null)
            {
                return false;
            }

            const int PLAY_NO_MATTER = 3;
            const int PLAY_SHOULD_LOSE = 2;
            const int PLAY_SHOULD_WIN = 1;

            return data.login.trigger_type == PLAY_NO_MATTER
                || data.login.trigger_type == PLAY_SHOULD_LOSE && winner == false
                || data.login.trigger_type == PLAY_SHOULD_WIN && winner == true;
        }

        private void PurchaseCompleted()
        {
            isUserFromAdCountry = false;
            shouldShowCountryAd = false;
        }

        /// <summary>
        /// Polls once a second until receiveTime plus remaining_time_to_reset has passed, using
        /// local DateTime.Now, and resets at once if that time is already past. It then passes the
        /// zero or negative remainder to ResetEvent, signals listeners and starts itself again,
        /// storing the new handle so StopLobbyButtonCountdown can kill it.
        /// </summary>
        private IEnumerator<float> LobbyButtonCountdown()
        {
            DateTime endTime = data.lobby_button.receiveTime.AddSeconds(data.lobby_button.remaining_time_to_reset);
            double remainingSeconds = (endTime - DateTime.Now).TotalSeconds;

            while (remainingSeconds > 0)
            {
                yield return Timing.WaitForSeconds(1);
                remainingSeconds = (endTime - DateTime.Now).TotalSeconds;
            }
            data.lobby_button.ResetEvent((int)remainingSeconds);
            adDataUpdatedSignal.Dispatch();

            lobbyButtonCountdown = Timing.RunCoroutine(LobbyButtonCountdown());
        }

        /// <summary>
        /// A default handle means nothing is running. Update calls this first, so only one
        /// countdown runs at a time.
        /// </summary>
        private void StopLobbyButtonCountdown()
        {
            if (lobbyButtonCountdown == default(CoroutineHandle))
            {
                return;
            }

            Timing.KillCoroutines(lobbyButtonCountdown);
            lobbyButtonCountdown = default(CoroutineHandle);
        }
    }
}
