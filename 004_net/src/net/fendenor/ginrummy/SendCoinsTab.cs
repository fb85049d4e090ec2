/*
 * Runs the inbox tab that lists friends the player can send coins to. When the tab becomes active,
 * guests see an empty list. Everyone else gets the friends sorted, with guests and unsendable
 * friends removed, loaded into the scroller. Sending to one friend or to everyone posts a request
 * through InboxHelper; when the reply arrives, rows are found again by uid so successful ones are
 * removed and failed ones get their buttons re-enabled. ReloadData keeps the send-all button, its
 * count, the empty-state notice and the footer in step with the list and the payment state.
 */
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using UnityEngine;
using strange.extensions.context.api;
using net.fendenor.gaminglib.http;
using net.fendenor.ginrummy.billing;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using System.Linq;
using System;

namespace net.fendenor.ginrummy
{
	public class SendCoinsTab : InboxScrollTab<SendCoinsItem, SendCoinsData>
	{
		private SendCoinsTab.FriendComparer friendComparer = new SendCoinsTab.FriendComparer();
		[Inject] public InboxHelper inboxHelper { get; set; }
		[Inject] public UserModel userModel { get; set; }
		[Inject] public net.fendenor.gaminglib.logger.IPeakLogger logger { get ; set ; }
		[Inject] public net.fendenor.ginrummy.signals.PurchaseVerifiedSignal purchaseVerifiedSignal { get; set; }
		[Inject] public Wellezo.GinRummyPlus.Analytics.InboxAnalytics inboxAnalytics { get; set; }

		[SerializeField]
		LockButton sendAllButton;
		[SerializeField]
		RectTransform footerText;

		[SerializeField]
		InboxDataNotification notification;

		protected override void Awake()
		{
			base.Awake();
			// Paid status can change after a purchase, so the send-all button is re-evaluated
			// then. The listener is removed again in OnDestroy.
			this.purchaseVerifiedSignal.AddListener (EvaluateSendAllButton);
		}

		protected override void OnDestroy() 
		{
			base.OnDestroy();
			this.purchaseVerifiedSignal.RemoveListener (EvaluateSendAllButton);
		}

		protected override void OnActive()
		{
			base.OnActive();
			if (userModel.user.IsGuest) {
				data.Clear ();
				ReloadData ();
			} else {
				FilterAndDisplay ();	
			}

		}

		public override bool HasData() {
			return NumberOfSendableFriends() > 0;
		}

		/// <summary>
		/// Applies the same filter as FilterAndDisplay without building rows, so HasData agrees
		/// with what the tab would show.
		/// </summary>
		private int NumberOfSendableFriends() {
			int size = 0;
			foreach (Friend friend in userModel.friends) {
				if (userModel.unsendableFriends != null && userModel.unsendableFriends.Contains(friend.uid.ToString())) {
					continue;
				}
				if (friend.IsGuest) {
					continue;
				}
				size++;
			}
			return size;
		}

		void FilterAndDisplay() {
			List<SendCoinsData> sendableFriends = new List<SendCoinsData>();
			// Sorting reorders userModel.friends itself, by ascending last_seen.
			userModel.friends.Sort (friendComparer);
			foreach (Friend friend in userModel.friends) {
				if (userModel.unsendableFriends != null && userModel.unsendableFriends.Contains(friend.uid.ToString())) {
					continue;
				}
				if (friend.IsGuest) {
					continue;
				}
				sendableFriends.Add(new SendCoinsData() { friend = friend, sendable = true});
			}

			LoadData (sendableFriends);
		}

		public override void LoadData(List<SendCoinsData> sendCoinsData)
		{
			data.Clear ();
			foreach (SendCoinsData incomingData in sendCoinsData) {
				this.data.Add (incomingData);
			}

			ReloadData ();
		}

		private void EvaluateSendAllButton() {
			sendAllButton.UnlockButton (userModel.paymentInfo.is_paid);
			// The button is disabled only for a paid user with no rows. An unpaid user can still
			// press it with an empty list, which leads to the buy coins view in SendAll.
			sendAllButton.interactable = !(this.data.Count == 0 && userModel.paymentInfo.is_paid == true);
		}

