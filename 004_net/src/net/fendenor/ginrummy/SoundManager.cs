/*
 * Loads audio clips from Resources into fields and plays them through two AudioSource components
 * taken from the main camera's CameraScript: soundSource for effects and voice lines, musicSource
 * for the lobby theme. LoadSounds must run before any Play method, because each Play method reads
 * a source field that only LoadSounds assigns, and every clip except the coin-purchase one is
 * loaded there too. Most effects use PlayOneShot, so several can overlap on the shared
 * soundSource. The countdown and the lobby theme instead occupy a source's clip slot, and each has
 * a Stop method that clears it. Some methods pick one of two or three clips at random.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Plain class with no Unity base type, so it gets no Awake or Start calls; whoever creates it
    /// has to call LoadSounds before playing anything.
    /// </summary>
    public class SoundManager
    {
        #region AUDIO CLIP
        /// <summary>
        /// Shared by every effect and voice clip; PlayLastSecondsSound also stores its clip in this
        /// source's clip slot so StopLastSecondsSound can recognise it later.
        /// </summary>
        private AudioSource soundSource;
        /// <summary>
        /// Holds only the looping lobby theme, so stopping the music never touches effects playing
        /// on soundSource.
        /// </summary>
        private AudioSource musicSource;

        private AudioClip buttonClickSound;
        /// <summary>
        /// LoadSounds does not set this field; PlayBuyCoinsFinalizeSound loads it on first use.
        /// </summary>
        private AudioClip buyCoinsFinalizeSound;
        private AudioClip challengePopupSound;
        private AudioClip dailyBonusSound;
        private AudioClip dailyBonusTextAppearSound;
        private AudioClip dealCardsSound;
        private AudioClip faceUpSound;
        private AudioClip finalThrowSound;
        private AudioClip jackpotOpponentSound;
        private AudioClip jackpotPlayerSound;
        private AudioClip gameStartSound;
        private AudioClip ginAnimationSound;
        private AudioClip lastSecondsSound;
        private AudioClip layOffCardPart1Sound;
        private AudioClip layOffCardPart2Sound;
        private AudioClip leaveTableSound;
        private AudioClip lobbyThemeSound;
        private AudioClip meldCardSound1;
        private AudioClip meldCardSound2;
        private AudioClip meldCardSound3;
        private AudioClip opponentThrowSound;
        private AudioClip passButtonDisplaySound;
        private AudioClip pickFromDeckSound;
        private AudioClip pickFromPileSound;
        private AudioClip popupCloseSound;
        private AudioClip popupOpenSound;
        private AudioClip resultPointsAppearSound;
        private AudioClip resultPointsMergeLoserSound;
        private AudioClip resultPointsMergeWinnerSound;
        private AudioClip shuffleSound;
        private AudioClip throwCardSound;
        private AudioClip timeBonusCollectSound;
        private AudioClip timeBonusReadySound;
        private AudioClip userJoinedSound;
        private AudioClip undercutAnimationSound;

        //=== these are for voice commands ========
        private AudioClip voice1Sound;
        private AudioClip voice2Sound;
        private AudioClip voice3Sound;
        private AudioClip voice4Sound;
        private AudioClip voice5Sound;
        private AudioClip voice6Sound;
        private AudioClip voice7Sound;
        private AudioClip voice8Sound;
        private AudioClip voice9Sound;
        private AudioClip voice11Sound;
        private AudioClip voice12Sound;

        /// <summary>
        /// Both start at zero, and neither LoadSounds nor any Play or Stop method here reads or
        /// changes them.
        /// </summary>
        public int turnStartSetCount = 0;
        public int wheeSoundsLastPlayedTurnId = 0;
        #endregion

        /// <summary>
        /// Fills the two source fields first and then every clip field except
        /// buyCoinsFinalizeSound; calling it again reloads the same resources and reassigns the
        /// sources from the current main camera.
        /// </summary>
        public void LoadSounds()
        {
            #region LOAD SOURCE
            // Camera.main is null when no enabled camera carries the MainCamera tag; in that case,
            // or when the camera lacks a CameraScript, the source fields keep their previous
            // values, which are null on a first call.
            if (Camera.main != null)
            {
                CameraScript cameraScript = Camera.main.GetComponent<CameraScript>();
                if (cameraScript != null)
                {
                    this.soundSource = cameraScript.soundSource;
                    this.musicSource = cameraScript.musicSource;
                }
            }
            #endregion

            #region LOAD SOUND
            // The `as AudioClip` cast yields null when a resource is missing or is not an
            // AudioClip, so a field can end up null with no error here; only some Play methods
            // below check for null before playing.
            buttonClickSound = Resources.Load("BUTTON_CLICK_SOUND") as AudioClip;
            challengePopupSound = Resources.Load("CHALLENGE_POPUP_RECEIVED_SOUND") as AudioClip;
            dailyBonusSound = Resources.Load("DAILY_BONUS_SOUND") as AudioClip;
            dailyBonusTextAppearSound = Resources.Load("DAILY_BONUS_TEXT_APPEAR_SOUND") as AudioClip;
            dealCardsSound = Resources.Load("DEAL_CARDS_SOUND") as AudioClip;
            faceUpSound = Resources.Load("FACE_UP_SOUND") as AudioClip;
            finalThrowSound = Resources.Load("FINAL_THROW_SOUND") as AudioClip;
            jackpotOpponentSound = Resources.Load("GAME_JACKPOT_OPPONENT_SOUND") as AudioClip;
            jackpotPlayerSound = Resources.Load("GAME_JACKPOT_PLAYER_SOUND") as AudioClip;
            gameStartSound = Resources.Load("GAME_START_SOUND") as AudioClip;
            ginAnimationSound = Resources.Load("GIN_ANIMATION_SOUND") as AudioClip;
            undercutAnimationSound = Resources.Load("UNDERCUT_ANIMATION_SOUND") as AudioClip;
            lastSecondsSound = Resources.Load("LAST_SECONDS_SOUND") as AudioClip;
            layOffCardPart1Sound = Resources.Load("LAY_OFF_CARD_PART_1_SOUND") as AudioClip;
            layOffCardPart2Sound = Resources.Load("LAY_OFF_CARD_PART_2_SOUND") as AudioClip;
            leaveTableSound = Resources.Load("LEAVE_TABLE_SOUND") as AudioClip;
            lobbyThemeSound = Resources.Load("LOBBY_THEME_SOUND") as AudioClip;
            meldCardSound1 = Resources.Load("MELD_CARD_VARIANT1_SOUND") as AudioClip;
            meldCardSound2 = Resources.Load("MELD_CARD_VARIANT2_SOUND") as AudioClip;
            meldCardSound3 = Resources.Load("MELD_CARD_VARIANT3_SOUND") as AudioClip;
            opponentThrowSound = Resources.Load("OPPONENT_THROW_CARD_SOUND") as AudioClip;
            passButtonDisplaySound = Resources.Load("PASS_BUTTON_SHOWN_SOUND") as AudioClip;
            pickFromDeckSound = Resources.Load("PICK_FROM_DECK_SOUND") as AudioClip;
            pickFromPileSound = Resources.Load("PICK_FROM_FACED_UPS_SOUND") as AudioClip;
            popupCloseSound = Resources.Load("CLOSE_POPUP_SOUND") as AudioClip;
            popupOpenSound = Resources.Load("OPEN_POPUP_SOUND") as AudioClip;
            resultPointsAppearSound = Resources.Load("RESULT_POINTS_APPEAR_SOUND") as AudioClip;
            resultPointsMergeLoserSound = Resources.Load("RESULT_POINTS_APPEAR_SOUND") as AudioClip;
            resultPointsMergeWinnerSound = Resources.Load("RESULT_POINTS_MERGE_WINNER_SOUND") as AudioClip;
            shuffleSound = Resources.Load("SHUFFLE_CARDS_SOUND") as AudioClip;
            userJoinedSound = Resources.Load("TABLE_JOINED_SOUND") as AudioClip;
            throwCardSound = Resources.Load("THROW_CARD_SOUND") as AudioClip;
            timeBonusCollectSound = Resources.Load("TIMEBONUS_COLLECT_SOUND") as AudioClip;
            timeBonusReadySound = Resources.Load("TIMEBONUS_READY_SOUND") as AudioClip;

            // Voice clips are used only through the Play...Set, biggest-card and gin-button
            // methods at the end, several of which choose between two or three of them at random.
            voice1Sound = Resources.Load("GAME_VOICE_1_SOUND") as AudioClip;
            voice2Sound = Resources.Load("GAME_VOICE_2_SOUND") as AudioClip;
            voice3Sound = Resources.Load("GAME_VOICE_3_SOUND") as AudioClip;
            voice4Sound = Resources.Load("GAME_VOICE_4_SOUND") as AudioClip;
            voice5Sound = Resources.Load("GAME_VOICE_5_SOUND") as AudioClip;
            voice6Sound = Resources.Load("GAME_VOICE_6_SOUND") as AudioClip;
            voice7Sound = Resources.Load("GAME_VOICE_7_SOUND") as AudioClip;
            voice8Sound = Resources.Load("GAME_VOICE_8_SOUND") as AudioClip;
            voice9Sound = Resources.Load("GAME_VOICE_9_SOUND") as AudioClip;
            voice11Sound = Resources.Load("GAME_VOICE_11_SOUND") as AudioClip;
            voice12Sound = Resources.Load("GAME_VOICE_12_SOUND") as AudioClip;
            #endregion
        }

        public void PlayButtonClickSound()
        {
            this.soundSource.PlayOneShot(this.buttonClickSound);
        }

        public void PlayBuyCoinsFinalizeSound()
        {
            // Lazy load: while the resource stays unavailable, every call retries Resources.Load,
            // and once a clip is found it is cached for later calls.
            if (this.buyCoinsFinalizeSound == null)
            {
                this.buyCoinsFinalizeSound = Resources.Load("BUY_CHIPS_FINALIZE_SOUND") as AudioClip;
            }
            // A second check is needed because the load above can still leave the field null, and
            // then the method plays nothing.
            if (this.buyCoinsFinalizeSound != null)
            {
                this.soundSource.PlayOneShot(this.buyCoinsFinalizeSound);
            }
        }

        public void PlayChallengePopupSound()
        {
            // Skips playback when the clip failed to load in LoadSounds.
            if (this.challengePopupSound != null)
            {
                this.soundSource.PlayOneShot(this.challengePopupSound);
            }
        }

        public void PlayPopupCloseSound()
        {
            this.soundSource.PlayOneShot(this.popupCloseSound);
        }

        public void PlayPopupOpenSound()
        {
            this.soundSource.PlayOneShot(this.popupOpenSound);
        }

        public void PlayDailyBonusSound()
        {
            this.soundSource.PlayOneShot(this.dailyBonusSound);
        }

        public void PlayDailyBonusTextAppearSound()
        {
            this.soundSource.PlayOneShot(this.dailyBonusTextAppearSound);
        }

        public void PlayDealCardsSound()
        {
            this.soundSource.PlayOneShot(this.dealCardsSound);
        }

        public void PlayFaceUpSound()
        {
            this.soundSource.PlayOneShot(this.faceUpSound);
        }

        public void PlayFinalThrowSound()
        {
            if (this.finalThrowSound != null)
            {
                this.soundSource.PlayOneShot(this.finalThrowSound);
            }
        }

        public void PlayJackpotOpponentSound()
        {
            this.soundSource.PlayOneShot(this.jackpotOpponentSound);
        }

        public void PlayJackpotPlayerSound()
        {
            this.soundSource.PlayOneShot(this.jackpotPlayerSound);
        }

        public void PlayGameStartSound()
        {
            if (this.gameStartSound != null)
            {
                this.soundSource.PlayOneShot(this.gameStartSound);
            }
        }

        public void PlayGinAnimationSound()
        {
            this.soundSource.PlayOneShot(this.ginAnimationSound);
        }

        public void PlayUndercutAnimationSound()
        {
            this.soundSource.PlayOneShot(this.undercutAnimationSound);
        }

        public void PlayLastSecondsSound()
        {
            // Unlike the one-shot effects, this clip takes over soundSource's clip slot, so a stop
            // call can find and end it; a one-shot already playing keeps going.
            this.soundSource.clip = this.lastSecondsSound;
            this.soundSource.Play();
        }

        public void StopLastSecondsSound()
        {
            // Stops only while the source's current clip is still the countdown clip, so a clip
            // someone else has since assigned to soundSource is left playing.
            if (((object)lastSecondsSound).Equals(soundSource.clip))
            {
                this.soundSource.Stop();
                // Clearing the slot keeps a later Play() on soundSource from restarting the
                // countdown.
                this.soundSource.clip = null;
            }
        }

        public void PlayLeaveTableSound()
        {
            this.soundSource.PlayOneShot(this.leaveTableSound);
        }

        public void PlayLobbyThemeSound()
        {
            // Assigning the clip and setting loop before Play makes the theme repeat until
            // StopLobbyThemeSound runs.
            this.musicSource.clip = this.lobbyThemeSound;
            this.musicSource.loop = true;
            this.musicSource.Play();
        }

        public void StopLobbyThemeSound()
        {
            // Same guard as the countdown: it acts only while musicSource still holds the lobby
            // theme.
            if (((object)lobbyThemeSound).Equals(musicSource.clip))
            {
                this.musicSource.Stop();
                // Resetting loop and clearing the clip returns musicSource to a silent,
                // non-looping state, ready for the next PlayLobbyThemeSound call.
                this.musicSource.loop = false;
                this.musicSource.clip = null;
            }
        }

        public void PlayMeldCardSound()
        {
            // The integer overload of Random.Range excludes its upper bound, so this returns 0, 1
            // or 2 with equal odds; for example, 2 falls through to default and plays the third
            // variant.
            int randomNumber = UnityEngine.Random.Range(0, 3);
            switch (randomNumber)
            {
                case 0:
                    this.soundSource.PlayOneShot(this.meldCardSound1);
                    break;
                case 1:
                    this.soundSource.PlayOneShot(this.meldCardSound2);
                    break;
                default:
                    this.soundSource.PlayOneShot(this.meldCardSound3);
                    break;
            }
        }

        public void PlayOpponentThrowSound()
        {
            this.soundSource.PlayOneShot(this.opponentThrowSound);
        }

        public void PlayPassButtonDisplaySound()
        {
            this.soundSource.PlayOneShot(this.passButtonDisplaySound);
        }

        public void PlayPickFromDeckSound()
        {
            this.soundSource.PlayOneShot(this.pickFromDeckSound);
        }

        public void PlayPickFromPileSound()
        {
            this.soundSource.PlayOneShot(this.pickFromPileSound);
        }

        public void PlayResultPointsAppearSound()
        {
            this.soundSource.PlayOneShot(this.resultPointsAppearSound);
        }

        public void PlayResultPointsMergeLoserSound()
        {
            this.soundSource.PlayOneShot(this.resultPointsMergeLoserSound);
        }

        public void PlayResultPointsMergeWinnerSound()
        {
            this.soundSource.PlayOneShot(this.resultPointsMergeWinnerSound);
        }

        public void PlayShuffleSound()
        {
            this.soundSource.PlayOneShot(this.shuffleSound);
        }

        public void PlayUserJoinedSound()
        {
            this.soundSource.PlayOneShot(this.userJoinedSound);
        }

        public void PlayThrowCardSound()
        {
            this.soundSource.PlayOneShot(this.throwCardSound);
        }

        public void PlayTimeBonusCollectSound()
        {
            this.soundSource.PlayOneShot(this.timeBonusCollectSound);
        }

        public void PlayTimeBonusReadySound()
        {
            this.soundSource.PlayOneShot(this.timeBonusReadySound);
        }

        public void PlayLayOffCardPart1Sound()
        {
            this.soundSource.PlayOneShot(this.layOffCardPart1Sound);
        }

        public void PlayLayOffCardPart2Sound()
        {
            this.soundSource.PlayOneShot(this.layOffCardPart2Sound);
        }

        public void PlayGinButtonDisplaySound()
        {
            // Range(0, 2) returns only 0 or 1, so each of the two voice clips plays about half the
            // time.
            int randomNumber = UnityEngine.Random.Range(0, 2);
            switch (randomNumber)
            {
                case 0:
                    if (this.voice11Sound != null)
                    {
                        // When the chosen clip is null, nothing plays; the method does not fall
                        // back to the other clip.
                        this.soundSource.PlayOneShot(this.voice11Sound);
                    }
                    break;
                default:
                    if (this.voice12Sound != null)
                    {
                        this.soundSource.PlayOneShot(this.voice12Sound);
                    }
                    break;
            }

        }

        public void PlayBiggestCardThrownSound()
        {
            // Picks one of three voice clips with equal odds; 0 gives voice7, 1 gives voice8, and
            // 2 reaches default and gives voice9.
            int randomNumber = UnityEngine.Random.Range(0, 3);
            switch (randomNumber)
            {
                case 0:
                    this.soundSource.PlayOneShot(this.voice7Sound);
                    break;
                case 1:
                    this.soundSource.PlayOneShot(this.voice8Sound);
                    break;
                default:
                    this.soundSource.PlayOneShot(this.voice9Sound);
                    break;
            }
        }

        public void PlayMadeSecondSetFromDeckSound()
        {
            // Range(0, 2) returns 0 or 1, so this alternates at random between voice1 and voice2.
            int randomNumber = UnityEngine.Random.Range(0, 2);
            switch (randomNumber)
            {
                case 0:
                    this.soundSource.PlayOneShot(this.voice1Sound);
                    break;
                default:
                    this.soundSource.PlayOneShot(this.voice2Sound);
                    break;
            }
        }

        public void PlayMadeThirdSetFromDeckSound()
        {
            // Same two-way random choice as the second-set method, here between voice3 and voice4.
            int randomNumber = UnityEngine.Random.Range(0, 2);
            switch (randomNumber)
            {
                case 0:
                    this.soundSource.PlayOneShot(this.voice3Sound);
                    break;
                default:
                    this.soundSource.PlayOneShot(this.voice4Sound);
                    break;
            }
        }

        /// <summary>
        /// The pile variants play one fixed voice clip each, with no random choice.
        /// </summary>
        public void PlayMadeSecondSetFromPileSound()
        {
            this.soundSource.PlayOneShot(this.voice5Sound);
        }

        public void PlayMadeThirdSetFromPileSound()
        {
            this.soundSource.PlayOneShot(this.voice6Sound);
        }
    }
}
