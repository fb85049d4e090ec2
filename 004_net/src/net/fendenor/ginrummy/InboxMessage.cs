/*
 * Builds a display-ready inbox message from either of two server responses. It resolves the sender
 * against the current user and their friends list, and it formats the message's age as relative
 * text for message cells. The raw Unix timestamp is kept alongside a local DateTime, and the age
 * text is measured from that DateTime.
 */
using System;
using net.fendenor.gaminglib.util;

namespace net.fendenor.ginrummy
{
	public class InboxMessage 
    {
        public User owner;
        public bool fromMe;
        public string text;
        public long messageDate;
        public DateTime dateTime;
        public DateTime lockedUntil;

        public InboxMessage(InboxMessageSingleMessageResponse response, UserModel userModel)
        {
            fromMe = response.fromUid == userModel.user.uid;
            if (fromMe)
            {
                owner = userModel.user;
            }
            else
            {
                // List.Find returns null when no friend has the sender's uid, so owner is null for
                // a sender who is not in the friends list.
                owner =  userModel.friends.Find(f => f.uid == response.fromUid);
            }
            this.text = response.text;
            this.messageDate = response.messageDate;
            dateTime = CommonUtil.GetDateTimeFromUnixTimestamp(messageDate).ToLocalTime();
        }

        public InboxMessage(InboxMessageReceiveResponse response, UserModel userModel)
        {
            fromMe = response.fromUid == userModel.user.uid;
            if (fromMe)
            {
                owner = userModel.user;
            }
            else
            {
                owner =  userModel.friends.Find(f => f.uid == response.fromUid);
            }
            this.text = response.text;
            // Received messages carry their time in receivedDate rather than messageDate. Only
            // this constructor sets lockedUntil; the other one leaves it at default(DateTime).
            this.messageDate = response.receivedDate;
            dateTime = CommonUtil.GetDateTimeFromUnixTimestamp(messageDate).ToLocalTime();
            lockedUntil = CommonUtil.GetDateTimeFromUnixTimestamp(response.lockedUntil);
        }

        public string GetMessageDateText()
        {
        	// The checks run from the largest unit down and report only the first non-zero one, so
        	// 3 h 20 min gives "3 hours ago". Exactly 7 days still reads "7 days ago", and a
        	// future date falls through to the seconds text.
        	var timeSpan = DateTime.Now - dateTime;
            if (timeSpan.Days > 7)
	        {
	        	return string.Format("{0:g}", dateTime);
	        }
	        if (timeSpan.Days > 0)
	        {
		        return string.Format("{0} day{1} ago", timeSpan.Days, timeSpan.Days == 1 ? string.Empty : "s");
	        }
	        if (timeSpan.Hours > 0)
	        {
		        return string.Format("{0} hour{1} ago", timeSpan.Hours, timeSpan.Hours == 1 ? string.Empty : "s");
	        }
	        if (timeSpan.Minutes > 0)
	        {
		        return string.Format("{0} minute{1} ago", timeSpan.Minutes, timeSpan.Minutes == 1 ? string.Empty : "s");
	        }
	        return "A few seconds ago";
        }
	}
}
