/*
 * Draws the win streak gauge: three digit sprites, an arrow rotated to one of five angles, a fire
 * animation and a tooltip shown on tap. Show resets the display and reads the win count at game
 * start, the user's current count and the WinStreakData, then picks the visuals and tooltip text
 * by data.reasonCode. At GAME the arrow sits at the current count. At MELD it starts near the
 * earlier position and tweens to the current one. Restricted cases grey out the meter, and the
 * level and bet limits also show a padlock, while OnPointerClick fades the tooltip in or out.
 */
using System;
using DG.Tweening;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class WinStreakMeter : View, IPointerClickHandler
    {
        public enum Location
        {
            GAME,
            MELD
        }

        [SerializeField] private Image background;
        [SerializeField] private RectTransform arrowPivot;
        [SerializeField] private Image arrow;
        [SerializeField] private Image locked;
        [SerializeField] private RectTransform infoTextTransform;
        [SerializeField] private CanvasGroup infoTextCanvasGroup;
        [SerializeField] private TextMeshProUGUI infoText;
        [SerializeField] private Animator winStreakAnimator;
        
        [SerializeField][Header("Sprites")] private Sprite defaultBackground;
        [SerializeField] private Sprite lockedBackground;
        [SerializeField] private Sprite defaultArrow;
        [SerializeField] private Sprite lockedArrow;

        [SerializeField][Header("Digits")] private Sprite[] digits;
        [SerializeField] private Image firstDigit;
        [SerializeField] private Image secondDigit;
        [SerializeField] private Image thirdDigit;

        [SerializeField] private Location location;

        /// <summary>
        /// Hashed once, so each SetInteger call skips a string lookup.
        /// </summary>
        private static readonly int stateHash = Animator.StringToHash("state");

        /// <summary>
        /// True once SetInfoText has run since the last reset; only then does a tap fade the
        /// tooltip in.
        /// </summary>
        private bool hasInfoText;

        /// <summary>
        /// Arrow angles indexed by the clamped win count: 0 wins gives 70° and 4 or more gives
        /// -60°. Index 2 (0°) is the neutral pose used by ResetDisplay.
        /// </summary>
        private readonly Vector3[] streakAngles = {
            new Vector3(0f, 0f, 70f),
            new Vector3(0f, 0f, 40f),
            new Vector3(0f, 0f, 0f),
            new Vector3(0f, 0f, -40f),
            new Vector3(0f, 0f, -60f)
        };

        [Inject] public GameModel GameModel { get; set; }
        [Inject] public UserModel UserModel { get; set; }
        [Inject] public net.fendenor.gaminglib.logger.IPeakLogger PeakLogger { get; set; }
        [Inject] public ChestModel ChestModel { get; set; }
        
        protected override void Awake()
        {
            base.Awake();
            // Puts the meter in its default state before any Show call.
            ResetDisplay();
        }

        public void Show()
        {
            // Cleared first, so the padlock, arrow tweens and tooltip text from an earlier Show
            // don't carry over.
            ResetDisplay();

            if (UserModel.user == null)
            {
                PeakLogger.E("Failed to show WinStreakMeter: User is null.");
                return;
            }
            
            WinStreakData data = GameModel.WinStreakData;
            // preWinCount is the count when the game started and postWinCount is the user's
            // current count; at MELD the pair drives the animated change.
            int preWinCount = GameModel.GetPlayerWinCountOnGameStart();
            int postWinCount = UserModel.user.winLoseCount;
            
            if (data == null)
            {
                // Without streak data the digits and arrow still show, but greyed out, with fire
                // disabled and no tooltip.
                AdjustWinStreakVisuals(postWinCount, preWinCount, false);
                DisableMeter();
                return;
            }

            if (this.location == Location.MELD)
            {
                RectTransform differenceRect = GetComponent<RectTransform>();
                Vector3 originalScale = differenceRect.localScale;

                // Both scale tweens start now and the second waits 1.5 s, so the meter grows to
                // 1.4 in 0.4 s, holds about 1.1 s, then returns to its original scale.
                differenceRect.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.4f).SetEase(Ease.OutBack);
                differenceRect.DOScale(originalScale, 0.4f).SetDelay(1.5f).SetEase(Ease.InOutBack);
            }

            switch (data.reasonCode)
            {
                case WinStreakData.WinStreakWarning.None:
                    // None and InventoryFull take the same full path: enabled visuals plus a
                    // streak message.
                    HandleChangedWinStreak(postWinCount, preWinCount);
                    break;
                case WinStreakData.WinStreakWarning.MinLevel:
                    AdjustWinStreakVisuals(postWinCount, preWinCount, false);
                    
                    // The minimum-level tooltip depends on whether a promotion chest is waiting.
                    if (ChestModel.HasPromotionChests()) 
                    {
                        string infoText = "Open your free safe to start enjoying Winning Streak Meter!";
                        SetInfoText(infoText, 120);
                    }
                    else
                    {
                        string infoText = $"Winning Streak Meter unlocks at Level {data.minLevel}.";
                        SetInfoText(infoText, 120);
                    }
                    
                    // The level and bet limits show the padlock; the friend, rival and tournament
                    // cases below only grey out the meter.
                    DisableMeter(true);
                    break;
                case WinStreakData.WinStreakWarning.MinBet:
                {
                    AdjustWinStreakVisuals(postWinCount, preWinCount, false);
                    string infoTextString = $"Winning Streak Meter is available at tables higher than {data.minBet} bet.\n Play higher bets for bigger prize pool!";
                    SetInfoText(infoTextString, 150);
                    DisableMeter(true);
                    break;
                }
                case WinStreakData.WinStreakWarning.Friend:
                {
                    AdjustWinStreakVisuals(postWinCount, preWinCount, false);
                    const string infoTextString = "Unfortunately Winning Streak Meter can not progress against friends.";
                    SetInfoText(infoTextString, 120);
                    DisableMeter();
                    break;
                }
                case WinStreakData.WinStreakWarning.SameRival:
                {
                    AdjustWinStreakVisuals(postWinCount, preWinCount, false);
                    const string infoTextString = "Unfortunately Winning Streak Meter can not progress against this rival anymore.";
                    SetInfoText(infoTextString, 120);
                    DisableMeter();
                    break;
                }
                case WinStreakData.WinStreakWarning.Tournament:
                {
                    AdjustWinStreakVisuals(postWinCount, preWinCount, false);
                    const string infoTextString = "Unfortunately Winning Streak Meter can not progress during a tournament match.";
                    SetInfoText(infoTextString, 120);
                    DisableMeter();
                    break;
                }
                case WinStreakData.WinStreakWarning.InventoryFull:
                    HandleChangedWinStreak(postWinCount, preWinCount);
                    break;
                default:
                    // Any other reason code shows enabled visuals with no tooltip, so tapping the
                    // meter shows nothing.
                    AdjustWinStreakVisuals(postWinCount, preWinCount, true);
                    break;
            }
        }

        /// <summary>
        /// Shows enabled visuals and picks a tooltip text and box height from the current count and
        /// location. A count of 6 or more shares one text, and 1 to 5 each have their own. A count
        /// of 0 at MELD after a streak of at least 1 draws a random broken-streak line. Anything
        /// else, including 0 at GAME, keeps the default text at height 120.
        /// </summary>
        private void HandleChangedWinStreak(int winCount, int winCountBeforeThisMatch)
        {
            AdjustWinStreakVisuals(winCount, winCountBeforeThisMatch, true);

            string infoTextString = "Make 2 or more Winning Streak to get a Mystery Safe!";
            float height = 120f;
            string chestName;
            // The chest name used in GAME texts is upper-cased, and it falls back to MYSTERY when
            // the data or its chestOnWin is missing.
            if (GameModel.WinStreakData != null && !string.IsNullOrEmpty(GameModel.WinStreakData.chestOnWin))
            {
                chestName = GameModel.WinStreakData.chestOnWin.ToUpper();
            }
            else
            {
                chestName = "MYSTERY";
            }

            if (winCount >= 7)
            {
                infoTextString = location == Location.GAME
                    ? $"Legendary!\nBeat this rival & get a {chestName} SAFE!"
                    : "Another victory over a tough nut to crack!\nPlease don't let your WINNING STREAK BONUS be wasted, OPEN one to get new one!";
                if (location == Location.MELD)
                {
                    height = 200f;
                }
            }
            else if (winCount == 6)
            {
                infoTextString = location == Location.GAME
                    ? $"Legendary!\nBeat this rival & get a {chestName} SAFE!"
                    : "Another victory over a tough nut to crack!\nPlease don't let your WINNING STREAK BONUS be wasted, OPEN one to get new one!";
                if (location == Location.MELD)
                {
                    height = 200f;
                }
            }
            else if (winCount == 5)
            {
                infoTextString = location == Location.GAME
                    ? $"Playing like a Boss!\nOnly one to go for {chestName} SAFE!"
                    : "You are unstoppable!\nPlease keep your SLOT BOXES empty for next WINNING STREAK BONUS!";
                if (location == Location.MELD)
                {
                    height = 160f;
                }
            }
            else if (winCount == 4)
            {
                infoTextString = location == Location.GAME
                    ? $"What Game Skills you have!\nYou are almost at 5th wins, can you do it for {chestName} SAFE?"
                    : "Remarkable Victory!\nDon't forget to OPEN SAFES so your next WINNING STREAK BONUS isn't wasted!";
                // Heights follow text length: a count of 4 gives 160 at GAME and 180 at MELD.
                height = location == Location.GAME ? 160 : 180;
            }
            else if (winCount == 3)
            {
                infoTextString = location == Location.GAME
                    ? $"You are on fire!\nBeat this rival & get a {chestName} SAFE!\nLet's see, how good you are?"
                    : "Good job!\nWinning Streak Meter gets hot to give you another Mystery Safe!\nPlay Higher Bets for Bigger Prize!";
                height = location == Location.GAME ? 160 : 200;
            }
            else if (winCount == 2)
            {
                infoTextString = location == Location.GAME
                    ? $"Amazing!\nAnother victory gives you a {chestName} SAFE!\nPlay Higher Bets for Bigger Prize!"
                    : "That's the spirit!\nBeat next rival to get another mystery safe!\nPlay Higher Bets for Bigger Prize!";
                height = location == Location.GAME ? 160 : 200;
            }
            else if (winCount == 1)
            {
                infoTextString = location == Location.GAME
                    ? "Awesome!\nJust one more victory to get a Mystery Safe!\nPlay Higher Bets for Bigger Prize!"
                    : "Nice start!\nBeat the next rival to improve your Winning Streak!\nPlay Higher Bets for Bigger Prize!";
                height = location == Location.GAME ? 160 : 200;
            }
            else if (winCountBeforeThisMatch >= 1 && winCount == 0 && location == Location.MELD)
            {
                // Random.Range with int arguments excludes the upper bound, so any entry of
                // WinStreakBroken can be chosen.
                infoTextString = GinRummyTexts.WinStreakBroken[UnityEngine.Random.Range(0, GinRummyTexts.WinStreakBroken.Length)];
                height = 140;
            }

            SetInfoText(infoTextString, height);
        }

        /// <summary>
        /// Only swaps in the locked sprites; only ResetDisplay hides the padlock again.
        /// </summary>
        private void DisableMeter(bool isLocked = false)
        {
            background.sprite = lockedBackground;
            arrow.sprite = lockedArrow;

            if (isLocked)
            {
                locked.enabled = true;
            }
        }
        
        private void SetArrowShakeAndFire(int winCount, int previousWinCount, bool isEnabled)
        {
            // Stops the previous rotation and endless shake before setting a new pose.
            arrowPivot.DOKill(false);

            switch (location)
            {
                case Location.GAME:
                {
                    // Clamped to 0..4, so 7 wins uses index 4 and -60°.
                    int clampedValue = Mathf.Clamp(winCount, 0, streakAngles.Length - 1);
                    arrowPivot.localEulerAngles = streakAngles[clampedValue];
                    
                    // Every path through Show runs ResetDisplay first, so above the fire threshold
                    // with the meter disabled the fire object stays inactive.
                    if (winCount >= Wellezo.GinRummyPlus.WinStreakModel.WinCountForFire)
                    {
                        if (isEnabled)
                        {
                            arrowPivot.DOShakeRotation(2.0f, new Vector3(0f, 0f, 25f), 20, 30.0f, false).SetLoops(-1);
                            winStreakAnimator.gameObject.SetActive(true);
                            winStreakAnimator.SetInteger(stateHash, 2);
                        }
                    }
                    else
                    {
                        winStreakAnimator.gameObject.SetActive(false);
                    }

                    break;
                }
                case Location.MELD:
                {
                    // Start pose for the MELD tween: after a win the arrow begins one step back,
                    // so 3 wins starts at index 2 (0°), and more than 3 wins also starts at 0°.
                    // With no gain it starts at the previous count's angle.
                    if (winCount > previousWinCount)
                    {
                        if (winCount <= 3)
                        {
                            int pointerClampedValue = Mathf.Clamp(winCount - 1, 0, streakAngles.Length - 1);
                            arrowPivot.localEulerAngles = streakAngles[pointerClampedValue];
                        }
                        else
                        {
                            arrowPivot.localEulerAngles = streakAngles[2];
                        }
                    }
                    else
                    {
                        int pointerClampedValue = Mathf.Clamp(previousWinCount, 0, streakAngles.Length - 1);
                        arrowPivot.localEulerAngles = streakAngles[pointerClampedValue];
                    }

                    // Fire shows from the start only if the streak before this match had already
                    // reached the threshold.
                    if (previousWinCount >= Wellezo.GinRummyPlus.WinStreakModel.WinCountForFire && isEnabled)
                    {
                        winStreakAnimator.gameObject.SetActive(true);
                        winStreakAnimator.SetInteger(stateHash, 2);
                    }
                    else
                    {
                        winStreakAnimator.gameObject.SetActive(false);
                    }

                    break;
                }
            }

            // GAME ends here with a static pose; only MELD animates.
            if (location != Location.MELD)
            {
                return;
            }

            arrowPivot.DOKill(false);

            // Tweens to the clamped current count after 0.5 s; for example, losing a 3-win streak
            // swings from -40° to 70°.
            int previousClampedValue = Mathf.Clamp(winCount, 0, streakAngles.Length - 1);
            arrowPivot.DOLocalRotate(streakAngles[previousClampedValue], 1f)
                                    .SetDelay(0.5f)
                                    .SetEase(Ease.InOutBack)
                                    .OnStart(() =>
                                    {
                                        // Fire is hidden as the swing begins when fewer than 3
                                        // wins remain. It restarts with the shake at the end if
                                        // the new count reaches the threshold and the meter is
                                        // enabled.
                                        if (winCount < 3)
                                        {
                                            winStreakAnimator.gameObject.SetActive(false);
                                        }
                                    })
                                    .OnComplete(() =>
                                    {
                                        if (winCount >= Wellezo.GinRummyPlus.WinStreakModel.WinCountForFire && isEnabled)
                                        {
                                            arrowPivot.DOShakeRotation(2.0f, new Vector3(0f, 0f, 25f), 20, 30.0f, false)
                                                      .SetLoops(-1);
                                            winStreakAnimator.gameObject.SetActive(true);
                                            winStreakAnimator.SetInteger(stateHash, 2);
                                        }
                                    });
        }

        private void AdjustWinStreakVisuals(int winCount, int previousWinCount, bool isWinStreakMeterEnabled)
        {
            // Digits are set first; both locations then take the same arrow path, which branches
            // on location itself.
            SetDigits(winCount);

            switch (location)
            {
                case Location.GAME:
                    SetArrowShakeAndFire(winCount, previousWinCount, isWinStreakMeterEnabled);
                    break;
                case Location.MELD:
                    SetArrowShakeAndFire(winCount, previousWinCount, isWinStreakMeterEnabled);
                    break;
            }
        }

        private void SetDigits(int winAmount)
        {
            // Picks three consecutive sprite indices, each floored and capped so the window stays
            // inside the array. With 10 sprites, 0 wins gives 0,1,2, 5 wins gives 2,3,4 and 20
            // wins gives 7,8,9. Needs at least three sprites.
            firstDigit.sprite = digits[Mathf.Min(Mathf.Max(winAmount - 3, 0), digits.Length - 3)];
            secondDigit.sprite = digits[Mathf.Min(Mathf.Max(winAmount - 2, 1), digits.Length - 2)];
            thirdDigit.sprite = digits[Mathf.Min(Mathf.Max(winAmount - 1, 2), digits.Length - 1)];
        }
        
        private void SetInfoText(string text, float height)
        {
            hasInfoText = true;
            infoText.text = text;
            // Only the height changes, so texts of different lengths fit while the width stays as
            // laid out.
            infoTextTransform.sizeDelta = new Vector2(infoTextTransform.sizeDelta.x, height);
        }
        
        private void ResetDisplay()
        {
            background.sprite = defaultBackground;
            locked.enabled = false;
            arrowPivot.DOKill(false);
            arrowPivot.localEulerAngles = streakAngles[2];
            arrow.sprite = defaultArrow;
            infoTextCanvasGroup.DOKill(false);
            infoTextCanvasGroup.alpha = 0f;
            // Height 50 is the reset size until SetInfoText sets a new one.
            infoTextTransform.sizeDelta = new Vector2(infoTextTransform.sizeDelta.x, 50f);
            hasInfoText = false;
            winStreakAnimator.gameObject.SetActive(false);
        }
        
        public void ToggleInfoTextVisibility()
        {
            // The delayed 10 s fade-out also counts as tweening, so a tap while the tooltip is up
            // hides it in 0.1 s.
            if (DOTween.IsTweening(infoTextCanvasGroup))
            {
                infoTextCanvasGroup.DOKill(false);
                infoTextCanvasGroup.DOFade(0, 0.1f);
            }
            else
            {
                if (hasInfoText)
                {
                    // Finishes any leftover fade so the fade-in starts clean, then queues an
                    // automatic fade-out after 10 s.
                    infoTextCanvasGroup.DOComplete(false);
                    infoTextCanvasGroup.DOFade(1f, 0.25f).OnComplete(() =>
                    {
                        infoTextCanvasGroup.DOFade(0, 0.1f).SetDelay(10f);
                    });
                }
            }
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            // Called by the Unity event system when this object's raycast target is clicked.
            ToggleInfoTextVisibility();
        }
    }
}
