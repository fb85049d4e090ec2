/*
 * Popup that offers ways to get more chips. Show instantiates the prefab under the TopCanvas
 * object. After injection, the view hides itself and hands itself to the popup manager. Activate
 * then shows it, picks the left option by guest status, starts the pulsing Add Coins animation and
 * fades it in. Each option button sends a click analytics event and dismisses through the popup
 * manager; the close and back buttons only dismiss. Deactivate plays the close sound and reports
 * the dismissal back to the manager.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using net.fendenor.ginrummy.billing;

namespace net.fendenor.ginrummy
{
	public class NeedMoreCoinsView : View, IPopup, IBackButtonHandler
	{
		[Inject] public TransparentBackgroundController transparentBackgroundController { get; set; }
		[Inject] public net.fendenor.gaminglib.audio.IAudioManager audioManager { get; set; }
		[Inject] public IPopupManager popupManager { get; set; }
		[Inject] public FacebookHelper facebookHelper { get; set; }
		[Inject] public UserModel userModel { get; set; }
		[Inject] public LoadingWidgetController loadingWidgetController { get; set; }
		[Inject] public net.fendenor.ginrummy.signals.StartFacebookLoginSignal facebookLoginSignal { get; set; }
		[Inject] public net.fendenor.ginrummy.analytics.IAnalyticsService analyticsService { get; set; }

		public Button addCoinsButton;
		public Button inviteFriendsButton;
		public Button facebookLoginButton;
		public Image envelopeIcon;
		public Image facebookIcon;
		public TextMeshProUGUI leftOptionText;
		public GameObject popup;

		private PopupPriorty priority;
		private bool isModal = true;

		public static void Show()
		{
			// The prefab is loaded by name, and the parent is the object tagged TopCanvas. Passing
			// false to SetParent keeps the prefab's local position and scale instead of its world
			// placement.
			GameObject prefab = (GameObject)Resources.Load("NeedMoreCoinsView");
			var instance = Instantiate(prefab);
			GameObject topCanvas = GameObject.FindWithTag("TopCanvas");
			instance.transform.SetParent(topCanvas.transform, false);
		}

		[PostConstruct]
		public void PostProduct()
		{
			// Starts inactive; Activate is what turns it back on.
			gameObject.SetActive(false);
			popupManager.ShowPopup(this);
		}

		protected override void Awake()
		{
			base.Awake();

			float expectedScale = util.ViewUtil.CalculateScaleRatioAccordingToScreenSize(popup, 0.0f);
			Vector3 originalScale = popup.transform.localScale;
			// Sign keeps any mirroring on each axis while setting the size. For example, an
			// original scale of (-1, 1, 1) with expectedScale 0.8 becomes (-0.8, 0.8, 0.8).
			popup.transform.localScale = new Vector3(Mathf.Sign(originalScale.x) * expectedScale, Mathf.Sign(originalScale.y) * expectedScale, Mathf.Sign(originalScale.z) * expectedScale);
		}

		public void CloseButtonPressed()
		{
			Dismiss();
		}

		public void InviteFriendsButtonPressed()
		{
			facebookHelper.SendInviteRequest();
			SendButtonClickedEvent("InviteFriend");
			Dismiss();
		}

		public void FacebookLoginButtonPressed()
		{
			SendButtonClickedEvent("FacebookConnect");
			FacebookLogin();
			Dismiss();
		}

		public void AddCoinsButtonPressed()
		{
			BuyCoinsView.PresentBuyCoinsView("NeedMoreCoinsView");
			SendButtonClickedEvent("AddCoins");
			Dismiss();
		}

		public void AskFriendButtonPressed()
		{
			SendButtonClickedEvent("AskFriend");
			Dismiss();
		}

		private void Dismiss()
		{
			popupManager.DismissPopup(this);
		}

		private void FacebookLogin()
		{
			loadingWidgetController.ShowLoadingWidget(90, 0);
			facebookLoginSignal.Dispatch (LoginType.FACEBOOK);
		}

		private void SetLeftOption()
		{
			// Guests get the Facebook login option and the bonus text; other users get the invite
			// option. userModel.user must be non-null here.
			if (userModel.user.IsGuest)
			{
				inviteFriendsButton.gameObject.SetActive(false);
				facebookLoginButton.gameObject.SetActive(true);

				envelopeIcon.gameObject.SetActive(false);
				facebookIcon.gameObject.SetActive(true);

				leftOptionText.text = "Exclusive\nBonuses";
				leftOptionText.fontSize = 34;
			}
			else
			{
				inviteFriendsButton.gameObject.SetActive(true);
				facebookLoginButton.gameObject.SetActive(false);

				envelopeIcon.gameObject.SetActive(true);
				facebookIcon.gameObject.SetActive(false);

				leftOptionText.text = "Referee friends\nto play & collect\nmore chips!";
				leftOptionText.fontSize = 30;
			}
		}

		#region IPopup

		public PopupPriorty Priority
		{
			get 
			{
				return priority;
			}
			set 
			{
				priority = value;
			}
		}

		public bool IsModal
		{
			get
			{
				return isModal;
			}
			set
			{
				isModal = value;
			}
		}

		public string Name
		{
			get 
			{
				return name;
			}
		}

		public GameObject GameObject
		{
			get 
			{
				return gameObject;
			}
		}

		public Transform Transform
		{
			get 
			{
				return transform;
			}
		}

		public void Activate()
		{
			gameObject.SetActive(true);
			SetLeftOption();

			StartCoroutine(ButtonAnimation());
			// Alpha is forced to 0 first, so the 0 to 1 fade over 0.5 seconds starts from
			// invisible.
			util.ViewUtil.Fade(gameObject, 0);
			StartCoroutine(util.ViewUtil.FadeCoroutine(gameObject, 0, 1, 0.5F));
			audioManager.PlaySfx("Popup open");
			analyticsService.SendEvent ("NeedMoreCoinPopUpShown", userModel.user.level.ToString (), userModel.user.chips.ToString (), null, null, null, null);
		}

		public void Deactivate()
		{
			audioManager.PlaySfx("Popup close");
			// Dismiss only sends a request to the manager; this is where the view reports the
			// popup as gone.
			popupManager.PopupDismissed(this);
		}
		#endregion

		#region IBackButtonHandler
		public void HandleBackButton()
		{
			Dismiss();
		}
		#endregion

		#region anim
		private System.Collections.IEnumerator ButtonAnimation()
		{
			// ColorBlock is a struct, so the changed copy is assigned back to colors on each
			// frame.
			var colorBlock = addCoinsButton.colors;
			var initialColor = colorBlock.normalColor;

			var lightColor = new Color(0.6f, 1, 0.41f);

			Color lerpedColor = initialColor;

			Vector3 vectorOne = new Vector3 (1f, 1f, 1f);
			Vector3 maxScale = new Vector3 (1.15f, 1.15f, 1f);

			// Loops for as long as the coroutine runs; nothing inside ever breaks out.
			while (true)
			{
				// PingPong runs from 0 to 1 and back once per second. At Time.time 0.25 the value
				// is 0.5, which gives a color halfway to lightColor and a scale of 1.075.
				float lerpValue = Mathf.PingPong(Time.time * 2, 1);

				lerpedColor = Color.Lerp(initialColor, lightColor, lerpValue);
				colorBlock.normalColor = lerpedColor;
				addCoinsButton.colors = colorBlock;

				Vector3 currentScale = Vector3.Lerp (vectorOne, maxScale, lerpValue);
				addCoinsButton.transform.localScale = currentScale;

				yield return null;
			}
		}
		#endregion

		private void SendButtonClickedEvent(string buttonName)
		{
			analyticsService.SendEvent("NeedMoreCoinPopUpClicked", userModel.user.level.ToString (), userModel.user.chips.ToString (), buttonName);
		}
	}
}
