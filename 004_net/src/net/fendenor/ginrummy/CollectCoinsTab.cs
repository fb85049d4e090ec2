/*
 * Drives the inbox tab that lists coin entries, sends collect requests for one entry or for all,
 * and animates the server's answer back into the list. LoadData fills the data list, and
 * ReloadData refreshes the scroller, the counters, the collect-all button and the empty-state
 * notice. A single collect goes through OnButtonPressed, optionally by way of a rewarded-ad offer
 * for level-ups. Its response flows into HandleCollectCoinsResponse, which queues per-row result
 * animations and removals on a CoroutineChain. Collect-all is open only to paying users, and its
 * response replaces the list with up to two summary rows; gift entries first send coins back to
 * senders not listed as unsendable.
 */
namespace net.fendenor.ginrummy
{
	using System;
	using System.Collections.Generic;

	using Wellezo.Dravalin.Services.Track;
	using Wellezo.GinRummyPlus.Analytics;

	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	using EnhancedUI.EnhancedScroller;

	using net.fendenor.gaminglib;
	using net.fendenor.gaminglib.network;
	using net.fendenor.gaminglib.util;
	using net.fendenor.ginrummy.signals;

	public class CollectCoinsTab : InboxScrollTab<CollectCoinsItem, CollectCoinsData>
	{
		[SerializeField] private TextMeshProUGUI itemCount;

		[SerializeField] private LockButton collectAllButton;

		[SerializeField] private InboxInfoItem inboxInfoItem;

		[SerializeField] private RectTransform footerText;

		[SerializeField] private InboxDataNotification notification;
		
		[Inject] public InboxHelper inboxHelper { get; set; }
		[Inject] public UpdateProfileViewSignal updateProfileViewSignal { get; set; }
		[Inject] public PurchaseVerifiedSignal purchaseVerifiedSignal { get; set; }
		[Inject] public UserModel userModel { get; set; }
		[Inject] public LoadingWidgetController loadingWidget { get; set; }
		[Inject] public INetworkService networkService { get; set; }

		[Inject] public VideoAdModel videoAdModel { get; set; }
		[Inject] public IPopupManager popupManager { get; set; }
		[Inject] public RewardedAdManager rewardedAdManager { get; set; }
		[Inject] public RewardedAdCompletedSignal rewardedAdCompletedSignal { get; set; }
		[Inject] public RewardedAdClosedSignal rewardedAdClosedSignal { get; set; }

		[Inject] public ZTrackHelper zTrackHelper { get; set; }
		[Inject] public IZTrackManager zTrackManager { get; set; }
		[Inject] public InboxAnalytics inboxAnalytics { get; set; }

		// Keep count of giftCount & shareCount for client side restrict
		private int giftCount;
		/// <summary>
		/// Both counts start from UpdateShareAndGiftCount, rise as gift and non-daily share entries
		/// succeed, and are shown through inboxInfoItem.
		/// </summary>
		private int shareCount;

		// Keep levelUpId when rewarded video can be reward
		private int levelUpId;

		/// <summary>
		/// The listeners added here are removed in OnDestroy, so the tab reacts to purchases and
		/// rewarded-ad results only while it exists.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			purchaseVerifiedSignal.AddListener(EvaluateCollectAllButton);
			rewardedAdCompletedSignal.AddListener(OnRewardedAdComplete);
			rewardedAdClosedSignal.AddListener(OnRewardedAdClose);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			purchaseVerifiedSignal.RemoveListener(EvaluateCollectAllButton);
			rewardedAdCompletedSignal.RemoveListener(OnRewardedAdComplete);
			rewardedAdClosedSignal.RemoveListener(OnRewardedAdClose);
		}

		/// <summary>
		/// Update share and gift count
		/// </summary>
		/// <param name="share"></param>
		/// <param name="gift"></param>
		public void UpdateShareAndGiftCount(int share, int gift, int shareLimit = 20, int giftLimit = 20)
		{
			this.giftCount = gift;
			this.shareCount = share;
			inboxInfoItem.UpdateInfoItem(giftCount, shareCount, shareLimit, giftLimit);
		}
		