		void ReloadData()
		{
			scroller.ReloadData (0);
			sendAllButton.SetCount (this.data.Count);
			EvaluateSendAllButton ();

			if (this.data.Count > 0) {
				notification.SetState (InboxDataNotification.State.NONE);
			} else {
				// An empty list shows the guest notice for guests and the empty-send notice for
				// everyone else. The footer is shown only to unpaid users.
				InboxDataNotification.State inboxState = userModel.user.IsGuest ? InboxDataNotification.State.GUEST : InboxDataNotification.State.EMPTY_SEND;	
				notification.SetState (inboxState);
			}
			footerText.gameObject.SetActive (!userModel.paymentInfo.is_paid);
		}

		public override float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			// Each row has the fixed height 221; a null entry collapses to zero height.
			if (this.data [dataIndex] != null) {
				return 221;
			} else {
				return 0;
			}
		}

		public override void OnButtonPressed(InboxBaseItem<SendCoinsData> cell) {
			SendCoinsData sendCoinsData = this.data [cell.dataIndex];

			SendCoinsItem sendCoinsCell = (SendCoinsItem) cell;
			// Keeps this row from being pressed again until the reply arrives.
			sendCoinsCell.DisableButton ();

			string[] uids = new string[1]{sendCoinsData.friend.uid.ToString()};

			inboxAnalytics.SendInboxSendCoinsEvent (1, 50);
			// The callback looks the friend up again by uid at reply time, since rows may have
			// moved or the cell been recycled meanwhile.
			inboxHelper.SendCoinsRequest ((SendCoinsResponse response, string[] responseUids) => {
				int dataIndex = GetDataIndexByUid (uids [0]);
				if (response.success && response.error == null) {
					sendCoinsData.sendable = false;
					if (dataIndex >= 0) {
						data.RemoveAt(dataIndex);
					}
				} else {
					SendCoinsItem cellByDataIndex = dataIndex >= 0 ? GetCellByDataIndex (dataIndex) : null;
					if (cellByDataIndex != null) {
						cellByDataIndex.EnableButton ();
					}
				}

				ReloadData ();
			}, uids);

		}

		public void SendAll() {
			audioManager.PlaySfx ("Inbox send all coins");
			if (userModel.paymentInfo.is_paid) {
				// Only paid users can send to everyone. Every row's uid goes into one request, and
				// analytics records the row count.
				string[] uids = new string[this.data.Count];
				for (int i=0; i<this.data.Count; i++) {
					uids [i] = this.data [i].friend.uid.ToString ();
				}
				inboxAnalytics.SendInboxSendCoinsEvent (this.data.Count, 50);
				inboxHelper.SendCoinsRequest ( (SendCoinsResponse response, string[] responseUids) => {
					for(int i = 0; i < responseUids.Length; i++) {
						// The index is looked up again for each uid because earlier removals in
						// this loop shift later rows. Uids that are no longer listed are skipped.
						int dataIndex = GetDataIndexByUid(responseUids[i]);
						if (dataIndex < 0) {
							continue;
						}
						SendCoinsData sendCoinsData = this.data[dataIndex];
						if (response.success && response.error == null) {
							sendCoinsData.sendable = false;
							this.data.RemoveAt(dataIndex);
						} else {
							SendCoinsItem cellByDataIndex = this.GetCellByDataIndex(dataIndex);
							if (cellByDataIndex != null) {
								cellByDataIndex.EnableButton ();
							}
						}
					}
					ReloadData();
				}, uids);
			} else {
				BuyCoinsView.PresentBuyCoinsView ("InboxSendAll");
				this.userModel.purchaseModel = new PurchaseModel ("inbox", "send_all", "not_enough");
			}
		}

		private int GetDataIndexByUid(string uid) {
			for (int dataIndex = 0 ; dataIndex < this.data.Count; dataIndex++) {
				if (this.data [dataIndex].friend.uid.ToString ().Equals (uid)) {
					return dataIndex;
				}
			}
			return -1;
		}

		private class FriendComparer : IComparer<Friend>
		{
			/// <summary>
			/// Orders by ascending last_seen, so the smallest value comes first. Ties return 0, and
			/// List.Sort may leave tied friends in any order.
			/// </summary>
			public int Compare(Friend f1, Friend f2)
			{
				if (f1.last_seen < f2.last_seen) {
					return -1;
				} else if (f1.last_seen > f2.last_seen) {
					return 1;
				} else {
					return 0;
				}
			}
		}
	}
}
