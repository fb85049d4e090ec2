/*
 * iOS proxy that binds to native functions linked into the app binary through P/Invoke on
 * "__Internal". Kontagent sessions are not started on this platform; the request only logs a
 * message. Nullable ints are sent as strings or null, and the mode is sent as its enum integer.
 * Advertising-ID requests pass this GameObject's name to the native side and return nothing.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace net.fendenor.analytics
{

    internal class IOSAnalyticsProxy : AnalyticsProxy
    {
        #region imports

        /// <summary>
        /// "__Internal" means the functions are statically linked into the player executable, not
        /// loaded from a separate library.
        /// </summary>
        [DllImport ("__Internal")]
        private static extern void startPeakAPISession (String apiKey, int mode);

        [DllImport ("__Internal")]
        private static extern void stopSession ();

        [DllImport ("__Internal")]
        private static extern void sendEvent (String n, String l, String v, String st1, String st2, String st3, String data);

        [DllImport ("__Internal")]
        private static extern void sendDeviceInfo(String data);

        [DllImport ("__Internal")]
        private static extern String getAnalyticsUserId ();

        [DllImport ("__Internal")]
        private static extern String getDeviceId();

        [DllImport ("__Internal")]
        private static extern void requestAdvertisingId(String gameObjectName);

        #endregion

        public IOSAnalyticsProxy() : base() {}

        public override void StartKontagentSession (String apiKey, PeakAnalyticsMode mode) {
            // No native call is made, so a Kontagent session never exists on iOS.
            NativeCallLog ("Kontagent is not supported for iOS platform.");
        }

        public override void StartPeakAPISession(String apiKey, PeakAnalyticsMode mode) {
            // The cast sends 0 for Production and 1 for Test, following the enum values.
            startPeakAPISession (apiKey, (int) mode);
            NativeCallLog ("PeakAPI Session Started.");
        }

        public override void StopSession() {
            stopSession ();
            // Logs only after the native stop call returns.
            NativeCallLog ("Session Stopped.");
        }

        public override void SendEvent(String n, int? l = null, int? v = null, String st1 = null, String st2 = null, String st3 = null, String data = null) {
            // Same conversion as on Android: null stays null, and 7 becomes "7".
            String lStr = l == null ? null : l.ToString();
            String vStr = v == null ? null : v.ToString();
            sendEvent (n, lStr, vStr, st1, st2, st3, data);
        }

        public override void SendDeviceInfo(String data = null) {
            sendDeviceInfo(data);
        }

        public override String GetAnalyticsUserId() {
            return getAnalyticsUserId ();
        }

        public override void RequestAdvertisingId() {
            // Passes the name the facade gave this object, such as "AnalyticsProxy-1".
            requestAdvertisingId(this.gameObject.name);
        }

        public override String GetDeviceId() {
            return getDeviceId();
        }

        /// <summary>
        /// Unlike Android, pause and resume are not forwarded to native code.
        /// </summary>
        public override void OnPause() {}

        public override void OnResume() {}

    }
}
