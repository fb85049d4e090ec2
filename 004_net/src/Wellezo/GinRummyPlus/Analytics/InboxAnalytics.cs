/*
 * Converts inbox actions (sending coins, sending a message, collecting coins) into inbox track
 * events, each with an amount and a Taxonomy carrying the value from ZTrackHelper.GetUserChipGem.
 * Collect events first map their numeric type to a place label.
 */
using System;
using net.fendenor.ginrummy;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.GinRummyPlus.Analytics
{
	public class InboxAnalytics
	{
		[Inject]
		public IZTrackManager ZTrackManager { get; set; }

		[Inject]
		public ZTrackHelper ZTrackHelper { get; set; }

		public void SendInboxSendCoinsEvent(int userNumber, int amount)
		{
			// A userNumber of 1 is "single" and any other count, even 0, is "all"; e.g. 5 sends
			// "all" and "5".
			Taxonomy taxonomyData = new Taxonomy("send_coins", null, (userNumber != 1) ? "all" : "single", userNumber.ToString(), this.ZTrackHelper.GetUserChipGem());
			this.ZTrackManager.SendInboxEvent(amount, taxonomyData);
		}

		public void SendInboxSendMessageEvent()
		{
			Taxonomy taxonomyData = new Taxonomy("send_message", null, null, null, this.ZTrackHelper.GetUserChipGem());
			this.ZTrackManager.SendInboxEvent(0, taxonomyData);
		}

		public void SendInboxCollectEvent(int type, int amount, bool isSingle)
		{
			// The int is cast without a range check; a value matching none of the cases below
			// yields an empty place string.
			Taxonomy taxonomyData = new Taxonomy("collect", this.GetCollectPlaceString((CollectCoinsItem.Type)type), isSingle ? "single" : "all", null, this.ZTrackHelper.GetUserChipGem());
			this.ZTrackManager.SendInboxEvent(amount, taxonomyData);
		}

		private string GetCollectPlaceString(CollectCoinsItem.Type type)
		{
			if (type == CollectCoinsItem.Type.SEND_COINS)
			{
				return "from_friend";
			}
			if (type == CollectCoinsItem.Type.LEVEL_UP)
			{
				return "level_up";
			}
			if (type == CollectCoinsItem.Type.SHARE)
			{
				return "share";
			}
			if (type == CollectCoinsItem.Type.SHARE_CLICK)
			{
				return "share_click";
			}
			if (type == CollectCoinsItem.Type.WATCH)
			{
				return "watch";
			}
			return string.Empty;
		}
	}
}
