/*
 * Implements IOneSignal by forwarding to the static OneSignal SDK. Init starts the SDK with the
 * app id and Google project number and registers the notification-opened delegate. It also sets no
 * in-app display for notifications that arrive while focused, then clears OneSignal notifications
 * already shown. SendTag, SendTags and DeleteTags catch any exception and log it at info level;
 * DeleteTag, GetTags and GetIdsAvailable pass calls and callbacks straight through.
 */
using System.Collections.Generic;
using System;
using net.fendenor.gaminglib.logger;

namespace net.fendenor.ginrummy
{
	public class OneSignalImpl : IOneSignal
	{
		[Inject]
		public IPeakLogger logger { get; set; }
		
		public void Init(string appId, string googleProjectNumber, OneSignal.NotificationOpened NotificationDelegate)
		{
			OneSignal.StartInit(appId, googleProjectNumber)
				.HandleNotificationOpened(NotificationDelegate)
				.InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
				.EndInit();
			OneSignal.ClearOneSignalNotifications();
		}

		public void SendTag(string tagName, string tagValue)
		{
			try{
				OneSignal.SendTag(tagName, tagValue);
			}catch(Exception e){
                logger.I("Failed to send tag: " + tagName + " - " + tagValue + "\n" + e.Message, null);
			}
		}

		public void SendTags(Dictionary<string, string> tags)
		{
			try{
				OneSignal.SendTags(tags);
			}catch(Exception e){
                logger.I("Failed to send tags - " + e.Message, null);
			}
		}

		public void DeleteTag(string key)
		{
			OneSignal.DeleteTag(key);
		}

		public void DeleteTags(IList<string> keys)
		{
			try{
				OneSignal.DeleteTags(keys);
			}catch(Exception e){
                logger.I("Failed to delete tags - " + e.Message, null);
			}
		}

		public void GetTags(OneSignal.TagsReceived tagsReceivedDelegate)
        {
            OneSignal.GetTags(tagsReceivedDelegate);
        }
		
	    public void GetIdsAvailable(OneSignal.IdsAvailableCallback IdsAvailableDelegate)
	    {
		    OneSignal.IdsAvailable(IdsAvailableDelegate);
	    }
	}
}
