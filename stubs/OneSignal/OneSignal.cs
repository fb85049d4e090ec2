// Stand-in for the OneSignal push SDK for Unity (the global OneSignal class, its init builder and
// the notification-opened payload). No push service is reached: tags are kept in memory, the ids
// callback gets this device's stand-in player id and push token, and a notification is opened
// only when a test's own call to StandInOpenNotification asks for it.
using System.Collections.Generic;

public class OneSignal
{
    public const string StandInPlayerId = "stand-in-onesignal-player";
    public const string StandInPushToken = "stand-in-push-token";

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public delegate void TagsReceived(Dictionary<string, object> tags);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public enum OSInFocusDisplayOption
    {
        None
    }

    private static readonly Dictionary<string, object> tags = new Dictionary<string, object>();
    private static NotificationOpened notificationOpened;

    public class UnityBuilder
    {
        private NotificationOpened opened;

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            opened = handler;
            return this;
        }

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            return this;
        }

        public void EndInit()
        {
            notificationOpened = opened;
        }
    }

    public static UnityBuilder StartInit(string appId, string googleProjectNumber = null)
    {
        return new UnityBuilder();
    }

    public static void ClearOneSignalNotifications()
    {
    }

    public static void SendTag(string key, string value)
    {
        tags[key] = value;
    }

    public static void SendTags(Dictionary<string, string> newTags)
    {
        foreach (KeyValuePair<string, string> tag in newTags)
        {
            tags[tag.Key] = tag.Value;
        }
    }

    public static void DeleteTag(string key)
    {
        tags.Remove(key);
    }

    public static void DeleteTags(IList<string> keys)
    {
        foreach (string key in keys)
        {
            tags.Remove(key);
        }
    }

    public static void GetTags(TagsReceived callback)
    {
        callback(new Dictionary<string, object>(tags));
    }

    public static void IdsAvailable(IdsAvailableCallback callback)
    {
        callback(StandInPlayerId, StandInPushToken);
    }

    // For tests only: the user opens a notification carrying this data.
    public static void StandInOpenNotification(Dictionary<string, object> additionalData, bool isAppInFocus)
    {
        if (notificationOpened == null)
        {
            return;
        }
        OSNotificationOpenedResult result = new OSNotificationOpenedResult();
        result.notification = new OSNotification();
        result.notification.isAppInFocus = isAppInFocus;
        result.notification.payload = new OSNotificationPayload();
        result.notification.payload.additionalData = additionalData;
        notificationOpened(result);
    }
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public class OSNotification
{
    public bool isAppInFocus;
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public Dictionary<string, object> additionalData;
}
