/*
 * Shows a first-session welcome popup that greets the player by name with their profile picture.
 * Start fills in the text and requests the picture; ActivateAnimation scales the popup and title
 * in, swings the two spotlights and loops a shine across the title. DeactivateAnimation plays the
 * close sound and shrinks the content while moving the avatar toward the top-left. It then stops
 * all coroutines, which ends the endless shine loop, reports whether the tutorial was chosen and
 * tells popupManager the popup is gone. The tutorial delegate runs from OnDestroy, and only when
 * the tutorial button was pressed.
 */
using System.Collections;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy {
    public class WelcomePopup : Popup {
        public delegate void TutorialPressedDelegate();

        [InjectAttribute]
        public UserModel userModel { get; set; }
        [InjectAttribute]
        public net.fendenor.ginrummy.util.PictureUtil pictureUtil { get; set; }
        [InjectAttribute]
        public FirstUserAnalytics firstUserAnalytics { get; set; }
        [SerializeField]
        private Image leftSpot;
        [SerializeField]
        private Image rightSpot;
        [SerializeField]
        private Image shine;
        [SerializeField]
        private Image welcomeTitle;
        [SerializeField]
        private Image frame;
        [SerializeField]
        private RawImage playerImage;
        [SerializeField]
        private TextMeshProUGUI welcomeText;
        [SerializeField]
        private float scaleDuration = 1;
        [SerializeField]
        private float spotlightDuration = 5;
        [SerializeField]
        private float spotlightMaxAngle = 30;
        [SerializeField]
        private float shiningDuration = 2;
        [SerializeField]
        private AnimationCurve scaleCurve;
        [SerializeField]
        private GameObject scaleGroup;
        [SerializeField]
        private float avatarMoveDuration = 1;
        [SerializeField]
        private RectTransform playerAvatar;
        public WelcomePopup.TutorialPressedDelegate tutorialPressedDelegate;
        private IEnumerator shineCoroutine;
        private bool tutorialPressed = false;

        protected override void Start() {
            base.Start();
            // The title starts at zero scale so the second ScaleObject in ActivateAnimation grows
            // it from nothing.
            welcomeTitle.transform.localScale = Vector3.zero;
            welcomeText.text = "Dear " + userModel.user.name + ", THANKS FOR BEING HERE.\nHERE IS 5.000 COINS BONUS TO GET YOU STARTED!";
            pictureUtil.RequestUserProfilePicture(userModel.user, playerImage);
        }

        protected override IEnumerator ActivateAnimation() {
            // The popup itself scales without being awaited; the title starts 0.1 s later and is
            // awaited before the spotlights and shine begin.
            StartCoroutine(ScaleObject(gameObject));
            yield return new WaitForSeconds(0.1f);
            yield return StartCoroutine(ScaleObject(welcomeTitle.gameObject));
            StartCoroutine(RotateLeftSpot());
            StartCoroutine(RotateRightSpot());
            yield return StartCoroutine(ShineText());
        }

        protected override IEnumerator DeactivateAnimation() {
            audioManager.PlaySfx("Popup close", true);
            StartCoroutine(ScaleObject(scaleGroup, true));
            yield return StartCoroutine(MovePlayerAvatar());
            StopAllCoroutines();
            firstUserAnalytics.SendTutorial(tutorialPressed);
            popupManager.PopupDismissed(this);
        }

        protected override void OnDestroy() {
            if (this.tutorialPressed && this.tutorialPressedDelegate != null) {
                this.tutorialPressedDelegate();
            }
        }

        /// <summary>
        /// Destination is (−width/2 + 75, height/2 − 75) from the canvas size, e.g. (−885, 465) for
        /// 1920×1080. Alpha is 1 − t⁴, which stays near 1 early (0.9375 at t = 0.5) and reaches 0
        /// at t = 1.
        /// </summary>
        IEnumerator MovePlayerAvatar() {
            Vector2 canvasSize = ViewUtil.GetCanvasSize();
            Vector2 initialPosition = playerAvatar.anchoredPosition;
            Vector3 initialScale = playerAvatar.localScale;
            Vector2 destination = new Vector2(-canvasSize.x / 2f + 75f, canvasSize.y / 2f - 75f);
            PeakCoroutine avatar = new PeakCoroutine((t) => {
                playerAvatar.anchoredPosition = Vector2.Lerp(initialPosition, destination, t);
                playerAvatar.localScale = Vector3.Lerp(initialScale, Vector3.one, t);
                float newAlpha = (-Mathf.Pow(t, 4f) + 1);
                playerImage.color = ViewUtil.GetColorWithAlpha(playerImage.color, newAlpha);
                frame.color = ViewUtil.GetColorWithAlpha(frame.color, newAlpha);
            });
            yield return ViewUtil.BaseCoroutine(avatar, avatarMoveDuration);
        }

        /// <summary>
        /// Sweeps the shine from x = 0 to x = 1031 once per shiningDuration and repeats forever;
        /// within this class, the StopAllCoroutines call in DeactivateAnimation is what ends it.
        /// </summary>
        IEnumerator ShineText() {
            PeakCoroutine shineText = new PeakCoroutine((t) => {
                shine.rectTransform.anchoredPosition = new Vector2(1031 * t, 0);
            });
            while (true) {
                yield return ViewUtil.BaseCoroutine(shineText, shiningDuration);
            }
        }

        /// <summary>
        /// With mirror set the curve is read from t = 1 back to 0, so the closing scale runs the
        /// opening one in reverse.
        /// </summary>
        IEnumerator ScaleObject(GameObject go, bool mirror = false) {
            PeakCoroutine scale = new PeakCoroutine(t => {
                t = mirror ? 1 - t : t;
                float size = scaleCurve.Evaluate(t);
                go.transform.localScale = new Vector3(size, size, size);
            });
            yield return ViewUtil.BaseCoroutine(scale, scaleDuration);
        }

        IEnumerator RotateLeftSpot() {
            Vector3 rotation = leftSpot.transform.localEulerAngles;
            PeakCoroutine rotate = new PeakCoroutine(
                t => {
                    // 720·t mod 360 gives two full sine cycles over spotlightDuration; at t =
                    // 0.125 the angle is 90° and z reaches +spotlightMaxAngle.
                    float angle = (720f * t) % 360;
                    rotation.z = Mathf.Sin(angle * Mathf.Deg2Rad) * spotlightMaxAngle;
                    leftSpot.transform.localEulerAngles = rotation;
                }
            );
            yield return ViewUtil.BaseCoroutine(rotate, spotlightDuration);
        }

        IEnumerator RotateRightSpot() {
            Vector3 rotation = rightSpot.transform.localEulerAngles;
            PeakCoroutine rotate = new PeakCoroutine(
                t => {
                    // Negating t keeps the C# remainder negative, so this spot swings opposite the
                    // left one: at t = 0.125 the angle is −90° and z is −spotlightMaxAngle.
                    t = -t;
                    float angle = (720f * t) % 360;
                    rotation.z = Mathf.Sin(angle * Mathf.Deg2Rad) * spotlightMaxAngle;
                    rightSpot.transform.localEulerAngles = rotation;
                }
            );
            yield return ViewUtil.BaseCoroutine(rotate, spotlightDuration);
        }

        public void TutorialButtonPressed() {
            // The flag is set before Dismiss so the analytics in DeactivateAnimation and the
            // delegate call in OnDestroy both see it.
            this.tutorialPressed = true;
            this.Dismiss();
        }
    }
}
