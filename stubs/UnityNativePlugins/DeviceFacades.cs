// Stand-in for the native device plug-ins (UnityNativePlugins.Permission, .DeviceSupport,
// .Notification, .GuestAuthentication): every permission is granted, every feature is supported
// and the screen has no unsafe edges, local notifications are kept in memory, and the platform's
// guest sign-in answers with no account unless a test's own call to StandInSetAccount names one.
using System;
using System.Collections.Generic;

namespace UnityNativePlugins.Permission
{
    public enum PermissionResult
    {
        Granted,
        Denied
    }

    public class PermissionFacade
    {
        private static PermissionFacade instance;

        public event Action<string> OnResult;

        public static PermissionFacade GetInstance()
        {
            if (instance == null)
            {
                instance = new PermissionFacade();
            }
            return instance;
        }

        public PermissionResult CheckPermission(int permissionType)
        {
            return PermissionResult.Granted;
        }

        // The answer comes through OnResult as "type|result", as the native call's does.
        public void RequestPermission(int permissionType)
        {
            if (OnResult != null)
            {
                OnResult(permissionType + "|" + PermissionResult.Granted);
            }
        }

        public void OpenUserPermissionSettings()
        {
        }
    }
}

namespace UnityNativePlugins.DeviceSupport
{
    // The project hands its values on and names none.
    public enum Feature
    {
    }

    public class DeviceSupportFacade
    {
        private static DeviceSupportFacade instance;

        public static DeviceSupportFacade GetInstance()
        {
            if (instance == null)
            {
                instance = new DeviceSupportFacade();
            }
            return instance;
        }

        public bool CheckFeature(Feature feature)
        {
            return true;
        }

        public float LeftSpacePortion()
        {
            return 0f;
        }

        public float RightSpacePortion()
        {
            return 0f;
        }
    }
}

namespace UnityNativePlugins.Notification
{
    public class NotificationFacade
    {
        private static NotificationFacade instance;

        private readonly List<KeyValuePair<string, string>> shown = new List<KeyValuePair<string, string>>();

        public static NotificationFacade GetInstance()
        {
            if (instance == null)
            {
                instance = new NotificationFacade();
            }
            return instance;
        }

        // The notifications shown so far, title and message.
        public List<KeyValuePair<string, string>> StandInShown
        {
            get { return shown; }
        }

        public void ShowLocalNotification(string title, string message)
        {
            shown.Add(new KeyValuePair<string, string>(title, message));
        }

        // The app was not opened from a link.
        public string GetDeepLinkUrl()
        {
            return string.Empty;
        }
    }
}

namespace UnityNativePlugins.GuestAuthentication
{
    public class GuestAuthenticationFacade
    {
        private static GuestAuthenticationFacade instance;
        private static string standInAccount;

        public event Action<string, string> LoginCallback;

        // For tests only: the platform account that sign-ins name (null: none).
        public static void StandInSetAccount(string accountId)
        {
            standInAccount = accountId;
        }

        // For tests only: the plug-in as a new run of the app finds it (no listeners, no account).
        public static void StandInReset()
        {
            instance = null;
            standInAccount = null;
        }

        public static GuestAuthenticationFacade GetInstance()
        {
            if (instance == null)
            {
                instance = new GuestAuthenticationFacade();
            }
            return instance;
        }

        // The answer comes through LoginCallback (uid, message).
        public void Login(string platformType, bool silent)
        {
            if (LoginCallback != null)
            {
                LoginCallback(standInAccount, standInAccount == null ? "No " + platformType + " account on this device." : "");
            }
        }
    }
}
