/*
 * Plays the win popup after a wheel spin. Present stores the chip totals from before and after,
 * plus the finish callback. It loads the avatar, fills the balance and reward texts and calls
 * Animate. Animate hides every piece and runs one CoroutineChain: avatar, crown, banner with coins
 * and sunshine, a 0.5-second delay, and the reward text moving onto the balance with the fireworks
 * added through Parallel. It ends with a two-second count-up of the balance, another delay, and
 * then the callback. Music started there is stopped in OnDestroy.
 */
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.wheeloffortune
{
    public class WheelOfFortuneWin : View
    {
        private const string rewardFormat = "+ {0}";

        [Inject]
        public IAudioManager audioManager { get; set; }

        [SerializeField] private PlayerAvatar playerAvatar = null;
        [SerializeField] private Image sunshine = null;
        [SerializeField] private Image crown = null;
        [SerializeField] private TextMeshProUGUI coinText = null;
        [SerializeField] private TextMeshProUGUI rewardCoinText = null;
        [SerializeField] private RectTransform bannerMask = null;
        [SerializeField] private RectTransform coins = null;
        [SerializeField] private ParticleSystem[] fireworkParticles = null;

        private long beforeChips;
        private long currentChips;

        /// <summary>
        /// Formatting flag for both balance texts, true above 100,000,000 chips; the reward text
        /// always passes true.
        /// </summary>
        private bool UseM
        {
            get { return currentChips > 100000000; }
        }

        public delegate void WinFinishedDelegate();
        private WinFinishedDelegate winFinishedDelegate;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stops the music Animate started, so it doesn't outlive the popup.
            audioManager.StopMusic("Win Popup Music");
        }

        public void Present(long userId, long beforeChip, long currentChip, WinFinishedDelegate finishedDelegate)
        {
            this.winFinishedDelegate = finishedDelegate;

            beforeChips = beforeChip;
            currentChips = currentChip;

            playerAvatar.LoadImage(userId);
            coinText.text = TextUtil.GetFormattedChipString(beforeChips, ",", false, UseM, true);
            // Shows the gain: going from 5000 to 7500 chips it reads "+ " followed by 2500,
            // formatted.
            rewardCoinText.text = string.Format(rewardFormat, TextUtil.GetFormattedChipString(currentChip - beforeChip, ",", false, true, true));
            // Hidden until RevealRewardCoin.
            rewardCoinText.gameObject.SetActive(false);
            this.gameObject.SetActive(true);

            Animate();
        }

        private IEnumerator ShowAvatar()
        {
            playerAvatar.gameObject.SetActive(true);
            var appear = new PeakCoroutine((float t) => {

                // At t = 0.5 the ease gives 0.75, so the scale is 1.5 and the alpha 0.75.
                t = EaseOut(t, 2f);
                playerAvatar.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * 2, t);
                playerAvatar.SetColor(ViewUtil.GetColorWithAlpha(Color.white, t));
            });

            yield return ViewUtil.BaseCoroutine(appear, 0.4f);
        }

        private IEnumerator ShowCrown()
        {
            audioManager.PlaySfx("Win popup crown", true);
            crown.gameObject.SetActive(true);
            var appear = new PeakCoroutine((float t) => {

                // Squaring t makes the crown shrink from 10x to 2x slowly at first while it fades
                // in.
                t = Mathf.Pow(t, 2);
                crown.transform.localScale = Vector3.Lerp(Vector3.one * 10, Vector3.one * 2, t);
                crown.color = ViewUtil.GetColorWithAlpha(Color.white, t);
            });

            yield return ViewUtil.BaseCoroutine(appear, 0.4f);
        }

        private IEnumerator RevealBannerCoinsSunshine()
        {
            bannerMask.gameObject.SetActive(true);
            coins.gameObject.SetActive(true);
            sunshine.gameObject.SetActive(true);

            // sizeDelta returns a copy, so the width is set on the copy and written back each
            // step, going from 0 to 600.
            var sizeDelta = bannerMask.sizeDelta;
            var reveal = new PeakCoroutine((float t) => {

                sizeDelta.x = Mathf.Lerp(0f, 600f, t);
                bannerMask.sizeDelta = sizeDelta;
                sunshine.color = ViewUtil.GetColorWithAlpha(Color.white, t);
                coins.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
            });

            yield return ViewUtil.BaseCoroutine(reveal, 0.5f);
        }

        private float EaseOut(float t, float pow)
        {
            // Computes 1 - (t - 1)^pow, clamped to 0..1; it rises fast and slows toward 1.
            return Mathf.Clamp01(-Mathf.Pow(t - 1f, pow) + 1f);
        }

        private void Animate()
        {
            audioManager.PlayMusic("Win Popup Music");
            playerAvatar.gameObject.SetActive(false);
            sunshine.gameObject.SetActive(false);
            crown.gameObject.SetActive(false);
            bannerMask.gameObject.SetActive(false);
            coins.gameObject.SetActive(false);

            // Null-checked so Present works without a callback.
            Action finished = () => {
                if (null != winFinishedDelegate)
                {
                    winFinishedDelegate();
                }
            };

            CoroutineChain.StartChain(StartCoroutine)
                .Add(ShowAvatar())
                .Add(ShowCrown())
                .Add(RevealBannerCoinsSunshine())
                .Delay(0.5f)
                .Add(RevealRewardCoin())
                .Parallel(FireworkAnimation())
                .Add(CountUp())
                .Delay(0.5f)
                .Add(finished)
                .Start();
        }

        private IEnumerator CountUp()
        {
            float currentDuration = 0f;
            float duration = 2f;
            int frameSkip = 0;
            // Read once so the format can't switch mid-count.
            bool useM = UseM;
            while (currentDuration < duration)
            {
                currentDuration += Time.deltaTime;
                frameSkip++;

                // The text is rebuilt only on every second frame.
                if (frameSkip % 2 == 0)
                {
                    float ratio = Mathf.Clamp(currentDuration / duration, 0f, 1f);
                    float current = Mathf.Lerp(beforeChips, currentChips, ratio);
                    coinText.text = TextUtil.GetFormattedChipString((long)current, ",", false, useM, true);
                }

                yield return null;
            }

            // The loop may end on a skipped frame, and a float can't hold large totals exactly, so
            // the exact final value is written here.
            coinText.text = TextUtil.GetFormattedChipString(currentChips, ",", false, useM, true);
        }

        private IEnumerator FireworkAnimation()
        {
            WaitForSeconds delay = new WaitForSeconds(0.2f);
            int fireworkCount = fireworkParticles.Length;

            // Plays 2n-1 bursts out and back: with 4 systems the indexes are 0,1,2,3,2,1,0; one
            // system plays once, and none plays nothing.
            for (int i = 0; i < fireworkCount * 2 - 1; i++)
            {
                audioManager.PlaySfx("Firework", true);
                int index = i < fireworkCount ? i : fireworkCount - 2 - (i % fireworkCount);
                fireworkParticles[index].Play();

                yield return delay;

                // The sizzle plays once, after the second burst's delay.
                if(i == 1)
                {
                    audioManager.PlaySfx("Firework sizzle", true);
                }
            }
        }

        private IEnumerator RevealRewardCoin()
        {
            rewardCoinText.gameObject.SetActive(true);
            AnimationCurve smoothStep = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            yield return ViewUtil.FadeCoroutine(rewardCoinText.gameObject, 0f, 1f, 0.2f);
            // Fades in over 0.2 s, then moves onto the balance text over 1 s; the fade-out and
            // shrink are started without waiting, so the chain moves on while they run.
            yield return ViewUtil.MoveCoroutine(rewardCoinText.rectTransform, coinText.rectTransform.anchoredPosition, 1f, smoothStep);
            StartCoroutine(ViewUtil.FadeCoroutine(rewardCoinText.gameObject, 1f, 0f, 0.3f));
            StartCoroutine(ViewUtil.ScaleCoroutine(rewardCoinText.gameObject, GinRummyConstants.VECTOR_ONE, GinRummyConstants.VECTOR_ZERO, 0.3f));
        }
    }
}
