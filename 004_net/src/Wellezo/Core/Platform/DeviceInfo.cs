/*
 * Reads the device facts that analytics reports from the engine's Application, Screen and
 * SystemInfo, the runtime and the current culture. ClientId is derived from Platform and
 * FormFactor, and FormFactor from the screen's size and dpi. Several members return fixed values
 * whatever the device. Each property reads its source afresh on every call, and nothing is cached.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Wellezo.Core.Platform
{
    /// <summary>
    /// What analytics reports about the device, read from the engine. Values the engine does not
    /// know (carrier, advertising id, notification settings) are empty or Unknown.
    /// </summary>
    public static class DeviceInfo
    {
        public static Platform Platform
        {
            get
            {
                // Only five runtime platforms are recognised; both editors map to Editor, and
                // every other platform, such as a macOS player, gives Unknown.
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        return Platform.iOS;
                    case RuntimePlatform.Android:
                        return Platform.Android;
                    case RuntimePlatform.WindowsPlayer:
                        return Platform.Windows;
                    case RuntimePlatform.WindowsEditor:
                    case RuntimePlatform.OSXEditor:
                        return Platform.Editor;
                    default:
                        return Platform.Unknown;
                }
            }
        }

        public static ClientId ClientId
        {
            get
            {
                switch (Platform)
                {
                    case Platform.iOS:
                        // A FormFactor of Unknown, such as when dpi is 0, is not Tablet, so it
                        // falls to iPhone here and to AndroidPhone below.
                        return FormFactor == FormFactor.Tablet ? ClientId.iPad : ClientId.iPhone;
                    case Platform.Android:
                        return FormFactor == FormFactor.Tablet ? ClientId.AndroidTablet : ClientId.AndroidPhone;
                    default:
                        return ClientId.Unknown;
                }
            }
        }

        /// <summary>
        /// Screens with a diagonal of 7 inches or more count as tablets.
        /// </summary>
        public static FormFactor FormFactor
        {
            get
            {
                // The engine reports a dpi of 0 when it cannot tell, and this guard keeps the
                // division below from dividing by it.
                if (Screen.dpi <= 0)
                {
                    return FormFactor.Unknown;
                }
                // The diagonal in pixels divided by dots per inch. For example, 1080x1920 at 440
                // dpi gives sqrt(4852800) ≈ 2203 px, or about 5.0 inches, so Phone; 1536x2048 at
                // 264 dpi gives 2560 px, or about 9.7 inches, so Tablet.
                float inches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
                return inches >= 7f ? FormFactor.Tablet : FormFactor.Phone;
            }
        }

        public static string DeviceModel
        {
            get { return SystemInfo.deviceModel; }
        }

        public static string DeviceName
        {
            get { return SystemInfo.deviceName; }
        }

        /// <summary>
        /// A stable id of this machine and user: the hex MD5 of their names.
        /// </summary>
        public static string DeviceUniqueIdentifier
        {
            get
            {
                using (MD5 md5 = MD5.Create())
                {
                    // The input is the machine name and the user name joined by "/". The same pair
                    // always gives the same id, and renaming either one changes it.
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    // BitConverter yields pairs such as "AB-CD-…"; removing the dashes and
                    // lowering the case leaves 32 lowercase hex characters.
                    return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
                }
            }
        }

        public static string OperatingSystem
        {
            get { return SystemInfo.operatingSystem; }
        }

        /// <summary>
        /// The device id that Android builds report; other platforms use the unique identifier.
        /// </summary>
        public static string AndroidId
        {
            // Returns the same hash as DeviceUniqueIdentifier on every platform.
            get { return DeviceUniqueIdentifier; }
        }

        /// <summary>
        /// This and the members below, up to CarrierName, return fixed values: an empty string or
        /// TriState.Unknown.
        /// </summary>
        public static string GoogleAdvertisingId
        {
            get { return string.Empty; }
        }

        public static TriState IsAdTrackingEnabled
        {
            get { return TriState.Unknown; }
        }

        public static TriState AreRemoteNotificationsEnabled
        {
            get { return TriState.Unknown; }
        }

        public static TriState AreNotificationsDisplayed
        {
            get { return TriState.Unknown; }
        }

        public static string CarrierName
        {
            get { return string.Empty; }
        }

        public static double DeviceMemoryMB
        {
            // The total memory available to the GC, in bytes, divided by 1048576. For example,
            // 4294967296 bytes gives 4096 MB.
            get { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024.0 * 1024.0); }
        }

        /// <summary>
        /// Memory the process holds now, in megabytes.
        /// </summary>
        public static double CurrentMemoryMB
        {
            // Counts the managed heap without forcing a collection first, so garbage not yet
            // collected is included.
            get { return GC.GetTotalMemory(false) / (1024.0 * 1024.0); }
        }

        public static string ConnectionType
        {
            get
            {
                // A local-network connection, wired or wireless, reports "wifi", carrier data
                // reports "mobile", and NotReachable reports "none".
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaLocalAreaNetwork:
                        return "wifi";
                    case NetworkReachability.ReachableViaCarrierDataNetwork:
                        return "mobile";
                    default:
                        return "none";
                }
            }
        }

        public static int ScreenWidth
        {
            get { return Screen.width; }
        }

        public static int ScreenHeight
        {
            get { return Screen.height; }
        }

        public static float ScreenDpi
        {
            get { return Screen.dpi; }
        }

        /// <summary>
        /// The current culture's name with an underscore, e.g. "en_US".
        /// </summary>
        public static string LocaleCode
        {
            // For example, "en-US" becomes "en_US". The invariant culture has an empty name, so it
            // gives an empty string.
            get { return CultureInfo.CurrentCulture.Name.Replace('-', '_'); }
        }
    }
}
