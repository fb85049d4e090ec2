/*
 * Animates a reward popup that counts a currency amount on a floating counter and on the player's
 * profile balance, driving the visuals with DOTween tweens and the timing with coroutines. Each
 * public entry point first resets the profile and counter to a hidden starting state, then starts
 * one coroutine that shows, counts and hides them with fixed waits in between. Start must run
 * before any reset, because it captures the anchored positions that the resets restore. The reward
 * flow treats the user's current chips as already including the gift, while the spend flow treats
 * the balance as not yet reduced. All three flows count through UpdateAmountText.
 */
using DG.Tweening;
using net.fendenor.ginrummy.extensions;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.util;
using strange.extensions.mediation.impl;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace net.fendenor.ginrummy.tournament {
    public class TournamentRewardView : View {
        [SerializeField]
        private Transform profile;
        [SerializeField]
        private Transform counter;
        [SerializeField]
        private TextMeshProUGUI profileAmountText;
        [SerializeField]
        private TextMeshProUGUI counterAmountText;
        [SerializeField]
        private RectTransform profileAmountRectTransform;
        [SerializeField]
        private RectTransform counterAmountRectTransform;
        [SerializeField]
        private RawImage picture;
        [SerializeField]
        private RectTransform tournamentStartPosition;
        [Header ("Currency")]
        [SerializeField]
        private Image currency;
        [SerializeField]
        private Sprite currencyGem;
        [SerializeField]
        private Sprite currencyChip;
        [Header ("Ribbons")]
        [SerializeField]
        private Image ribbon;
        [SerializeField]
        private Sprite youWinRibbon;
        [SerializeField]
        private Sprite goodLuckRibbon;
        [SerializeField]
        private Sprite congratulationsRibbon;
        [SerializeField]
        private GameObject luckyVegasCrown;
        /// <summary>
        /// Used for both the scale-in and the scale-out of the profile, so the two always take the
        /// same time.
        /// </summary>
        private const float ScaleTweenDuration = 1f;
        /// <summary>
        /// Both positions are captured in Start and restored by the resets; until Start runs they
        /// hold Vector3.zero.
        /// </summary>
        private Vector3 initialCounterAmountPosition;
        private Vector3 initialProfilePosition;
        [Inject]
        public PictureUtil PictureUtil { get; set; }
        [Inject]
        public UserModel UserModel { get; set; }
        [Inject]
        public TournamentModel TournamentModel { get; set; }
        protected override void Start () {
            base.Start ();
            initialProfilePosition = profile.GetComponent<RectTransform> ().anchoredPosition;
            initialCounterAmountPosition = counterAmountRectTransform.anchoredPosition;
            PictureUtil.RequestUserProfilePicture (UserModel.user, picture);
        }
        /// <summary>
        /// Reward flow; see AnimationCoroutine for the sequence.
        /// </summary>
        public void Show (TournamentRewardModel rewardModel) {
            ResetView ();
            StartCoroutine (AnimationCoroutine (rewardModel));
        }
        public void ShowCounterOnly (long amount, float countDuration, float delayBeforeClose) {
            ResetView ();
            StartCoroutine (CounterOnlyCoroutine (amount, countDuration, delayBeforeClose));
        }
        public void ShowCurrencySpent (long amount, Currency type) {
            ResetView ();
            StartCoroutine (Decrease (amount, type));
        }
        /// <summary>
        /// The starting amount is read from the user's current balance, so this expects the spend
        /// not to be applied yet: 5000 chips and an amount of 1000 count the profile from 5000 down
        /// to 4000 over 2 seconds. For a type other than Chip or Gem both amounts stay 0 and the
        /// currency sprite is left unchanged.
        /// </summary>
        IEnumerator Decrease (long amount, Currency type) {
            long amountBefore = 0;
            long amountAfter = 0;
            if (type == Currency.Chip) {
                amountBefore = UserModel.user.chips;
                amountAfter = amountBefore - amount;
                currency.sprite = currencyChip;
            } else if (type == Currency.Gem) {
                amountBefore = UserModel.user.gems;
                amountAfter = amountBefore - amount;
                currency.sprite = currencyGem;
            }
            profileAmountText.text = amountBefore.ToChipFormat ();
            ribbon.sprite = goodLuckRibbon;
            ShowProfile ();
            yield return new WaitForSeconds (1f);
            counterAmountText.text = (-1 * amount).ToChipFormat ();
            ShowCounter ();
            counterAmountText.fontSize = 70;
            // This runs after ShowCounter has reset the counter, and it moves the counter to a
            // world position just below the profile amount.
            counterAmountRectTransform.position = profileAmountRectTransform.position + new Vector3 (0, -0.3f, 0);
            yield return new WaitForSeconds (0.4f);
            // The 0.4 second wait matches ShowCounter's 0.4 second fade-in. The fade-out and the
            // 100 unit drop then run alongside the 2 second count.
            counterAmountText.DOFade (0, 1.7f).SetEase (Ease.InCirc);
            counterAmountRectTransform.DOBlendableLocalMoveBy (new Vector3 (0, -100, 0), 1.2f);
            yield return UpdateAmountText (profileAmountText, amountBefore, amountAfter, 2f);
            yield return new WaitForSeconds (0.4f);
            // The profile slides toward the tournament start point for 1 second while HideProfile
            // shrinks it over the same duration.
            profile.DOLocalMove (tournamentStartPosition.localPosition, 1);
            HideCounter ();
            HideProfile ();
        }
        /// <summary>
        /// The count runs as a separate coroutine, so the counter starts hiding after
        /// delayBeforeClose whether or not the count has finished.
        /// </summary>
        private IEnumerator CounterOnlyCoroutine (long amount, float countDuration, float delayBeforeClose) {
            ShowCounter ();
            StartCoroutine (UpdateAmountText (counterAmountText, 0, amount, countDuration));
            yield return new WaitForSeconds (delayBeforeClose);
            HideCounter ();
        }
        /// <summary>
        /// When the reward has no chips, the flow only sets the ribbon and shows nothing. Otherwise
        /// the before amount is the current balance minus the gift: 12000 chips with a 2000 gift
        /// count the profile from 10000 up to 12000.
        /// </summary>
        private IEnumerator AnimationCoroutine (TournamentRewardModel rewardModel) {
            ribbon.sprite = TournamentModel.IsPlayerTournamentWon ? youWinRibbon : congratulationsRibbon;
            if (rewardModel.HasChips) {
                long rewardChipAmount = rewardModel.Gift.chips;
                long chipAmountAfterReward = UserModel.user.chips;
                long chipAmountBeforeReward = chipAmountAfterReward - rewardChipAmount;
                ShowCounter ();
                StartCoroutine (UpdateAmountText (counterAmountText, 0, rewardModel.Gift.chips, rewardModel.CounterAmountChangeDuration));
                yield return new WaitForSeconds (rewardModel.CounterAmountChangeDuration + rewardModel.DelayAfterCounterAmountChange);
                // Shows the balance without the gift before the profile scales in, so that the
                // later count starts from the same figure.
                profileAmountText.text = (UserModel.user.chips - rewardModel.Gift.chips).ToChipFormat ();
                ShowProfile ();
                yield return new WaitForSeconds (1);
                // The counter flies to the height of the profile amount over 1 second. The "+" is
                // prepended to the text already on the counter, which is the final gift amount.
                // HideCounter's 1 second fade starts at the same moment, so the counter fades
                // while it moves.
                counterAmountRectTransform.DOMoveY (profileAmountRectTransform.position.y, 1).OnStart (() => { counterAmountText.text = "+" + counterAmountText.text; });
                HideCounter ();
                StartCoroutine (UpdateAmountText (profileAmountText, chipAmountBeforeReward, chipAmountAfterReward, rewardModel.ProfileAmountChangeDuration));
                yield return new WaitForSeconds (rewardModel.ProfileAmountChangeDuration);
                // The crown appears only when the tournament was won; ResetProfile hides it again
                // on the next show.
                if (TournamentModel.IsPlayerTournamentWon) {
                    AnimateCrown ();
                }
                yield return new WaitForSeconds (rewardModel.DelayAfterProfileAmountChange);
                HideProfile ();
                yield return new WaitForSeconds (1f);
            }
        }
        /// <summary>
        /// Resetting first means every fade-in starts from alpha 0 at the initial position and at
        /// font size 90.
        /// </summary>
        private void ShowCounter () {
            ResetCounter ();
            counter.gameObject.SetActive (true);
            counterAmountText.DOFade (1f, 0.4f).SetEase (Ease.InExpo);
        }
        private void ResetCounter () {
            counterAmountText.fontSize = 90;
            counterAmountRectTransform.anchoredPosition = initialCounterAmountPosition;
            counterAmountText.color = new Color (1, 1, 1, 0);
        }
        private void HideCounter () {
            // The counter is deactivated only once the fade completes, so the fade stays visible.
            counterAmountText.DOFade (0f, 1f).SetEase (Ease.InExpo).OnComplete (() => { counter.gameObject.SetActive (false); });
        }
        private void ShowProfile () {
            profile.gameObject.SetActive (true);
            profile.DOScale (GinRummyConstants.VECTOR_ONE, ScaleTweenDuration).SetEase (Ease.OutBack);
        }
        private void ResetProfile () {
            profile.GetComponent<RectTransform> ().anchoredPosition = initialProfilePosition;
            // A zero scale hides the profile; ShowProfile scales it back to one with an OutBack
            // overshoot.
            profile.localScale = GinRummyConstants.VECTOR_ZERO;
            luckyVegasCrown.SetActive (false);
        }
        private void HideProfile () {
            profile.DOScale (GinRummyConstants.VECTOR_ZERO, ScaleTweenDuration).SetEase (Ease.InBack).OnComplete (() => { profile.gameObject.SetActive (false); });
        }
        private void ResetView () {
            ResetProfile ();
            ResetCounter ();
            // This is the default ribbon. Decrease replaces it with the good luck ribbon and
            // AnimationCoroutine picks won or congratulations, while the counter-only flow keeps
            // it.
            ribbon.sprite = congratulationsRibbon;
        }
        private void AnimateCrown () {
            luckyVegasCrown.SetActive (true);
        }
        /// <summary>
        /// Interpolates linearly on elapsed frame time, clamped to the end value. Going from 0 to
        /// 1000 over 2 seconds shows 250 after 0.5 seconds. The interpolated float is truncated to
        /// long. A zero or negative duration skips the loop, and the final line then sets the exact
        /// end value in ToChipFormat.
        /// </summary>
        private IEnumerator UpdateAmountText (TextMeshProUGUI textMesh, long beforeAmount, long afterAmount, float duration) {
            textMesh.text = beforeAmount.ToChipFormat ();
            var currentDuration = 0f;
            while (currentDuration < duration && duration > 0) {
                currentDuration += Time.deltaTime;
                var ratio = Mathf.Clamp01 (currentDuration / duration);
                var currentValue = Mathf.Lerp (beforeAmount, afterAmount, ratio);
                textMesh.text = TextUtil.GetFormattedChipString ((long)currentValue, ",", false, true, true, true);
                yield return null;
            }
            textMesh.text = afterAmount.ToChipFormat ();
        }
    }
}
