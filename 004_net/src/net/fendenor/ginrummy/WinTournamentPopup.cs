/*
 * Shows a tournament win popup driven by the base countdown. Initialize hides the avatar, crown,
 * banner and text container, sets the info text and starts the countdown. Activation starts the
 * win music and reveals these parts in a chained sequence. On deactivation the popup moves toward
 * the screen position of Target, if one is set, while the closing animation runs, and then reports
 * itself dismissed.
 */
using System.Collections;
using DG.Tweening;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class WinTournamentPopup : Popup
    {
        [Inject]
        public UserModel userModel { get; set; }

        /// <summary>
        /// Optional object the popup moves toward when closing; if it is unset, the popup closes in
        /// place.
        /// </summary>
        public GameObject Target
        {
            get { return target; }
            set { target = value; }
        }

        private GameObject target;
        /// <summary>
        /// Restored on each activation, which undoes any move left by DeactivateAnimation.
        /// </summary>
        private readonly Vector3 _defaultPosition = new Vector3(0.0f, 0.0f, 0.0f);

        [SerializeField]
        private PlayerAvatar playerAvatar;

        [SerializeField]
        private Image sunshine;

        [SerializeField]
        private Image crown;

        [SerializeField]
        private Mask bannerMask;

        [SerializeField]
        private RectTransform textContainerRectTransform;

        [SerializeField]
        private TextMeshProUGUI infoText;

        public void Initialize(bool isOpponentLeft, float timeout)
        {
            this.timeout = timeout;
            // The scale ratio is fixed at 1 and later passed to ClosingAnimation.
            screenSizeScaleRatio = 1f;

            playerAvatar.gameObject.SetActive(false);
            sunshine.gameObject.SetActive(false);
            crown.gameObject.SetActive(false);
            bannerMask.gameObject.SetActive(false);
            textContainerRectTransform.gameObject.SetActive(false);
            SetInfoText(isOpponentLeft);
            StartTimeout();
        }

        private void SetInfoText(bool isOpponentLeft)
        {
            // A message appears only when the opponent left. Otherwise the container is sized to
            // zero and the text is cleared, so the reveal scales up an empty container.
            if (isOpponentLeft)
            {
                textContainerRectTransform.sizeDelta = new Vector2(575f, 115.0f);
                infoText.text = "OPPONENT SURRENDERED DUE TO\nYOUR SPECTACULAR GIN RUMMY SKILLS";
            }
            else
            {
                textContainerRectTransform.sizeDelta = new Vector2(0.0f, 0.0f);
                infoText.text = string.Empty;
            }
        }

        protected override void OnActivate()
        {
            transform.localPosition = _defaultPosition;
            playerAvatar.LoadImage(userModel.user.uid);
        }

        protected override IEnumerator ActivateAnimation()
        {
            // The music starts before the chain, and scale is reset to one so the steps animate at
            // full size.
            audioManager.PlayMusic("Win Popup Music");
            transform.localScale = Vector3.one;
            yield return new CoroutineChain(StartCoroutine) + 0.25f +
                         ShowAvatar() +
                         ShowCrown() +
                         RevealBannerTextSunshine();
        }

        private IEnumerator ShowAvatar()
        {
            playerAvatar.gameObject.SetActive(true);
            PeakCoroutine appear = new PeakCoroutine(delegate(float t)
            {
                // 1-(t-1)^2: t = 0.5 gives scale 1.5 on the way to 2, with alpha 0.75.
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
            PeakCoroutine appear = new PeakCoroutine(delegate(float t)
            {
                // Squared progress: at t = 0.5 the crown is at scale 8 on its way from 10 to 2,
                // with alpha 0.25.
                t = Mathf.Pow(t, 2f);
                crown.transform.localScale = Vector3.Lerp(Vector3.one * 10, Vector3.one * 2, t);
                crown.color = ViewUtil.GetColorWithAlpha(Color.white, t);
            });
            yield return ViewUtil.BaseCoroutine(appear, 0.4f);
        }

        private IEnumerator RevealBannerTextSunshine()
        {
            bannerMask.gameObject.SetActive(true);
            textContainerRectTransform.gameObject.SetActive(true);
            sunshine.gameObject.SetActive(true);

            // Only the mask width animates, from 0 to 600, and the height copied here is kept; the
            // text container scales from zero to one alongside it.
            Vector2 sizeDelta = bannerMask.rectTransform.sizeDelta;
            PeakCoroutine reveal = new PeakCoroutine(delegate(float t)
            {
                sizeDelta.x = Mathf.Lerp(0f, 600f, t);
                bannerMask.rectTransform.sizeDelta = sizeDelta;
                sunshine.color = ViewUtil.GetColorWithAlpha(Color.white, t);
                textContainerRectTransform.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
            });
            yield return ViewUtil.BaseCoroutine(reveal, 0.5f);
        }

        private float EaseOut(float t, float pow)
        {
            return Mathf.Clamp01(-Mathf.Pow(t - 1f, pow) + 1f);
        }

        protected override IEnumerator DeactivateAnimation()
        {
            audioManager.StopMusic("Win Popup Music");
            audioManager.PlaySfx("Popup close", true);
            // Unity's object check also fails for a destroyed target, which skips the move. The
            // move and ClosingAnimation both use popupClosingTime, so they end together.
            if (Target)
            {
                // The target's world position is turned into a screen point with the main camera
                // before the popup is tweened there.
                Vector3 screenPos = GinCamera.MainCamera.WorldToScreenPoint(target.GetComponent<Transform>().position);
                transform.DOMove(screenPos, popupClosingTime);
            }

            yield return StartCoroutine(ClosingAnimation(gameObject, popupClosingTime,
                                                         screenScaleRatio: screenSizeScaleRatio));

            OnDismiss();
            popupManager.PopupDismissed(this);
        }

        /// <summary>
        /// The empty override means the back button does nothing while this popup is open.
        /// </summary>
        public override void HandleBackButton()
        {
        }
    }
}
