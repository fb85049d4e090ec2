/*
 * Asks the player to link their account to the platform login: Game Center on iPhone and Google
 * Play on every other platform, with a matching icon and texts. Connect starts guest
 * authentication on Android or a Game Center login on iPhone. Cancel stores a cancel date through
 * the platform helper and dispatches the guest-authentication-completed signal. Both buttons
 * dismiss the popup. The buttons start at zero scale and pop in after the popup opens, then shrink
 * away before it closes.
 */
namespace net.fendenor.ginrummy
{
        using System.Collections;
        using UnityEngine;
        using UnityEngine.UI;
        using net.fendenor.ginrummy.util;
        using gaminglib.util;
        using net.fendenor.ginrummy.signals;
        using TMPro;

        public class PlatformLoginConfirmPopup : Popup
        {
                [SerializeField]
                private Button connectButton;
                [SerializeField]
                private Button cancelButton;
                [SerializeField]
                private Image platformImage;
                [SerializeField]
                private Sprite googleIcon;
                [SerializeField]
                private Sprite gameCenterIcon;
                [SerializeField]
                private TextMeshProUGUI infoText;
                [SerializeField]
                private TextMeshProUGUI checkboxText;


                [Inject]
                public StartGuestAuthenticationSignal StartGuestAuthenticationSignal { get; set; }

                [Inject]
                public GuestAuthenticationCompletedSignal GuestAuthenticationCompletedSignal { get; set; }

                [Inject]
                public GooglePlayAccountHelper GooglePlayAccountHelper { get; set; }

                [Inject]
                public VendorIdHelper VendorIdHelper { get; set; }

                /// <summary>
                /// The buttons start at zero scale so they stay hidden until ActivateAnimation pops
                /// them in. The texts are set once here, not on each activation.
                /// </summary>
                protected override void Awake()
                {
                        base.Awake();
                        connectButton.transform.localScale = Vector3.zero;
                        cancelButton.transform.localScale = Vector3.zero;
                        UpdatePlatformSpecificUI();
                }

                /// <summary>
                /// The base opening runs without being awaited. The connect button waits
                /// componentDelayTime (0.45 s) and grows for 0.2 s, so it lands near the end of the
                /// 0.6 s popup opening, and the cancel button follows from 0.65 to 0.85 s.
                /// </summary>
                protected override IEnumerator ActivateAnimation()
                {
                        StartCoroutine(base.ActivateAnimation());
                        yield return StartCoroutine(OpeningAnimation(connectButton.gameObject, componentOpeningTime, delay: componentDelayTime, screenScaleRatio: 1));
                        yield return StartCoroutine(OpeningAnimation(cancelButton.gameObject, componentOpeningTime, delay: 0, screenScaleRatio: 1));
                }

                /// <summary>
                /// Shrinks connect, then cancel, for 0.1 s each, then runs the base closing, which
                /// also runs the dismiss callbacks and notifies the manager.
                /// </summary>
                protected override IEnumerator DeactivateAnimation()
                {
                        yield return StartCoroutine(ClosingAnimation(connectButton.gameObject, componentClosingTime, delay: 0, screenScaleRatio: 1));
                        yield return StartCoroutine(ClosingAnimation(cancelButton.gameObject, componentClosingTime, delay: 0, screenScaleRatio: 1));
                        yield return StartCoroutine(base.DeactivateAnimation());
                }

                /// <summary>
                /// On platforms other than Android and iPhone, such as the editor, pressing connect
                /// only dismisses the popup.
                /// </summary>
                public void OnConnectPressed()
                {

                        if (Application.platform == RuntimePlatform.Android)
                        {
                                StartGuestAuthenticationSignal.Dispatch();
                        }

                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                                VendorIdHelper.RequestGameCenterLogin();
                        }

                        Dismiss();
                }

                /// <summary>
                /// Completion is dispatched even though no login took place. The saved cancel date
                /// is written through the helper for the current platform.
                /// </summary>
                public void OnCancelPressed()
                {
                        if (Application.platform == RuntimePlatform.Android)
                        {
                                GooglePlayAccountHelper.SaveCancelDate();
                                GuestAuthenticationCompletedSignal.Dispatch();
                        }
                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                                VendorIdHelper.SaveCancelDate();
                                GuestAuthenticationCompletedSignal.Dispatch();
                        }

                        Dismiss();
                }

                /// <summary>
                /// Left empty so the back button cannot close the popup; the player has to choose
                /// connect or cancel.
                /// </summary>
                public override void HandleBackButton()
                {
                }

                /// <summary>
                /// The default branch covers Android and every platform except IPhonePlayer; its
                /// position before the case label has no effect on matching.
                /// </summary>
                private void UpdatePlatformSpecificUI()
                {
                        switch (Application.platform)
                        {
                                default:
                                        platformImage.sprite = googleIcon;
                                        infoText.text = string.Format("You can login to {0} to secure your account.", "Google Play");
                                        checkboxText.text = string.Format("I understand that I will lose my account if I delete the game without logging into {0}.", "Google Play");
                                        break;
                                case RuntimePlatform.IPhonePlayer:
                                        platformImage.sprite = gameCenterIcon;
                                        infoText.text = string.Format("You can login to {0} to secure your account.", "Game Center");
                                        checkboxText.text = string.Format("I understand that I will lose my account if I delete the game without logging into {0}.", "Game Center");
                                        break;
                        }
                }
        }
}