		/// <summary>
		/// Reversing changes the caller's list, and each WATCH entry is placed at index 0. For
		/// input [A, W1, B, W2], the reversed order is [W2, B, W1, A], which gives [W1, W2, B, A]:
		/// watch entries first, the others in reversed order.
		/// </summary>
		public override void LoadData(List<CollectCoinsData> collectCoinsData)
		{
			data.Clear();

			collectCoinsData.Reverse();
			foreach (var target in collectCoinsData)
			{
				// Show watch video cell as a first one
				if (target.type == (int)CollectCoinsItem.Type.WATCH)
				{
					data.Insert(target, 0);
				}
				else
				{
					data.Add(target);
				}
			}

			ReloadData();
		}

		private void EvaluateCollectAllButton()
		{
			// Unlock collect all button for paiders
			collectAllButton.UnlockButton(userModel.paymentInfo.is_paid);
			// Only a paying user with an empty list gets a disabled button. A non-paying user
			// keeps it pressable so that CollectAll can open the buy view.
			collectAllButton.interactable = !(data.Count == 0 && userModel.paymentInfo.is_paid);
		}

		/// <summary>
		/// Every change to data ends here, which keeps the scroller, counter, button and notice in
		/// step. The notice shows GUEST or EMPTY_COLLECT only when no entries remain, and the
		/// footer is visible only for non-paying users.
		/// </summary>
		private void ReloadData()
		{
			scroller.ReloadData();

			EvaluateCollectAllButton();
			SetValidDataCount();

			if (data.Count > 0)
			{
				notification.SetState(InboxDataNotification.State.NONE);
			}
			else
			{
				var state = userModel.user.IsGuest ? InboxDataNotification.State.GUEST : InboxDataNotification.State.EMPTY_COLLECT;
				notification.SetState(state);
			}

			footerText.gameObject.SetActive(!userModel.paymentInfo.is_paid);
		}

		/// <summary>
		/// Counts only real entries and leaves out the two summary types. After a collect-all that
		/// shows two summary rows, the badge is hidden and the button count is 0.
		/// </summary>
		private void SetValidDataCount()
		{
			var count = 0;
			for (var i = 0; i < data.Count; i++)
			{
				var type = data[i].type;
				if (type != (int)CollectCoinsItem.Type.EXPIRE_TOTAL && type != (int)CollectCoinsItem.Type.SUCCESS_TOTAL)
				{
					count++;
				}
			}
			itemCount.text = count.ToString();
			itemCount.transform.parent.gameObject.SetActive(count > 0);

			collectAllButton.SetCount(count);
		}

		#region Override functions
		// Emitters for rebuilding scroller UI
		public override float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			// Every non-null entry gets the same fixed height of 221, and a null slot takes no
			// space.
			if (data[dataIndex] != null)
			{
				return 221;
			}

