/*
 * Renders one inbox row that pays out coins, choosing icon, avatar and texts from the entry's
 * numeric type and the JSON in its extraParams. Initialize resets the row and then hands off to
 * one Set method per type; the two total types hide the normal content and run a result animation
 * instead. The result coroutines CollectSuccess, CollectExpired and CollectLimitFailed fill a
 * separate result panel, and CollectCoinsTab also runs them once the server answers. A pending
 * animation is kept in awaitingCoroutine so that it can start when the row becomes enabled;
 * disabling or resetting the row stops it.
 */
namespace net.fendenor.ginrummy
{
	using System;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	public class CollectCoinsItem : InboxBaseItem<CollectCoinsData>
	{
		/// <summary>
		/// 1 = collect send & collect coins, 2 = level up bonus, 3 = share, 5 = watch video
		/// </summary>
		public enum Type
		{
			SEND_COINS = 1,
			LEVEL_UP = 2,
			SHARE = 3,
			SHARE_CLICK = 4,
			WATCH = 5,

			/// <summary>
			/// EXPIRE_TOTAL and SUCCESS_TOTAL are created by
			/// CollectCoinsTab.HandleCollectAllCoinsResponse to show the summed chips of a
			/// collect-all, and Initialize renders them with the result panel only.
			/// </summary>
			EXPIRE_TOTAL = 101,
			SUCCESS_TOTAL = 102,
		}

		private static class Messages
		{
			public const string Collect = "COLLECT";

			public const string SendCoinsHeader = "SOMEBODY LOVES YOU";
			public const string SendCoinsDescription = "{0} send you {1} coins.";

			public const string LevelUpHeader = "YOU REACHED LEVEL {0}";
			public const string LevelUpBonus = "{0} x {1} = {2} coins\nGrab your special bonus.";

			public const string LevelUpAdHeader = "LEVEL {0} VIDEO REWARD BONUS";
			public const string LevelUpAdBonus = "{0} coins";

			public const string ShareHeader = "HERE IS YOUR BOUNTY OF\n{0} COINS FOR SHARING\n{1}.";
			public const string RewardedVideoHeader = "HERE IS YOUR BOUNTY OF\n{0} COINS FOR WATCHING VIDEO.";

			public const string ShareClickHeader = "CONGRATULATIONS!";
			public const string ShareClickDescription = "You are one of the first clickers on\n{0}'s post and won {1} coins.";

			public const string SuccessHeader = "CONGRATULATIONS!";
			public const string SuccessDescription = "You just grabbed {0} coins.";

			public const string ExpiredHeader = "SORRY... YOU WERE TOO LATE TO GRAB {0} COINS.";

			public const string BountyLimitHeader = "YOU REACHED YOUR DAILY BOUNTY LIMIT";
			public const string BountyLimitDescription = "You can collect max 1.000 coins from {0} per a day.";

			public const string GiftLimitHeader = "YOU REACHED DAILY GIFT LIMIT FROM FRIENDS";
			public const string GiftLimitDescription = "You can collect max 1.000 coins from friends' gift per a day.\nCome back tommorow to collect more.";
		}

		[SerializeField] private TextMeshProUGUI header;
		[SerializeField] private TextMeshProUGUI description;
		[SerializeField] private TextMeshProUGUI buttonText;

		[SerializeField] private Image icon;
		[SerializeField] private Sprite facebook;
		[SerializeField] private Sprite levelUp;
		[SerializeField] private Sprite iconSuccess;
		[SerializeField] private Sprite iconError;
		[SerializeField] private RawImage playerImage;
		[SerializeField] private GameObject playerAvatar;

		[SerializeField] private RectTransform CollectContent;
		[SerializeField] private RectTransform resultContent;
		[SerializeField] private Image resultIcon;
		[SerializeField] private TextMeshProUGUI resultHeader;
		[SerializeField] private TextMeshProUGUI resultText;

		[SerializeField] private Sprite rewardedVideo;

		private Type type;
		/// <summary>
		/// Result animation waiting to run. The total types set it, OnEnable starts it if the row
		/// was inactive, and OnDisable and Reset clear it.
		/// </summary>
		private IEnumerator awaitingCoroutine;

		/// <summary>
		/// Reset runs first so that nothing a previous entry left on this row carries over, such as
		/// a hidden description, a visible result panel or a running coroutine. A type outside the
		/// enum matches no case and leaves the reset layout with the old texts.
		/// </summary>
		public override void Initialize(CollectCoinsData data)
		{
			name = string.Format("CollectCoins#{0}", data.id);
			buttonText.gameObject.name = string.Format("CollectButton#{0}", data.id);

			Reset();

			switch ((Type)data.type)
			{
			case Type.SEND_COINS:
				SetSendCoins(data);
				break;
			case Type.LEVEL_UP:
				SetLevelUp(data);
				break;
			case Type.SHARE:
				SetShare(data);
				break;
			case Type.SHARE_CLICK:
				SetShareClick(data);
				break;
			case Type.WATCH:
				SetRewardedVideoWatch(data);
				break;
			case Type.EXPIRE_TOTAL:
				SetExpireTotal(data);
				break;
			case Type.SUCCESS_TOTAL:
				SetSuccessTotal(data);
				break;
			}
		}

		/// <summary>
		/// Starts an animation that was queued while the row was inactive, since SetExpireTotal and
		/// SetSuccessTotal start it right away only when active is true.
		/// </summary>
		private void OnEnable()
		{
			if (awaitingCoroutine != null)
			{
				StartCoroutine(awaitingCoroutine);
			}
		}

		/// <summary>
		/// Stopping the coroutines and dropping the reference means a row disabled mid-animation
		/// won't resume that animation when it is enabled again.
		/// </summary>
		private void OnDisable()
		{
			StopAllCoroutines();
			awaitingCoroutine = null;
		}

		private void SetSendCoins(CollectCoinsData data)
		{
			var extraData = JsonUtility.FromJson<SendCoinsExtraParameters>(data.extraParams);

			long uid;
			// Only a uid that parses as a long requests a picture; otherwise neither avatar nor
			// icon is shown, because Reset hid both.
			if (long.TryParse(extraData.sender.uid, out uid))
			{
				RequestProfilePicture(uid);
			}

			header.text = Messages.SendCoinsHeader;
			description.text = string.Format(Messages.SendCoinsDescription, extraData.sender.name, data.chips);
			buttonText.text = "COLLECT & SEND";
		}

		private void SetLevelUp(CollectCoinsData data)
		{
			SetIconSprite(levelUp);

			var extraData = JsonUtility.FromJson<LevelUpExtraParameters>(data.extraParams);
			// Integer division recovers the per-level bonus. For example, 1000 chips at level 5
			// shows "5 x 200 = 1000 coins", and 1003 chips still shows 200 while the total reads
			// 1003. level must be non-zero.
			var bonus = data.chips / extraData.level;
			description.text = string.Format(Messages.LevelUpBonus, extraData.level, bonus, data.chips);

			header.text = string.Format(Messages.LevelUpHeader, extraData.level);
			buttonText.text = Messages.Collect;
		}

		private void SetLevelUpAd(CollectCoinsData data)
		{
			SetIconSprite(rewardedVideo);

			var extraData = JsonUtility.FromJson<WatchExtraParameters>(data.extraParams);
			description.text = string.Format(Messages.LevelUpAdBonus, data.chips);

			header.text = string.Format(Messages.LevelUpAdHeader, extraData.level);
			buttonText.text = Messages.Collect;
		}

		private void SetRewardedVideoWatch(CollectCoinsData data)
		{
			var extraData = JsonUtility.FromJson<WatchExtraParameters>(data.extraParams);

			var isLevelUp = extraData.IsLevelUp;
			if (isLevelUp)
			{
				SetLevelUpAd(data);
				return;
			}

			SetIconSprite(rewardedVideo);

			header.text = string.Format(Messages.RewardedVideoHeader, data.chips);
			// The whole message sits in the header, so the description is hidden; Reset shows it
			// again for the next entry.
			description.gameObject.SetActive(false);
			buttonText.text = Messages.Collect;
		}

		private void SetShare(CollectCoinsData data)
		{
			var extraData = JsonUtility.FromJson<ShareExtraParameters>(data.extraParams);

			var afterPost = string.Empty;
			// share_type selects the post name that fills the header's second slot. Values 3, 4
			// and 6 give the same text, and any other value leaves it empty, so the header ends
			// with a bare period line.
			switch (extraData.share_type)
			{
			case 1:
				afterPost = "DAILY BONUS";
				break;
			case 2:
				afterPost = "LEVEL UP";
				break;
			case 3:
				afterPost = "YOUR VICTORY";
				break;
			case 4:
				afterPost = "YOUR VICTORY";
				break;
			case 5:
				afterPost = "YOUR NEW GAME FRIENDSHIP";
				break;
			case 6:
				afterPost = "YOUR VICTORY";
				break;
			default:
				break;
			}

			SetIconSprite(facebook);

			header.text = string.Format(Messages.ShareHeader, data.chips, afterPost);
			description.gameObject.SetActive(false);
			buttonText.text = Messages.Collect;
		}

		private void SetShareClick(CollectCoinsData data)
		{
			var extraData = JsonUtility.FromJson<ShareClickExtraParameters>(data.extraParams);

			long uid;
			// The TryParse result is not checked here, so a uid that doesn't parse leaves uid at 0
			// and the picture is still requested with 0.
			long.TryParse(extraData.sender.uid, out uid);
			RequestProfilePicture(uid);

			header.text = Messages.ShareClickHeader;
			description.text = string.Format(Messages.ShareClickDescription, extraData.sender.name, data.chips);
			buttonText.text = Messages.Collect;
		}

		private void SetExpireTotal(CollectCoinsData data)
		{
			name = string.Format("TotalExpire#{0}", data.chips);

			// Set scroll cell content active as false because total coins item only has own UI
			CollectContent.gameObject.SetActive(false);

			// Add coroutine for animation delay
			awaitingCoroutine = CollectExpired(data.chips);
			if (active)
			{
				StartCoroutine(awaitingCoroutine);
			}
		}

		private void SetSuccessTotal(CollectCoinsData data)
		{
			name = string.Format("TotalSuccess#{0}", data.chips);

			// Set scroll cell content active as false because total coins item only has own UI
			CollectContent.gameObject.SetActive(false);

			// Add coroutine for animation delay
			awaitingCoroutine = CollectSuccess(data.chips);
			if (active)
			{
				StartCoroutine(awaitingCoroutine);
			}
		}

		/// <summary>
		/// Icon and avatar share one slot: setting a sprite hides the avatar, and
		/// RequestProfilePicture does the opposite.
		/// </summary>
		private void SetIconSprite(Sprite sprite)
		{
			playerAvatar.SetActive(false);
			icon.gameObject.SetActive(true);
			icon.sprite = sprite;
		}

		private void RequestProfilePicture(long uid)
		{
			playerAvatar.SetActive(true);
			icon.gameObject.SetActive(false);
			// When requestProfilePicture is null, only the visibility changes and playerImage
			// keeps whatever Reset left.
			if (requestProfilePicture != null)
			{
				requestProfilePicture(uid, playerImage);
			}
		}

		/// <summary>
		/// Restores the default layout: normal content shown, result panel, avatar and icon hidden,
		/// header and description shown. It then stops any animation, puts the slide group back and
		/// lets resetProfilePicture clear playerImage.
		/// </summary>
		public override void Reset()
		{
			CollectContent.gameObject.SetActive(true);
			resultContent.gameObject.SetActive(false);
			playerAvatar.SetActive(false);
			icon.gameObject.SetActive(false);
			header.gameObject.SetActive(true);
			description.gameObject.SetActive(true);
			resultContent.gameObject.SetActive(false);

			StopAllCoroutines();
			awaitingCoroutine = null;

			ResetSlideGroupPosition();

			if (resetProfilePicture != null)
			{
				resetProfilePicture(playerImage);
			}
		}

		/// <summary>
		/// Fills the result panel and places it its own width plus 15 to the right before
		/// SlideOutCoroutine runs; for example, a 600-wide panel starts at x 615. CollectCoinsTab
		/// runs this inside a CoroutineChain, and the total types run it through awaitingCoroutine.
		/// </summary>
		public IEnumerator CollectSuccess(int chips)
		{
			resultContent.gameObject.SetActive(true);

			resultIcon.sprite = iconSuccess;
			resultHeader.text = Messages.SuccessHeader;
			resultText.text = string.Format(Messages.SuccessDescription, chips);

			resultContent.anchoredPosition = new Vector2(resultContent.rect.width + 15, 0);
			yield return SlideOutCoroutine(null);
		}

		public IEnumerator CollectExpired(int chips)
		{
			resultContent.gameObject.SetActive(true);

			resultIcon.sprite = iconError;
			resultHeader.text = string.Format(Messages.ExpiredHeader, chips);
			// An expired result carries all its text in the header, so the body is cleared to drop
			// text left from an earlier result.
			resultText.text = string.Empty;

			resultContent.anchoredPosition = new Vector2(resultContent.rect.width + 15, 0);
			yield return SlideOutCoroutine(null);
		}

		public IEnumerator CollectLimitFailed(int chips, int type)
		{
			resultContent.gameObject.SetActive(true);

			resultIcon.sprite = iconError;

			// type is the entry's raw type. Only gift, share and share-click have limit texts; any
			// other type keeps whatever header and text the panel already held.
			switch ((Type)type)
			{
			case Type.SEND_COINS:
				resultHeader.text = Messages.GiftLimitHeader;
				resultText.text = Messages.GiftLimitDescription;
				break;
			case Type.SHARE:
				resultHeader.text = Messages.BountyLimitHeader;
				resultText.text = string.Format(Messages.BountyLimitDescription, "sharing bounty");
				break;
			case Type.SHARE_CLICK:
				resultHeader.text = Messages.BountyLimitHeader;
				resultText.text = string.Format(Messages.BountyLimitDescription, "friend's post");
				break;
			}

			resultContent.anchoredPosition = new Vector2(resultContent.rect.width + 15, 0);
			yield return SlideOutCoroutine(null);
		}
	}
}
