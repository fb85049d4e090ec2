/*
 * A lobby carousel card that shows either guest content with a connect button, or signed-in
 * content with an invite button and friend pictures. The Initialize overload that runs picks the
 * content and the single button that the show and hide tweens act on. One of them must therefore
 * run before the carousel calls InFront or CarouselMoved. Reaching the front pops the button in
 * and starts a looping gift wiggle; any carousel move shrinks the button and kills the wiggle.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy
{
    public class LobbyWildCard : CarouselItem
    {
        private const float POP_DURATION = 0.25f;
        public const int IMAGE_COUNT = 3;

        [SerializeField] private GameObject guestContent;
        [SerializeField] private GameObject userContent;

        [SerializeField]
        private Button connectNow;

        [SerializeField]
        private Button inviteFriends;

        [SerializeField]
        private RawImage[] friendImages;

        [SerializeField]
        private Image fbGiftImage;

        [SerializeField]
        private NewColorManipulator colorManipulator;

        private Button button;
        private LoginType loginType;
        private Sequence giftWiggleSequence;

        public LobbyWildCard() : base()
        {
        }

        public override float Position
        {
            get
            {
                return 0f;
            }

            set
            {
                // Darkens with distance from the front. Lerp clamps value to 0..1, so 0 gives 1,
                // 0.5 gives 0.75, and 1 or more gives 0.5.
                float alpha = Mathf.Lerp(1f, 0.5f, value);
                colorManipulator.SetDarkness(alpha);
            }
        }

        public void Initialize()
        {
            loginType = LoginType.GUEST;

            guestContent.SetActive(true);
            userContent.SetActive(false);

            button = connectNow;

            // Starts at zero scale so the first ShowButton pops it up from nothing.
            button.transform.localScale = GinRummyConstants.VECTOR_ZERO;
        }

        public void Initialize(string[] urls, PictureUtil.RequestUrlDelegate request)
        {
            loginType = LoginType.FACEBOOK;

            userContent.SetActive(true);
            guestContent.SetActive(false);

            button = inviteFriends;

            // Stops at the shorter array: five urls with three images load three pictures, and one
            // url leaves the other images untouched.
            for (int i = 0; i < friendImages.Length && i < urls.Length; i++)
            {
                request(urls[i], friendImages[i], false, true);
            }

            button.transform.localScale = GinRummyConstants.VECTOR_ZERO;
        }

        public override void InFront()
        {
            ShowButton();
            WiggleGift();
        }

        public override void CarouselMoved()
        {
            HideButton();
            if (giftWiggleSequence != null)
                giftWiggleSequence.Kill();
        }

        private void HideButton()
        {
            // Kills any running scale tween first, so a quick show after a hide, or the reverse,
            // doesn't leave two tweens fighting over the scale.
            button.transform.DOKill();
            button.transform.DOScale(0f, POP_DURATION).SetEase(Ease.InBack);
        }

        private void ShowButton()
        {
            button.transform.DOKill();
            button.transform.DOScale(1f, POP_DURATION).SetEase(Ease.OutBack);
        }

        private void WiggleGift()
        {
            // Kills the old loop so repeated InFront calls don't stack wiggles.
            if (giftWiggleSequence != null)
                giftWiggleSequence.Kill();

            RectTransform giftTransform = fbGiftImage.GetComponent<RectTransform>();
            // One cycle hops up 5, rocks to -10, 15, -18 and back to 0 degrees, and drops back. It
            // then runs a two-second scale-to-1 tween, about 3.1 seconds in all, repeated forever.
            giftWiggleSequence = DOTween.Sequence()
                .Append(giftTransform.DOLocalMoveY(5f, 0.05f))
                .Append(giftTransform.DOLocalRotate(new Vector3(0, 0, -10), 0.15f))
                .Append(giftTransform.DOLocalRotate(new Vector3(0, 0, 15), 0.16f))
                .Append(giftTransform.DOLocalRotate(new Vector3(0, 0, -18), 0.17f))
                .Append(giftTransform.DOLocalRotate(new Vector3(0, 0, 0), 0.18f))
                .Append(giftTransform.DOLocalMoveY(0f, 0.4f))
                .Append(giftTransform.DOScale(1f, 2f))
                .SetLoops(-1);
        }
    }
}
