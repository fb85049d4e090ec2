/*
 * Shows an incoming challenge with table details and two players, plus an accept (green) and a
 * reject (grey) button. Callers set CurrentTable, LeftUser, RightUser and the two button actions
 * before presenting. The table's gameStartTime becomes the countdown, and its remaining value is
 * shown on the reject button. The popup dismisses itself when a table is joined, when a game scene
 * starts loading while it is registered as a scene listener, or when it is shown or accepted
 * outside the lobby. Each action runs at most once and both are cleared on dismiss.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.util;

namespace net.fendenor.ginrummy
{
	public class ChallengePopup : Popup, SceneListener
	{
		private float gameStartTime;
		private string rejectString;
		public TextMeshProUGUI scoreText;
		public TextMeshProUGUI typeText;
		public TextMeshProUGUI betText;
		public TextMeshProUGUI jackpotText;
		public UnityEngine.UI.Image typeIcon;
		public UnityEngine.UI.Image backgroundGlow;
		public UnityEngine.UI.Image goldenFrame;
		public UnityEngine.UI.Image[] defaultTableComponents;
		public UnityEngine.UI.Image[] privateTableComponents;
		public Sprite onlyGinSprite;
		public Sprite ginAndKnockSprite;
		[SerializeField]
		private Flag leftFlag;
		[SerializeField]
		private Crown leftCrown;
		[SerializeField]
		private Flag rightFlag;
		[SerializeField]
		private Crown rightCrown;

		public PopupUser leftPopupUser;
		public PopupUser rightPopupUser;
		private User leftUser;
		private User rightUser;
		public TextMeshProUGUI greenButtonText;
		public TextMeshProUGUI greyButtonText;
		public Button greenButton;
		public Button greyButton;
		public Action greyButtonAction;
		public Action greenButtonAction;

        [Inject]
        public PictureUtil pictureUtil { get; set; }

        [Inject]
        public JoinTableSignal joinTableSignal { get; set; }

        /// <summary>
        /// Write-only; value must not be null, since every field of it is read.
        /// </summary>
        public Table CurrentTable
		{
			set
			{
				// Builds the game-type label followed by " POINTS".
				scoreText.text = string.Format("{0} {1}", Table.GetGameType(value.gameType), "POINTS");
				typeText.text = (value.isOnlyGin ? "STRAIGHT GIN" : "KNOCK & GIN");
				betText.text = TextUtil.GetFormattedChipString(value.bet, ",", false,true,true,false);
				jackpotText.text = TextUtil.GetFormattedChipString(value.safeChips, ",", false,true,true,false);
				typeIcon.sprite = (value.isOnlyGin ? onlyGinSprite : ginAndKnockSprite);
				// Private tables get the glow and golden frame and swap the default component set
				// for the private one.
				backgroundGlow.gameObject.SetActive(value.isPrivate);
				goldenFrame.gameObject.SetActive(value.isPrivate);
				gameStartTime = value.gameStartTime;
				// The table's start time becomes this popup's countdown.
				timeout = gameStartTime;
				EnableComponents(defaultTableComponents, !value.isPrivate);
				EnableComponents(privateTableComponents, value.isPrivate);
			}
		}

		public User LeftUser
		{
			get
			{
				return this.leftUser;
			}
			set
			{
				// A null user is ignored, leaving the previous user and its texts in place.
				if (value != null)
				{
					this.leftPopupUser.name.text = value.name;
					this.leftPopupUser.chips.text = TextUtil.GetFormattedChipString(value.chips, ",", false,true,true,false);
					this.leftPopupUser.level.text = value.level.ToString();
					this.leftCrown.Show(value, CrownSize.Default);
					this.leftFlag.Show(value);
					this.leftUser = value;
				}
			}
		}

		public User RightUser
		{
			get
			{
				return this.rightUser;
			}
			set
			{
				if (value != null)
				{
					this.rightPopupUser.name.text = value.name;
					this.rightPopupUser.chips.text = TextUtil.GetFormattedChipString(value.chips, ",", false,true,true,false);
					this.rightPopupUser.level.text = value.level.ToString();
					this.rightCrown.Show(value, CrownSize.Default);
					this.rightFlag.Show(value);
					this.rightUser = value;
				}
			}
		}

		/// <summary>
		/// The listener is added after injection and removed in OnDestroy, so it lives as long as
		/// the object.
		/// </summary>
		[PostConstruct(2)]
		public void PostConstructTwo()
		{
			joinTableSignal.AddListener(OnJoinTable);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			joinTableSignal.RemoveListener(OnJoinTable);
		}

		protected override void Awake()
		{
			base.Awake();
			// Both buttons start at zero scale so ActivateAnimation can grow them in.
			greenButton.transform.localScale = Vector3.zero;
			greyButton.transform.localScale = Vector3.zero;
			greenButtonText.text = "ACCEPT";
			// The leading space separates it from the number: a remaining time of 12 reads "12
			// REJECT".
			rejectString = " REJECT";
		}

		protected override IEnumerator ActivateAnimation()
		{
			// A challenge arriving outside the lobby is dismissed before anything animates.
			if (GinCamera.GetTopScene() != SceneMeta.Type.LOBBY)
			{
				Dismiss();
				yield break;
			}
			// The base animation is started without waiting, so it runs alongside the button
			// animations; grey grows first after componentDelayTime, then green.
			StartCoroutine(base.ActivateAnimation());
			yield return StartCoroutine(OpeningAnimation(greyButton.gameObject, componentOpeningTime, componentDelayTime, 1f));
			yield return StartCoroutine(OpeningAnimation(greenButton.gameObject, componentOpeningTime, 0f, 1f));
			yield break;
		}

		protected override IEnumerator DeactivateAnimation()
		{
			// Reverses the opening order: green, then grey, then the base animation, each awaited.
			yield return StartCoroutine(ClosingAnimation(greenButton.gameObject, componentClosingTime, 0f, 1f));
			yield return StartCoroutine(ClosingAnimation(greyButton.gameObject, componentClosingTime, 0f, 1f));
			yield return StartCoroutine(base.DeactivateAnimation());
			yield break;
		}

		protected override void OnActivate()
		{
			audioManager.PlaySfx("Challenge received", true);
			// Pictures load for whatever users were set before activation; OnDismiss resets both
			// images.
			pictureUtil.RequestUserProfilePicture(leftUser, leftPopupUser.image);
			pictureUtil.RequestUserProfilePicture(rightUser, rightPopupUser.image);
			// Registering makes SceneLoading fire while the popup is shown; OnDismiss unregisters.
			this.GameSceneRegister();
		}

		protected override void OnDismiss()
		{
			base.OnDismiss();
			greyButtonAction = null;
			greenButtonAction = null;
			pictureUtil.ResetProfilePicture(leftPopupUser.image);
			pictureUtil.ResetProfilePicture(rightPopupUser.image);
			this.GameSceneUnregister();
		}

		protected override void OnCountdown(float remainingTime)
		{
			this.greyButtonText.text = remainingTime.ToString() + this.rejectString;
		}

		protected override string PopupCloseAudioClipName()
		{
			return null;
		}

		private void OnJoinTable()
		{
			// Dismisses only an active popup.
			if (gameObject.activeSelf)
			{
				Dismiss();
			}
		}

		public void GreyButtonPressed()
		{
			if (greyButtonAction != null)
			{
				greyButtonAction();
				// Cleared after the call so a repeated press cannot run the action twice.
				greyButtonAction = null;
			}
			Dismiss();
		}

		public void GreenButtonPressed()
		{
			// Accepting outside the lobby dismisses without running the accept action.
			if (GinCamera.GetTopScene() != SceneMeta.Type.LOBBY)
			{
				Dismiss();
				return;
			}
			if (greenButtonAction != null)
			{
				greenButtonAction();
				greenButtonAction = null;
			}
			Dismiss();
		}

		private void EnableComponents(UnityEngine.UI.Image[] components, bool enable)
		{
			for (int num = 0; num < components.Length; num++)
			{
				components[num].gameObject.SetActive(enable);
			}
		}

		public void SceneLoading(SceneMeta.Type type)
		{
			// Loading any game scene closes the challenge; other scene types and the remaining
			// callbacks do nothing.
			if (type.IsGame())
			{
				Dismiss();
			}
		}

		public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
		{
		}

		public void SceneShown(SceneMeta.Type type)
		{
		}

		public void SceneUnloading(SceneMeta.Type type)
		{
		}

		public void SceneUnloaded(SceneMeta.Type type)
		{
		}
	}
}
