/*
 * Glow effect for a tournament waypoint, built on DOTween. A shine transform spins continuously.
 * Show scales the shine up, fades in the rays and starts both particle emitters. Hide snaps the
 * scale and ray alpha back to invisible and stops the emitters. Awake calls Hide first, so the
 * glow starts hidden.
 */
using DG.Tweening;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class TournamentWaypointGlow : MonoBehaviour
    {
        [SerializeField] private Transform rotatingShine;
        [SerializeField] private SpriteRenderer[] shineRays;
        [SerializeField] private ParticleSystem circleEmitter;
        [SerializeField] private ParticleSystem starEmitter;

        private readonly Vector3 shineScaleOnHide = new Vector3(0f, 0f, 0f);
        private readonly Vector3 shineScaleOnShow = new Vector3(.7f, .7f, 1f);
        private readonly Color shineColorOnHide = new Color(1f, 1f, 1f, 0f);

        private void Awake()
        {
            Hide();
            // Half a turn every 6 seconds with linear easing; -1 loops makes it endless. Hide
            // changes only scale and alpha.
            rotatingShine.DOLocalRotate(new Vector3(0, 0, 180), 6, RotateMode.Fast).SetLoops(-1).SetEase(Ease.Linear);
        }

        public void Hide()
        {
            // Completing pending tweens first keeps an unfinished Show tween from overwriting the
            // hidden values set next.
            rotatingShine.DOComplete();
            rotatingShine.localScale = shineScaleOnHide;
            for (int i = 0; i < shineRays.Length; i++)
            {
                shineRays[i].DOComplete();
                shineRays[i].color = shineColorOnHide;
            }

            circleEmitter.Stop();
            starEmitter.Stop();
        }

        public void Show()
        {
            // The shine scales in over 0.5s and the rays fade in over 0.3s; Show does not complete
            // earlier tweens first.
            rotatingShine.DOScale(shineScaleOnShow, 0.5f);
            for (int i = 0; i < shineRays.Length; i++)
            {
                shineRays[i].DOFade(1, 0.3f);
            }
            circleEmitter.Play();
            starEmitter.Play();
        }
    }
}
