/*
 * Declares notification control: an enable flag, the view, showing by message or by a prebuilt
 * Notification, and removal by id or in bulk.
 */
namespace net.fendenor.ginrummy
{
    public interface INotificationManager
    {
        bool notificationsEnabled { get; set; }
        NotificationView notificationView { get; }

        /// <summary>
        /// The timeout is in seconds and defaults to Notification.defaultTimeout (5).
        /// </summary>
        void ShowNotification(string message, int timeout = Notification.defaultTimeout, Notification.NotificationId id = Notification.NotificationId.Default);
        void ShowNotification(Notification notification);
        void RemoveNotificationsWithId(Notification.NotificationId id);
        /// <summary>
        /// The flag defaults to true, so a bare call asks for spectator notifications to be removed
        /// as well.
        /// </summary>
        void RemoveAllNotifications(bool shouldRemoveSpectatorNotifications = true);
    }
}
