/*
 * Plays the chip-reward effect for a claimed gift. A placeholder moves from the gift's position to
 * its parent's origin while growing; then the chip animation is shown at its original scale and
 * later shrunk away with DOTween. Gifts that are not chips are ignored.
 */
using System.Collections;
using net.fendenor.ginrummy.tournament;
using UnityEngine;
using DG.Tweening;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentGiftAnimator : MonoBehaviour
    {
        [SerializeField]
        private GameObject chipAnimation;

        [SerializeField]
        private Transform chipPlaceholder;

        private const float PlaceholderTweenDuration = 1.0f;

        private Vector3 chipAnimationScale;

        private void Awake()
        {
            // The authored scale is captured once so each run can undo the previous run's shrink
            // to zero.
            chipAnimationScale = chipAnimation.transform.localScale;
        }
        
        public void ShowCoinAnimation(TournamentClaimedGift claimedGift, Vector3 giftPosition) {
            var type = claimedGift.type;
            // Any type other than chips returns without animating; a null type throws here.
            if (type.Equals(TournamentConstants.GiftChips) == false) return;
            StartCoroutine(AnimateCoins(giftPosition));
        }

        private IEnumerator AnimateCoins(Vector3 giftPosition)
        {
            AnimatePlaceholder(giftPosition);
            // The wait equals the placeholder tween length, so the chip animation appears as the
            // placeholder finishes.
            yield return new WaitForSeconds(PlaceholderTweenDuration);
            // Killing tweens on the transform stops a shrink still running from an earlier claim
            // before the scale is reset.
            chipAnimation.transform.DOKill();
            chipAnimation.transform.localScale = chipAnimationScale;
            chipAnimation.SetActive(true);
            yield return new WaitForSeconds(2.5f);
            // Shrinks the animation to zero but leaves it active; the next run restores its
            // scale.
            chipAnimation.transform.DOScale(new Vector3(0, 0, 0), .4f).SetEase(Ease.InBack);
        }

        private void AnimatePlaceholder(Vector3 giftPosition) {
            // The placeholder starts small at the gift position and grows to full size while it
            // moves.
            chipPlaceholder.localScale = new Vector3(0.28f, 0.28f, 0f);
            chipPlaceholder.position = giftPosition;
            chipPlaceholder.gameObject.SetActive(true);
            chipPlaceholder.DOLocalMove(new Vector3(0, 0, 0), PlaceholderTweenDuration);
            chipPlaceholder.DOScale(new Vector3(1.0f, 1.0f, 1.0f), PlaceholderTweenDuration)
                .OnComplete(() => { chipPlaceholder.gameObject.SetActive(false); });
        }
    }
}
