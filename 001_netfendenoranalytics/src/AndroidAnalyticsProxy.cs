/*
 * Android proxy that forwards every call to a Java object created by a static factory, turning the
 * mode enum and nullable ints into strings first. SetMaster has to run before any other method,
 * because every other method dereferences javaObject, which is null until SetMaster runs. The
 * facade calls SetMaster right after adding this component.
 */
using System;
using UnityEngine;

namespace net.fendenor.analytics
{
	class AndroidAnalyticsProxy : AnalyticsProxy
	{
	
		private AndroidJavaObject javaObject = null;
	
		public AndroidAnalyticsProxy() : base() {}
	
		public void SetMaster (GameObject owner) {
			// The owner's name, set by the facade to "AnalyticsProxy-N", is the only value passed
			// to the factory.
			AndroidJavaClass pluginClass = new AndroidJavaClass ("net.fendenor.analytics.PeakAnalyticsFactory");
			javaObject = pluginClass.CallStatic<AndroidJavaObject>("getAnalyticsInstance", owner.name);
		}
	
		public override void StartKontagentSession(String apiKey, PeakAnalyticsMode mode) {
			// Production is sent as "production"; every other mode is sent as "test".
			javaObject.Call("startKontagent", new object[]{apiKey, mode == PeakAnalyticsMode.Production ? "production" : "test"});
		}
	
		public override void StartPeakAPISession(String apiKey, PeakAnalyticsMode mode) {
			javaObject.Call("startPeakAPI", new object[]{apiKey, mode == PeakAnalyticsMode.Production ? "production" : "test"});
		}
	
		public override void StopSession() {
			javaObject.Call("stop");
		}
	
		public override void SendEvent(String n, int? l = null, int? v = null, String st1 = null, String st2 = null, String st3 = null, String data = null) {
			// A null level stays null; otherwise it becomes text, so 5 is sent as "5".
			var strL = l == null ? null : l.ToString();
			var strV = v == null ? null : v.ToString();
			javaObject.Call("sendEvent", new object[]{n, strL, strV, st1, st2, st3, data});
		}
	
		public override void SendDeviceInfo(String data = null) {
			javaObject.Call("sendDeviceInfo", new object[]{data});
		}
	
		public override String GetAnalyticsUserId() {
			return javaObject.Call<String>("getAnalyticsUserId");
		}
	
		public override void RequestAdvertisingId() {
			// Sends the current market code: "1" by default, or the last value given to
			// SetMarketType.
			javaObject.Call("getAdvertisingIdAsync", new object[]{MarketType});
		}

		public override String GetDeviceId() {
			return javaObject.Call<String>("getDeviceId");
		}

		/// <summary>
		/// Reached through the base class's OnApplicationPause(true).
		/// </summary>
		public override void OnPause() {
			javaObject.Call("onPause");
		}

		public override void OnResume() {
			javaObject.Call("onResume");
		}
	}
}