			return 0;
		}

		/// <summary>
		/// The entry is removed only after the slide-out finishes, so index must still point at the
		/// same entry when the callback runs.
		/// </summary>
		public override void Dismiss(int index)
		{
			var collectItem = GetCellByDataIndex(index);
			collectItem.SlideOut(() =>
			{
				data.RemoveAt(index);
				ReloadData();
			});
		}
		#endregion

		public override void OnButtonPressed(InboxBaseItem<CollectCoinsData> cell)
		{
			audioManager.PlaySfx("Inbox collect coins");

			// The data index comes from the pressed cell; a null entry ends the press after the
			// sound has played.
			var cellData = data[cell.dataIndex];
			if (cellData == null)
			{
				return;
			}

			var target = string.Empty;
			// The sender uid is read for every type but is used as the send-back target only for
			// SEND_COINS.
			var sendCoinsExtraParam = JsonUtility.FromJson<SendCoinsExtraParameters>(cellData.extraParams);
			target = sendCoinsExtraParam.sender.uid;
			inboxAnalytics.SendInboxCollectEvent(cellData.type, cellData.chips, true);

			if (cellData.type == (int)CollectCoinsItem.Type.SEND_COINS)
			{
				inboxAnalytics.SendInboxSendCoinsEvent(1, 50);
			}

			loadingWidget.ShowLoadingWidget(10);

			// Deferred so it can run right away, after the send-back, or after the ad popup is
			// declined. The single id is sent as a one-element string array.
			Action collect = () =>
			{
				inboxHelper.CollectCoinsRequest(HandleCollectCoinsResponse, new string[] { cellData.id.ToString() });
			};

			if (cellData.type == (int)CollectCoinsItem.Type.SEND_COINS)
			{
				CollectAndSend(collect, target);
			}
			else if (cellData.type == (int)CollectCoinsItem.Type.LEVEL_UP)
			{
				var levelUpParams = JsonUtility.FromJson<LevelUpExtraParameters>(cellData.extraParams);

				// The ad offer needs all of these: the entry wasn't already boosted by an ad, the
				// video model has level-up data with a non-zero bonus and show set, ads are
				// enabled, and an inbox ad is loaded. If any one fails, the entry is collected at
				// once.
				var rewardedAvailable =
					// Check user participates multi level up in inbox
					!levelUpParams.watchedAds &&
					// Check video ad model is valid
					videoAdModel.data != null &&
					videoAdModel.data.level_up != null &&
					// Check video ad enabled
					videoAdModel.data.level_up.bonus_percent != 0 &&
					videoAdModel.data.level_up.show &&
					// Check video is ready to launch
					RewardedAdManager.IsAdEnabled &&
					rewardedAdManager.IsLoaded("inbox");

				if (!rewardedAvailable)
				{
					collect.Invoke();
				}
				else
				{
					var percent = videoAdModel.data.level_up.bonus_percent;

					var popupTitle = percent == 100 ? "DOUBLE REWARDS" : string.Format("ADD +{0}% REWARDS", percent);
					var popupMessage = string.Format("Would you like to WATCH A SHORT VIDEO TO {0}?", popupTitle);
					var choiceInfo = percent == 100 ? "DOUBLE\nREWARDS" : string.Format("ADD +{0}%\nREWARDS", percent);
					// Integer math gives the extra chips; for example, 500 chips at 50 percent is
					// 250. At 100 percent the texts say double rewards instead of showing a
					// percent.
					var bonusAmount = cellData.chips * percent / 100;

					var popup = popupManager.GetRewardedAdPopup();
					popup.SetTexts("WANNA MORE COINS?", popupMessage);
					popup.watchInfoMessage = choiceInfo;
					popup.watchButtonAction = () =>
					{
						var adId = Guid.NewGuid().ToString();

						zTrackHelper.SendAdMonetizationEvent
						(
							"click",
							"inbox",
							(int)bonusAmount,
							adId
						);

						SendAdPerformanceEvent("click", (int)bonusAmount);

						// Stored for OnRewardedAdComplete and OnRewardedAdClose, which send the
						// level-up request for this id when the ad ends.
						levelUpId = cellData.id;

						var request = new RewardedAdManager.ShowRequest()
						{
							placement = "inbox",
							reward = bonusAmount,
							adId = adId,
							adType = "rewarded"
						};

						rewardedAdManager.ShowAd(request);
					};

					// Declining the ad falls back to the normal collect request.
					popup.cancelButtonAction = () => collect.Invoke();

					popup.Present();

					SendAdPerformanceEvent("see", (int)bonusAmount);
				}
			}
			else
			{
				collect.Invoke();
			}
		}

		// Send whole coins items and clear all data
		public void CollectAll()
		{
			audioManager.PlaySfx("Inbox collect all coins");

			if (!userModel.paymentInfo.is_paid)
			{
				// Show buy popup if user does not paid for collect all coins
				net.fendenor.ginrummy.billing.BuyCoinsView.PresentBuyCoinsView("InboxCollectAll");
				userModel.purchaseModel = new PurchaseModel("inbox", "collect_all", "not_enough");
			}
			else
			{
				loadingWidget.ShowLoadingWidget(10);
				// The button stays disabled until the response reloads the list and
				// EvaluateCollectAllButton runs again.
				collectAllButton.interactable = false;

				// Gather item ids and the uids of gifters
				var ids = new string[data.Count];
				var gifters = new List<string>();
				// All ids go into one request. Each gift entry also adds its sender uid, so
				// gifters can hold the same uid more than once.
				for (var i = 0; i < data.Count; i++)
				{
					ids[i] = data[i].id.ToString();
					inboxAnalytics.SendInboxCollectEvent(data[i].type, data[i].chips, false);

					if (data[i].type == (int)CollectCoinsItem.Type.SEND_COINS)
					{
						var send_coins_extra_param = JsonUtility.FromJson<SendCoinsExtraParameters>(data[i].extraParams);
						var uid = send_coins_extra_param.sender.uid;
						gifters.Add(uid);
					}
				}
				scroller.ScrollPosition = 0;

				Action collect = () =>
				{
					inboxHelper.CollectCoinsRequest(HandleCollectAllCoinsResponse, ids);
				};

				// If there are gift item(s), send coins then collect all
				if (gifters.Count > 0)
				{
					inboxAnalytics.SendInboxSendCoinsEvent(gifters.Count, 50);
					CollectAndSend(collect, gifters.ToArray());
				}
				else
				{
					collect.Invoke();
				}
			}
		}

		public void HandleCollectCoinsResponse(CollectCoinsResponse collectCoinsResponse)
		{
			// With an empty list there is nothing to match, so the response is ignored.
			if (data.Count == 0)
			{
				return;
			}

			// Steps are queued in this order: success, expired and limit-fail results, then hiding
			// the loading widget, then a 2-second pause. The reload and profile refresh run last,
			// in onFinish.
			var coroutineChain = CoroutineChain.StartChain(this.StartCoroutine);

			ProcessSuccess(collectCoinsResponse, coroutineChain);
			ProcessExpired(collectCoinsResponse, coroutineChain);
			ProcessLimitFail(collectCoinsResponse, coroutineChain);

			// The limits passed on are fixed at 20 each, while the counts are the ones
			// ProcessSuccess has just raised.
			var shareNow = 20;
			var giftNow = 20;
			UpdateShareAndGiftCount(shareCount, giftCount, shareNow, giftNow);

			coroutineChain.Add(loadingWidget.HideLoadingWidget);

			// Collections triggered by game routine - delay time for each collection item
			coroutineChain.Delay(2f);
			coroutineChain.onFinish += () =>
			{
				ReloadData();

				updateProfileViewSignal.Dispatch(0L, true);
			};

			coroutineChain.Start();
		}

		/// <summary>
		/// Sums and counts are applied here, but the rows aren't animated; instead the list is
		/// replaced by summary rows. The list is built as [EXPIRE, SUCCESS], and LoadData's reverse
		/// then shows the success row above the expired row.
		/// </summary>
		public void HandleCollectAllCoinsResponse(CollectCoinsResponse response)
		{
			var totalSuccessChips = 0;
			var totalExpireChips = 0;

			// Handle collection success(es)
			foreach (var successData in response.data.success)
			{
				var dataIndex = GetDataIndexById(successData.id);
				totalSuccessChips += successData.chips;

				if (data != null && data.Count > 0)
				{
					switch ((CollectCoinsItem.Type)data[dataIndex].type)
					{
					case CollectCoinsItem.Type.SEND_COINS:
						giftCount++;
						break;
					case CollectCoinsItem.Type.SHARE:
						// Decrease share count only for tasks
						if (successData.shareParams.share_type != 1) // 1 is daily bonus
						{
							shareCount++;
						}
						break;
					}
				}
			}

			if (totalSuccessChips > 0)
			{
				userModel.user.chips += totalSuccessChips;
				networkService.Send(new UserUpdateRequest());
			}

			// Handle collection expired(es)
			foreach (var expireData in response.data.expired)
			{
				totalExpireChips += expireData.chips;
			}

			var list = new List<CollectCoinsData>();
			if (totalExpireChips > 0)
			{
				list.Add(new CollectCoinsData { type = (int)CollectCoinsItem.Type.EXPIRE_TOTAL, chips = totalExpireChips });
			}

			if (totalSuccessChips > 0)
			{
				list.Add(new CollectCoinsData { type = (int)CollectCoinsItem.Type.SUCCESS_TOTAL, chips = totalSuccessChips });
			}

			loadingWidget.HideLoadingWidget();

			LoadData(list);
		}

		private void ProcessSuccess(CollectCoinsResponse response, CoroutineChain chain)
		{
			var totalSuccessChip = 0L;
			// Each success queues its row's result animation with a 0.75-second delay, followed by
			// a removal step. dataIndex is looked up now and used later, when the chain reaches
			// the removal.
			for (var i = response.data.success.Count - 1; i >= 0; i--)
			{
				var item = response.data.success[i];
				var dataIndex = GetDataIndexById(item.id);
				totalSuccessChip += item.chips;
				switch ((CollectCoinsItem.Type)data[dataIndex].type)
				{
				case CollectCoinsItem.Type.SEND_COINS:
					giftCount++;
					break;
				case CollectCoinsItem.Type.SHARE:
					// Decrease share count only for tasks
					if (item.shareParams.share_type != 1) // 1 is daily bonus
					{
						shareCount++;
					}
					break;
				}

				var cell = GetCellByDataIndex(dataIndex);
				if (cell != null)
				{
					// Show collect result
					chain.Parallel(cell.CollectSuccess(item.chips)).Delay(0.75f);
				}

				chain.Add(() =>
				{
					data.RemoveAt(dataIndex);
				});
			}

			// Chips are added to the local user model once, summed over all successes, and a
			// UserUpdateRequest follows.
			if (totalSuccessChip > 0L)
			{
				userModel.user.chips += totalSuccessChip;
				networkService.Send(new UserUpdateRequest());
			}
		}

		/// <summary>
		/// Follows the same pattern as ProcessSuccess, but changes neither chips nor counts.
		/// </summary>
		private void ProcessExpired(CollectCoinsResponse response, CoroutineChain chain)
		{
			foreach (var item in response.data.expired)
			{
				var dataIndex = GetDataIndexById(item.id);
				var cell = GetCellByDataIndex(dataIndex);
				if (cell != null)
				{
					// Show expire result
					chain.Parallel(cell.CollectExpired(item.chips)).Delay(0.75f);
				}

				chain.Add(() =>
				{
					data.RemoveAt(dataIndex);
				});
			}
		}

		/// <summary>
		/// The entry's type picks the limit message inside CollectLimitFailed.
		/// </summary>
		private void ProcessLimitFail(CollectCoinsResponse response, CoroutineChain chain)
		{
			foreach (var item in response.data.limit_fail)
			{
				var dataIndex = GetDataIndexById(item.id);
				var cell = GetCellByDataIndex(dataIndex);
				if (cell != null)
				{
					// Show limit result
					chain.Parallel(cell.CollectLimitFailed(item.chips, data[dataIndex].type)).Delay(0.75f);
				}

				chain.Add(() =>
				{
					data.RemoveAt(dataIndex);
				});
			}
		}

		// Send coins to friends then excute collectAction when it's done
		private void CollectAndSend(Action collectAction, params string[] uids)
		{
			// Friends in unsendableFriends are skipped. If no target remains, collectAction runs
			// at once; otherwise it runs in the send callback, whatever the response says.
			var targets = new List<string>();
			for (var i = 0; i < uids.Length; i++)
			{
				// Filter friends who unsendable
				if (!userModel.unsendableFriends.Contains(uids[i]))
				{
					targets.Add(uids[i]);
				}
			}

			// Send coins request to targets
			if (targets.Count > 0)
			{
				inboxHelper.SendCoinsRequest(SendCoins, targets.ToArray());
			}
			else
			{
				collectAction.Invoke();
			}

			// Send coins callback
			void SendCoins(SendCoinsResponse response, string[] ids)
			{
				collectAction.Invoke();
			}
		}

		/// <summary>
		/// Linear search that returns the index of the first entry with this id, or -1 when none
		/// matches.
		/// </summary>
		private int GetDataIndexById(int id)
		{
			for (var i = 0; i < data.Count; i++)
			{
				if (data[i].id == id)
				{
					return i;
				}
			}

			return -1;
		}

		// Rewarded ad delegates
		private void OnRewardedAdComplete(string triggeredBy)
		{
			// Both ad handlers ignore events from other placements. The flag sent with the
			// level-up request is true after a completed ad and false after a closed one.
			if (!triggeredBy.Equals("inbox"))
			{
				return;
			}

			inboxHelper.LevelUpRequest(HandleCollectCoinsResponse, levelUpId.ToString(),true);
		}

		private void OnRewardedAdClose(string triggeredBy)
		{
			if (!triggeredBy.Equals("inbox"))
			{
				return;
			}

			inboxHelper.LevelUpRequest(HandleCollectCoinsResponse, levelUpId.ToString(),false);
		}

		// Send AdPerformanceEvent
		private void SendAdPerformanceEvent(string state, int reward)
		{
			// Used by the popup's see and click events, tagging them as rewarded level-up inbox
			// ads along with the value from GetUserChipGemLevel.
			var taxonomy = new Taxonomy("rewarded", "level_up", "inbox", state, zTrackHelper.GetUserChipGemLevel());
			var rewardData = zTrackHelper.GetAdReward(reward, "coin");
			zTrackManager.SendAdPerformanceEvent(taxonomy, rewardData);
		}

		/// <summary>
		/// Reads the badge text that SetValidDataCount wrote; text that doesn't parse gives 0, so
		/// the result is false.
		/// </summary>
		public override bool HasData()
		{
			var countText = itemCount.text;
			int count;
			int.TryParse(countText, out count);
			return count > 0;
		}
	}
}
