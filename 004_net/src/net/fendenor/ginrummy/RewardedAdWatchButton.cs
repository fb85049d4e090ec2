/*
 * Animates a rewarded-ad button that offers free gems or coins. SetAmount or SetInfo picks which
 * text group alternates with the video icon and restarts one endless DOTween sequence. In it the
 * icon fades out, the chosen group fades in, holds and fades out, then the icon returns, jumps and
 * wobbles before the cycle repeats. A separate heartbeat loop pulses the button's scale until
 * StopHeartbeat kills it.
 */
using DG.Tweening;
using net.fendenor.gaminglib.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class RewardedAdWatchButton : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup iconGroup;

        [SerializeField]
        private CanvasGroup amountGroup;

        [SerializeField]
        private CanvasGroup infoGroup;

        [SerializeField]
        private TextMeshProUGUI headerText;

        [SerializeField]
        private TextMeshProUGUI amountText;

        [SerializeField]
        private TextMeshProUGUI infoText;

        [SerializeField]
        private RectTransform videoIconRT;

        [SerializeField]
        private RectTransform videoIconTopRT;

        [SerializeField]
        private RectTransform rewardIconRT;

        [SerializeField]
        private Image rewardIcon;

        [SerializeField]
        private Sprite gemSprite;

        [SerializeField]
        private Sprite coinSprite;

        /// <summary>
        /// The gem icon is 37 × 32, wider than the 32 × 32 coin icon.
        /// </summary>
        private readonly Vector2 gemSize = new Vector2(37f, 32f);

        private readonly Vector2 coinSize = new Vector2(32f, 32f);

        /// <summary>
        /// Group shown in the text phase of the loop: amountGroup after SetAmount, infoGroup after
        /// SetInfo; it must be set before StartTextAnimation runs.
        /// </summary>
        private CanvasGroup activeGroup2;

        private Sequence textSequence;

        private Sequence heartbeatSequence;

        public void SetAmount(long amount, bool isGem)
        {
            rewardIcon.sprite = isGem ? gemSprite : coinSprite;
            rewardIconRT.sizeDelta = isGem ? gemSize : coinSize;
            headerText.text = isGem ? "EARN FREE GEMS" : "EARN FREE COINS";
            amountText.text = $"{TextUtil.GetFormattedChipString(amount)}";
            activeGroup2 = amountGroup;
            StartTextAnimation();
        }

        public void SetInfo(string infoMessage)
        {
            infoText.text = infoMessage;
            activeGroup2 = infoGroup;
            StartTextAnimation();
        }

        public void StartHeartbeat()
        {
            // Kills any earlier pulse so that calling this twice does not stack two scale tweens.
            if (heartbeatSequence != null)
            {
                heartbeatSequence.Kill();
            }
            // Scales to 1.05 in 0.5 s and back forever (loops -1, yoyo), one full pulse per
            // second.
            heartbeatSequence = DOTween.Sequence().Append(gameObject.transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.5f)).SetLoops(-1, LoopType.Yoyo);
        }

        public void StopHeartbeat()
        {
            if (heartbeatSequence == null)
            {
                return;
            }
            heartbeatSequence.Kill();
            // Kill leaves the scale wherever the pulse was, so it is reset to 1 by hand.
            gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        private void StartTextAnimation()
        {
            // Replaces the running loop, so calling SetAmount and then SetInfo switches groups
            // without two loops fading the icon.
            if (textSequence != null)
            {
                textSequence.Kill();
            }

            // Zero-duration fades set the starting state at once: icon visible, text group hidden.
            iconGroup.DOFade(1, 0);
            activeGroup2.DOFade(0, 0);

            // One cycle lasts 9.35 s: four 0.3 s fades (1.2 s), a 3 s hold, the 0.55 s jump, the
            // 1.6 s knock and a final 3 s pause; SetLoops(-1) repeats it until killed.
            textSequence = DOTween.Sequence()
                .Append(iconGroup.DOFade(0, 0.3f)) // out
                .Append(activeGroup2.DOFade(1, 0.3f))
                .AppendInterval(3)
                .Append(activeGroup2.DOFade(0, 0.3f)) // out
                .Append(iconGroup.DOFade(1, 0.3f))
                .Append(GetIconJumpSequence())
                .Append(GetIconKnockSequence())
                .AppendInterval(3)
                .SetLoops(-1);
        }

        private Sequence GetIconKnockSequence()
        {
            // Tilts the top of the video icon to -10°, back to -2°, to -10° again and upright, 1.6
            // s in total; OnComplete forces the angle back to exactly 0.
            return DOTween.Sequence()
                .Append(videoIconTopRT.DOLocalRotate(new Vector3(0, 0, -10), 0.45f, RotateMode.Fast)).SetEase(Ease.InSine)
                .Append(videoIconTopRT.DOLocalRotate(new Vector3(0, 0, -2), 0.4f, RotateMode.Fast)).SetEase(Ease.OutSine)
                .Append(videoIconTopRT.DOLocalRotate(new Vector3(0, 0, -10), 0.4f, RotateMode.Fast)).SetEase(Ease.InSine)
                .Append(videoIconTopRT.DOLocalRotate(new Vector3(0, 0, 0), 0.35f, RotateMode.Fast)).SetEase(Ease.OutQuad)
                .OnComplete(() => { videoIconTopRT.localEulerAngles = new Vector3(0, 0, 0); });
        }

        private Sequence GetIconJumpSequence()
        {
            // Captured when StartTextAnimation builds the sequence, so each jump returns to these
            // heights: up 30 in 0.2 s, then bouncing back in 0.35 s, with Join moving both parts
            // together.
            float iconPosY = videoIconRT.anchoredPosition.y;
            float iconTopPosY = videoIconTopRT.anchoredPosition.y;

            return DOTween.Sequence()
                .Append(videoIconRT.DOLocalMoveY(iconPosY + 30, 0.2f).SetEase(Ease.OutCubic))
                .Join(videoIconTopRT.DOLocalMoveY(iconTopPosY + 30, 0.2f).SetEase(Ease.OutCubic))
                .Append(videoIconRT.DOLocalMoveY(iconPosY, 0.35f).SetEase(Ease.OutBounce))
                .Join(videoIconTopRT.DOLocalMoveY(iconTopPosY, 0.35f).SetEase(Ease.OutBounce))
                .OnComplete(() =>
                {
                    // Restores the exact starting heights once the bounce ends.
                    videoIconRT.anchoredPosition = new Vector2(videoIconRT.anchoredPosition.x, iconPosY);
                    videoIconTopRT.anchoredPosition = new Vector2(videoIconTopRT.anchoredPosition.x, iconTopPosY);
                });
        }
    }
}
