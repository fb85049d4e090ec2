/*
 * Proxy for the Windows and macOS editors and players that makes no native calls. The session,
 * event and device-info methods only log through NativeCallLog. The user ID is kept in
 * PlayerPrefs, and the device ID is built from the machine name. The advertising ID is raised
 * through the base event after a three-second coroutine delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.analytics
{
    internal class EditorAnalyticsProxy : AnalyticsProxy
    {
        public EditorAnalyticsProxy() {}

        public override void StartKontagentSession(String apiKey, PeakAnalyticsMode mode) {
            NativeCallLog ("Kontagent Session Started.");
        }
        
        public override void StartPeakAPISession(String apiKey, PeakAnalyticsMode mode) {
            NativeCallLog ("PeakAPI Session Started.");
        }

        public override void StopSession() {
            NativeCallLog ("Session Stopped.");
        }

        public override void SendEvent(String n, int? l = null, int? v = null, String st1 = null, String st2 = null, String st3 = null, String data = null) {
            NativeCallLog ("Event " + n + " sent.");
        }

        public override void SendDeviceInfo(String data = null) {
            NativeCallLog ("DeviceInfo Sent for " + data);
        }

        public override String GetAnalyticsUserId() {
            // On the first call the ID is the number of seconds from DateTime.MinValue to now,
            // stored under "Editor_S". Later calls return that stored string, so the ID does not
            // change.
            if (!PlayerPrefs.HasKey("Editor_S")) {
                String idStr = "" + DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds;
                PlayerPrefs.SetString("Editor_S", idStr);
                return idStr;
            } else {
                return PlayerPrefs.GetString("Editor_S");
            }
        }

        public override void RequestAdvertisingId() {
            NativeCallLog ("Advertising id requested...");
            // The ID is not returned. Callers get it from OnAdvertisingIdReceived about three
            // seconds later, and only while this component can run coroutines.
            StartCoroutine (DelayedAction(() => {NativeCallAdvertisingIdReceived ("test-ad-id-123");}));
        }

        public override String GetDeviceId() {
            return "Local:" + System.Environment.MachineName;
        }

        /// <summary>
        /// Yields a three-second wait and then runs the action if it is not null.
        /// </summary>
        private IEnumerator DelayedAction(SimpleAction action) {
            yield return new WaitForSeconds(3);
            if (null != action) {
                action();
            }
        }

        /// <summary>
        /// Pause and resume need no handling here.
        /// </summary>
        public override void OnPause() {}

        public override void OnResume() {}

    }
}
