/*
 * Shows in-app notifications one at a time through a NotificationView found in the top canvas. New
 * notifications join the back of a linked-list queue, and CheckQueueAndPresent hands the front one
 * to the view whenever none is active; the view's close delegate calls NotificationClosed, which
 * clears the active flag and presents the next. Ids other than Default and UserJoinedLeft stay
 * unique across the shown and queued notifications.
 */
using System.Collections.Generic;
using UnityEngine;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy
{
	public class NotificationManager : INotificationManager
	{
		private const string notificationViewName = "NotificationView";
		private bool isNotificationActive = false;
		public LinkedList<Notification> notificationQueue = new LinkedList<Notification>();
		private object queueLock = new object();

		public NotificationManager()
		{
			// If no NotificationView is found, notificationsEnabled stays false, so
			// ShowNotification drops everything and the missing view is never used.
			UnityEngine.GameObject gObj = ViewUtil.GetGameObjectInTopCanvas(notificationViewName);
			if (gObj != null)
			{
				notificationView = gObj.GetComponent<NotificationView>();
				notificationView.notificationCloseDelegate = new NotificationView.NotificationCloseDelegate(NotificationClosed);
				notificationsEnabled = true;
			}
		}

		public NotificationView notificationView
		{
			get;
			private set;
		}

		public bool notificationsEnabled
		{
			set;
			get;
		}

		public void ShowNotification(string message, int timeout = Notification.defaultTimeout, Notification.NotificationId id = Notification.NotificationId.Default)
		{
			Notification notification = new Notification();
			notification.message = message;
			notification.timeout = timeout;
			notification.id = id;
			ShowNotification(notification);
		}
		
		public void ShowNotification(Notification notification)
		{
			if (!notificationsEnabled)
			{
				return;
			}

			if (NotificationWithSameIdExist(notification.id))
			{
				return;
			}
			
			lock (queueLock)
			{
				notificationQueue.AddLast(notification);	
			}

			CheckQueueAndPresent();
		}

		private void CheckQueueAndPresent()
		{
			// isNotificationActive keeps a second notification from replacing one still on screen
			// until NotificationClosed runs.
			if (!isNotificationActive && notificationQueue.Count > 0)
			{
				isNotificationActive = true;
				Notification first = notificationQueue.First.Value;
				lock (queueLock)
				{
					notificationQueue.Remove(first);
				}
				notificationView.Present(first);
			}
		}

		private void NotificationClosed()
		{
			isNotificationActive = false;
			CheckQueueAndPresent();
		}

		public bool NotificationWithSameIdExist(Notification.NotificationId id)
		{
			if (id == Notification.NotificationId.Default || id == Notification.NotificationId.UserJoinedLeft)
			{
				return false;
			}

			if (notificationView != null)
			{
				if (notificationView.currentNotification != null && notificationView.currentNotification.id == id)
				{
					return true;
				}
			}

			foreach (Notification item in notificationQueue)
			{
				if (item.id == id)
				{
					return true;
				}
			}

			return false;
		}

		public void RemoveNotificationsWithId(Notification.NotificationId id)
		{

			// The displayed notification is closed for any matching id, Default included, but
			// queued Default notifications are left in place.
			if (notificationView != null && notificationView.currentNotification != null && notificationView.currentNotification.id == id)
			{
				notificationView.CloseButtonPressed();
			}

			if (id == Notification.NotificationId.Default)
			{
				return;
			}

			LinkedListNode<Notification> node = notificationQueue.First;
			LinkedListNode<Notification> next;
			while (node != null)
			{
				// next is read before Remove because removing a node detaches it and clears its
				// Next link.
				next = node.Next;
				if (node.Value.id == id)
				{
					notificationQueue.Remove(node);
				}
				node = next;
			}
		}

		public void RemoveAllNotifications(bool shouldRemoveSpectatorNotifications = true)
		{
			// Passing false keeps a displayed Spectator notification on screen, though queued ones
			// are still discarded.
			notificationQueue.Clear();
			if (notificationView != null && notificationView.currentNotification != null)
			{
				if (shouldRemoveSpectatorNotifications || notificationView.currentNotification.id != Notification.NotificationId.Spectator)
				{
					notificationView.CloseButtonPressed();
				}				
			}
		}
	}
}
