/*
 * Generic notification reply whose messageKey string maps to a typed notification kind.
 */
using System;
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class CustomNotificationResponse : GinRummyResponse
	{
		private const string PREPARED_HAND_KEY = "PREPARED_HAND";
		private const string RESTART_MESSAGE_KEY = "schedule_restart";

		public string messageKey;
		/// <summary>
		/// Compares messageKey with each known key, case-sensitively. The constant sits on the
		/// left, so a null key is handled and falls through to UNKNOWN, as any other key does; a
		/// new server key needs its own branch.
		/// </summary>
		public CustomNotificationResponseType CustomNotificationType
		{
			get
			{
				if (PREPARED_HAND_KEY.Equals(messageKey))
				{
					return CustomNotificationResponseType.PREPARED_HAND;
				}
				
				if (RESTART_MESSAGE_KEY.Equals(messageKey))
				{
					return CustomNotificationResponseType.RESTART_MESSAGE;
				}

				return CustomNotificationResponseType.UNKNOWN;
			}
		}
	}
}
