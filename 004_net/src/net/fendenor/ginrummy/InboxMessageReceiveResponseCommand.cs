/*
 * Handles a received inbox message, ignoring unsuccessful responses. The message is added to the
 * inbox model only if the model is already available. When the inbox scene is not on top and the
 * sender is not the current user, it asks for a new unread count and shows a notification. A
 * message whose sender is the current user sends a tracking event with a "direct" taxonomy
 * instead.
 */
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using UnityEngine;
using UnityEngine.SceneManagement;
using Wellezo.Dravalin.Services.Track;

namespace net.fendenor.ginrummy
{
    public class InboxMessageReceiveResponseCommand : Command
    {
        [Inject]
        public InboxMessageReceiveResponse InboxMessageReceiveResponse { get; set; }

        [Inject]
        public InboxMessageModel InboxMessageModel { get; set; }

        [Inject]
        public INotificationManager NotificationManager { get; set; }

        [Inject]
        public UserModel UserModel { get; set; }

        [Inject]
        public InboxCountRequestSignal InboxCountRequestSignal { get; set; }

        [Inject]
        public IZTrackManager ZTrackManager { get; set; }

        public override void Execute()
        {
            if (!InboxMessageReceiveResponse.isSuccess())
            {
                return;
            }

            if (InboxMessageModel.Available)
            {
                // Messages are only added to a model that is already loaded. Otherwise the message
                // is not stored here.
                InboxMessageModel.AddNewMessage(InboxMessageReceiveResponse);
            }

            // A null user counts as "not from me", so the notification still appears before the
            // user is known.
            if (!GinCamera.GetTopScene().IsInbox() 
                && (UserModel.user == null || InboxMessageReceiveResponse.fromUid != UserModel.user.uid))
            {
                // The count request goes out before the notification is shown.
                InboxCountRequestSignal.Dispatch();
                Notification notification = new Notification();
                notification.id = Notification.NotificationId.InboxMessage;
                notification.uid = InboxMessageReceiveResponse.fromUid;
                notification.message = string.Format("You have a new message from {0}.", InboxMessageReceiveResponse.fromName);
                notification.timeout = 5;
                NotificationManager.ShowNotification(notification);
            }

            // This test is the opposite of the sender test above when a user exists. A message
            // from the current user is therefore tracked but never notified.
            if (UserModel.user != null &&
                InboxMessageReceiveResponse.fromUid == UserModel.user.uid)
            {
                Taxonomy taxonomy = new Taxonomy("direct", string.Empty, string.Empty, string.Empty, string.Empty);
                ZTrackManager.SendMessageEvent(taxonomy);
            }
        }
    }
}
