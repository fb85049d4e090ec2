/*
 * Abstract MonoBehaviour base for the per-platform proxies the facade creates. It declares the
 * session, event and ID operations each platform implements, and relays log and advertising-ID
 * messages to its two events, which the facade subscribes to in its constructor. Unity lifecycle
 * callbacks on the component drive the pause and resume hooks and stop the session when the
 * application quits.
 */
using System;
using UnityEngine;

namespace net.fendenor.analytics
{
    internal abstract class AnalyticsProxy : MonoBehaviour
    {
        /// <summary>
        /// Holds the Google Play market code until SetMarketType replaces it; the Android proxy
        /// sends this value when requesting the advertising ID.
        /// </summary>
        protected string MarketType = AnalyticsFacade.GOOGLE_PLAY;

        public event AdvertisingIdReceivedCallback OnAdvertisingIdReceived;
        public event LogCallback OnLog;
    
        public abstract void StartKontagentSession(String apiKey, PeakAnalyticsMode mode);
        public abstract void StartPeakAPISession(String apiKey, PeakAnalyticsMode mode);
        public abstract void StopSession();
        /// <summary>
        /// Default values come from the type named at the call site; the facade always passes all
        /// seven arguments, so these defaults are not used on that path.
        /// </summary>
        public abstract void SendEvent(String n, int? l = 0, int? v = 0, String st1 = null, String st2 = null, String st3 = null, String data = null);
        public abstract void SendDeviceInfo(String data = null);
        public abstract String GetAnalyticsUserId();
        public abstract void RequestAdvertisingId();
        public abstract String GetDeviceId();

        public abstract void OnPause();
        public abstract void OnResume();

        /// <summary>
        /// If nothing is subscribed, the null check makes this a no-op.
        /// </summary>
        public void NativeCallAdvertisingIdReceived(String adId) {
            if (null != OnAdvertisingIdReceived) {
                OnAdvertisingIdReceived(adId);
            }
        }
    
        public void NativeCallLog(String message) {
            if (null != OnLog) {
                OnLog(message);
            }
        }
        /// <summary>
        /// Unity calls this with true when the application pauses and false when it resumes.
        /// </summary>
        private void OnApplicationPause(bool isPaused) {
            if (isPaused) {
                OnPause();
            } else {
                OnResume();
            }
        }

        /// <summary>
        /// Ends the session on exit through the platform's own StopSession.
        /// </summary>
        private void OnApplicationQuit() {
            StopSession();
        }

        public void SetMarketType (String marketType) {
            MarketType = marketType;
        }
    }
}
