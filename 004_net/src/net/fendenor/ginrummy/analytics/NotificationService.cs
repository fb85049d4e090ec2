/*
 * Captures data from an opened push notification and reports it after login. StartService gets the
 * native facade, initialises oneSignal with HandleNotification as the open callback, and
 * subscribes to login success. HandleNotification stores the payload's extra data and whether the
 * app was out of focus; OnLoginSuccessful then sends the event and unsubscribes.
 */
namespace net.fendenor.ginrummy.analytics
{
	using System.Collections.Generic;
	using net.fendenor.ginrummy.signals;
	using UnityEngine;
	using Wellezo.GinRummyPlus.Analytics;

	public class NotificationService : INotificationService
	{
		private bool sendMobileNotifOpenEvent;
		private Dictionary<string, object> savedAdditionalData;

		public NotificationService()
		{
		}

		[Inject]
		public IOneSignal oneSignal { get; set; }

		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public LoginSuccessSignal loginSuccessSignal { get; set; }

		[Inject]
		public ZTrackHelper ZTrackHelper { get; set; }

		private UnityNativePlugins.Notification.NotificationFacade Facade { get; set; }

		public bool HasData
		{
			get
			{
				return savedAdditionalData != null && savedAdditionalData.Count > 0;
			}
		}

		public void StartService()
		{
			Facade = UnityNativePlugins.Notification.NotificationFacade.GetInstance();

			InitOneSignal();

			loginSuccessSignal.AddListener(OnLoginSuccessful);
		}

		/// <summary>
		/// Returns the stored value only when its runtime type is exactly T, so a subclass or a
		/// differently typed number gives default(T). Check HasData first, because the dictionary
		/// is read directly.
		/// </summary>
		public T GetData<T>(string key)
		{
			object val;
			if (savedAdditionalData.TryGetValue(key, out val) && val.GetType() == typeof(T))
			{
				return (T)val;
			}

			return default(T);
		}

		private void OnLoginSuccessful(LoginType type, LoginResponse response)
		{
			// Only a notification opened while the app was out of focus triggers this event. The
			// listener is removed on that first login, so later logins send nothing.
			if (sendMobileNotifOpenEvent)
			{
				string refId = ExtractStringWithKey(savedAdditionalData, "ref");
				if (string.IsNullOrEmpty(refId))
				{
					sendMobileNotifOpenEvent = false;
					loginSuccessSignal.RemoveListener(OnLoginSuccessful);
				}
				else
				{
					sendMobileNotifOpenEvent = false;
					loginSuccessSignal.RemoveListener(OnLoginSuccessful);
				}

				string type1 = ExtractStringWithKey(savedAdditionalData, "notif_type");
				string campaignId = ExtractStringWithKey(savedAdditionalData, "notif_id");
				ZTrackHelper.SendNotificationEvent(type1, campaignId);
			}
		}

		private string ExtractStringWithKey(Dictionary<string, object> additionalData, string key)
		{
            if (additionalData == null)
                return string.Empty;

            // A missing key gives an empty string, but a present value that is not a string gives
            // null.
            return additionalData.ContainsKey(key) ? (additionalData[key] as string) : string.Empty;
        }

		private void InitOneSignal()
		{
			oneSignal.Init("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification);
		}

		private void HandleNotification(OSNotificationOpenedResult notificationOpenedResult)
		{
			// Each opened notification overwrites the flag, while the extra data is kept from the
			// last notification that had a payload.
			sendMobileNotifOpenEvent = !notificationOpenedResult.notification.isAppInFocus;
			if (notificationOpenedResult.notification.payload != null)
			{
				savedAdditionalData = notificationOpenedResult.notification.payload.additionalData;
			}
		}

		public void ShowLocalNotification(string title, string message)
		{
			// Attaches the calling thread to the Java VM before the native call. StartService must
			// run first so that Facade is set.
			AndroidJNI.AttachCurrentThread();
			Facade.ShowLocalNotification(title, message);
		}
	}
}
