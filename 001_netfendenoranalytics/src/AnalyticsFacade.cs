using System;
using net.fendenor.analytics;
using UnityEngine;

namespace net.fendenor.analytics
{
    /// <summary>
    /// Facade object for Analytics.
    /// </summary>
    public class AnalyticsFacade
    {
        public static readonly String Version = "107";

        public const String GOOGLE_PLAY = "1";
        public const String AMAZON = "4";
        
        private static int counter = 0;
        private static AnalyticsFacade instance = null;

        /// <summary>
        /// Singleton Pattern
        /// Provides global point of access for AnalyticsFacade.
        /// </summary>
        public static AnalyticsFacade Instance {
            // Lazy creation is not locked, so the first access must happen on the main thread,
            // where Unity allows creating game objects.
            get { return instance ?? (instance = new AnalyticsFacade ());}
        }


        private AnalyticsProxy proxy;

        public event AdvertisingIdReceivedCallback OnAdvertisingIdReceived;
        public event LogCallback OnLog;

        private AnalyticsFacade() {
            // OnLog can have no subscribers yet at this point, so messages logged during
            // construction are dropped.
            Log("Analytics initialization started. Version:" + Version);
            CreatePlatformSpecificProxy();
            // Subscriptions are made after creation, so the proxy cannot report anything before
            // this line.
            proxy.OnLog += Log;
            proxy.OnAdvertisingIdReceived += AdvertisingIdReceived;
        }

        /// <summary>
        /// Creates proxy object depending on the execution platform.
        /// </summary>
        private void CreatePlatformSpecificProxy() {
            // The counter makes each proxy's object name unique; the native side uses that name to
            // send callbacks back.
            counter++;
            var proxyObject = new GameObject();
            proxyObject.name = "AnalyticsProxy-" + counter;
            // Keeps the proxy alive across scene loads so sessions and pending callbacks survive.
            UnityEngine.Object.DontDestroyOnLoad(proxyObject);

            // Platforms not listed below throw, and since this runs from the constructor, Instance
            // stays null and the next access tries again, leaving another proxy object behind.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Log("Creating Proxy for platform 'IOS'");
                proxy = proxyObject.AddComponent<IOSAnalyticsProxy>();
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                Log("Creating Proxy for platform 'Android'");
                var androidProxy = proxyObject.AddComponent <AndroidAnalyticsProxy>();
                androidProxy.SetMaster(proxyObject);
                proxy = androidProxy;
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor
                || Application.platform == RuntimePlatform.WindowsPlayer
                || Application.platform == RuntimePlatform.OSXEditor
                || Application.platform == RuntimePlatform.OSXPlayer)
            {
                Log("Creating Proxy for platform 'Editor'");
                proxy = proxyObject.AddComponent <EditorAnalyticsProxy>();
            }
            else
            {
                throw new Exception("Unsupported analytics system.");
            }
        }

        /// <summary>
        /// Takes GOOGLE_PLAY or AMAZON; the default is GOOGLE_PLAY.
        /// </summary>
        public void SetMarketType (String market) {
            proxy.SetMarketType (market);
        }

        private void Log(String message) {
            if (OnLog != null) {
                OnLog(message);
            }
        }
    
        private void AdvertisingIdReceived(String adId) {
            if (null != OnAdvertisingIdReceived) {
                OnAdvertisingIdReceived(adId);
            }
        }

    
        /// <summary>
        /// Initializes/Starts Kontagent session with given parameters.
        /// </summary>
        /// <param name="apiKey">APP_ID and API KEY of the Kontagent app</param>
        /// <param name="mode">Session environment (production or test).</param>
        public void StartKontagentSession (String apiKey, PeakAnalyticsMode mode) {
            proxy.StartKontagentSession(apiKey, mode);
        }
    
        /// <summary>
        /// Initializes/Starts PeakAPI session with given parameters.
        /// </summary>
        /// <param name="apiKey">The API key for the PeakAPI integration</param>
        /// <param name="mode">Session environment (production or test).</param>
        public void StartPeakAPISession(String apiKey, PeakAnalyticsMode mode) {
            proxy.StartPeakAPISession(apiKey, mode);
        }

        /// <summary>
        /// Stops all current and future sessions.
        /// </summary>
        public void StopSession() {
            proxy.StopSession();
        }
    
        /// <summary>
        /// Sends a new event to the analytics backend.
        /// </summary>
        /// <param name="n">Event name.</param>
        /// <param name="l">Parameter: int level</param>
        /// <param name="v">Parameter: int value.</param>
        /// <param name="st1">Parameter: String sub type1.</param>
        /// <param name="st2">Parameter: String sub type2.</param>
        /// <param name="st3">Parameter: String sub type3.</param>
        /// <param name="data">Parameter: String json formatted data.</param>
        public void SendEvent(String n, int? l = default(int?), int? v = default(int?), String st1 = null, String st2 = null, String st3 = null, String data = null) {
            proxy.SendEvent (n, l, v, st1, st2, st3, data);
        }
        
        public void SendDeviceInfo(String data = null) {
            proxy.SendDeviceInfo(data);
        }

        public String GetAnalyticsUserId() {
            return proxy.GetAnalyticsUserId();
        }

        /// <summary>
        /// The result is delivered through the OnAdvertisingIdReceived event.
        /// </summary>
        public void RequestAdvertisingId() {
            proxy.RequestAdvertisingId();
        }
    
        /// <summary>
        /// Returns device id for app and device.
        /// </summary>
        public String GetDeviceId() {
            return proxy.GetDeviceId();
        }
    }


    public delegate void AdvertisingIdReceivedCallback (String adId);

    public delegate void LogCallback (String logMessage);

    public enum PeakAnalyticsMode
    {
        Production = 0,
        Test = 1
    }

    public delegate void SimpleAction ();
}
