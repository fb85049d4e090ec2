/*
 * Flies heart images from the screen centre onto the world-space heart sprites being refilled, and
 * plays a refill sound first. Each target position is converted with the main camera to viewport
 * coordinates, which are used directly as the image's anchorMin and anchorMax. Each image is
 * enlarged and held above centre, then shrunk onto its target. The callback is invoked with the
 * heart's index as each one lands. Images are shown at the start and hidden on arrival, so they
 * can be reused by the next call.
 */
using System;
using DG.Tweening;
using net.fendenor.gaminglib.audio;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy.tournament {
    public class TournamentBuyHeartAnimations : View {
        [SerializeField] private RectTransform singleHeartImage;
        [SerializeField] private RectTransform[] tripleHeartImages;
        
        [Inject] public IAudioManager AudioManager { get; set; }
        
        public void AnimateSingleHeart(SpriteRenderer target, Action<int> animationCompleted) {
            AudioManager.PlaySfx("Tournament Refill One", true);

            // Viewport points run from 0 to 1 across the screen, matching normalized anchor
            // values; z is dropped when the point is passed as a Vector2 anchor.
            Vector3 heartPosition = GinCamera.MainCamera.WorldToViewportPoint(target.transform.position);
            Vector2 referancePoint = new Vector2(0.5f, 0.5f);
           
            
            // Resets scale to 0.88 and anchors to the centre (0.5, 0.5), so a repeat call starts
            // from the same place.
            singleHeartImage.localScale = new Vector3(0.88f,0.88f,0.88f);
            singleHeartImage.anchorMin = referancePoint;
            singleHeartImage.anchorMax = referancePoint;
            singleHeartImage.gameObject.SetActive(true);
            // After 0.4 seconds the heart grows to 2 and rises 0.16 of the screen height, holds
            // for 0.65 seconds, then shrinks to 0.26 over 0.4 seconds while moving onto the
            // target, about 1.85 seconds in all.
            DOTween.Sequence().AppendInterval(0.4f)
                   .Append(singleHeartImage.DOScale(2, 0.35f))
                   .Join(singleHeartImage.DOAnchorMin(referancePoint + new Vector2(0,0.16f), 0.4f))
                   .Join(singleHeartImage.DOAnchorMax(referancePoint + new Vector2(0,0.16f), 0.4f))
                   .AppendInterval(0.65f)
                   .Append(singleHeartImage.DOScale(0.26f, 0.4f))
                   .Join(singleHeartImage.DOAnchorMin(heartPosition, 0.4f))
                   .Join(singleHeartImage.DOAnchorMax(heartPosition, 0.4f))
                   .AppendCallback(() => {
                       singleHeartImage.gameObject.SetActive(false);
                   })
                   .AppendCallback(() => {
                       // Runs after the image is hidden and always passes index 0, the same index
                       // the triple version reports for its first heart.
                       animationCompleted.Invoke(0);
                   });
        }

        /// <summary>
        /// Reads exactly three targets and three tripleHeartImages; fewer of either throws an index
        /// error before any animation starts.
        /// </summary>
        public void AnimateTripleHearts(SpriteRenderer[] targets, Action<int> animationCompleted) {
            AudioManager.PlaySfx("Tournament Refill All", true);

            Vector3 heartPosOne = GinCamera.MainCamera.WorldToViewportPoint(targets[0].transform.position);
            Vector3 heartPosTwo = GinCamera.MainCamera.WorldToViewportPoint(targets[1].transform.position);
            Vector3 heartPosThree = GinCamera.MainCamera.WorldToViewportPoint(targets[2].transform.position);
            Vector2 referancePoint = new Vector2(0.5f, 0.5f);
        
            // All three images are reset to the centre at scale 0.88 and shown together before the
            // sequence starts.
            for (int i = 0; i < 3; i++) {
                tripleHeartImages[i].localScale = new Vector3(0.88f, 0.88f, 0.88f);
                tripleHeartImages[i].anchorMin = referancePoint;
                tripleHeartImages[i].anchorMax = referancePoint;
                tripleHeartImages[i].gameObject.SetActive(true);
            }

            // After 0.4 seconds, all three hearts grow to 2 and rise together. After a 0.04-second
            // pause they squash and stretch: Y goes to 3, then Y 1.65 with X 3.78, then they
            // return to a uniform 2. In that last step they spread to -0.24, 0 and +0.24 of the
            // screen width from centre. After a 0.65-second hold, they land one after another on
            // targets 0, 1 and 2. Each later landing is shorter than the one before. Each landing
            // hides its image and then invokes the callback with 0, 1 and 2 in turn.
            DOTween.Sequence().AppendInterval(0.4f)
                   .Append(tripleHeartImages[0].DOScale(2, 0.3f))
                   .Join(tripleHeartImages[0].DOAnchorMin(referancePoint + new Vector2(0, 0.16f), 0.3f))
                   .Join(tripleHeartImages[0].DOAnchorMax(referancePoint + new Vector2(0, 0.16f), 0.3f))
                   .Join(tripleHeartImages[1].DOScale(2, 0.3f))
                   .Join(tripleHeartImages[1].DOAnchorMin(referancePoint + new Vector2(0, 0.16f), 0.3f))
                   .Join(tripleHeartImages[1].DOAnchorMax(referancePoint + new Vector2(0, 0.16f), 0.3f))
                   .Join(tripleHeartImages[2].DOScale(2, 0.3f))
                   .Join(tripleHeartImages[2].DOAnchorMin(referancePoint + new Vector2(0, 0.16f), 0.3f))
                   .Join(tripleHeartImages[2].DOAnchorMax(referancePoint + new Vector2(0, 0.16f), 0.3f))
                   .AppendInterval(0.04f)
                   .Append(tripleHeartImages[0].DOScaleY(3, 0.2f))
                   .Join(tripleHeartImages[1].DOScaleY(3, 0.2f))
                   .Join(tripleHeartImages[2].DOScaleY(3, 0.2f))
                   .Append(tripleHeartImages[0].DOScaleY(1.65f, 0.3f))
                   .Join(tripleHeartImages[1].DOScaleY(1.65f, 0.3f))
                   .Join(tripleHeartImages[2].DOScaleY(1.65f, 0.3f))
                   .Join(tripleHeartImages[0].DOScaleX(3.78f, 0.3f))
                   .Join(tripleHeartImages[1].DOScaleX(3.78f, 0.3f))
                   .Join(tripleHeartImages[2].DOScaleX(3.78f, 0.3f))
                   .Append(tripleHeartImages[0].DOScale(2, 0.5f))
                   .Join(tripleHeartImages[1].DOScale(2, 0.5f))
                   .Join(tripleHeartImages[2].DOScale(2, 0.5f))
                   .Join(tripleHeartImages[0].DOAnchorMin(referancePoint + new Vector2(-0.24f, 0.16f), 0.5f))
                   .Join(tripleHeartImages[0].DOAnchorMax(referancePoint + new Vector2(-0.24f, 0.16f), 0.5f))
                   .Join(tripleHeartImages[1].DOAnchorMin(referancePoint + new Vector2(0, 0.16f), 0.5f))
                   .Join(tripleHeartImages[1].DOAnchorMax(referancePoint + new Vector2(0, 0.16f), 0.5f))
                   .Join(tripleHeartImages[2].DOAnchorMin(referancePoint + new Vector2(0.24f, 0.16f), 0.5f))
                   .Join(tripleHeartImages[2].DOAnchorMax(referancePoint + new Vector2(0.24f, 0.16f), 0.5f))
                   .AppendInterval(0.65f)
                   .Append(tripleHeartImages[0].DOScale(0.26f, 0.4f))
                   .Join(tripleHeartImages[0].DOAnchorMin(heartPosOne, 0.4f))
                   .Join(tripleHeartImages[0].DOAnchorMax(heartPosOne, 0.4f))
                   .AppendCallback(() => { tripleHeartImages[0].gameObject.SetActive(false); })
                   .AppendCallback(() => { animationCompleted.Invoke(0); })
                   .Append(tripleHeartImages[1].DOScale(0.26f, 0.3f))
                   .Join(tripleHeartImages[1].DOAnchorMin(heartPosTwo, 0.24f))
                   .Join(tripleHeartImages[1].DOAnchorMax(heartPosTwo, 0.24f))
                   .AppendCallback(() => { tripleHeartImages[1].gameObject.SetActive(false); })
                   .AppendCallback(() => { animationCompleted.Invoke(1); })
                   .Append(tripleHeartImages[2].DOScale(0.26f, 0.2f))
                   .Join(tripleHeartImages[2].DOAnchorMin(heartPosThree, 0.15f))
                   .Join(tripleHeartImages[2].DOAnchorMax(heartPosThree, 0.15f))
                   .AppendCallback(() => { tripleHeartImages[2].gameObject.SetActive(false); })
                   .AppendCallback(() => { animationCompleted.Invoke(2); });
        }
    }
}
