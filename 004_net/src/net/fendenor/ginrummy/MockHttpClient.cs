/*
 * Fakes the HTTP client for tests. Each request is routed on a substring of its URL to a handler,
 * which builds a canned JSON response and passes it to the success callback straight away. Some
 * answers are inline JSON strings; others are read from files under the project's test assets
 * folder. The error and progress callbacks are never used, and a request whose URL matches none of
 * the routes gets no callback at all. Most handlers also log their reply through the injected
 * logger.
 */
using System;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using System.IO;
using System.Text;

namespace net.fendenor.ginrummy
{
	public class MockHttpClient : IHttpClient
	{
		/// <summary>
		/// Resolved against the process working directory, which in the Unity editor is the project
		/// root.
		/// </summary>
		private const string jsonFilePath = "Assets/Editor/Test/JsonFiles/";

		[Inject]
		public IPeakLogger logger { get; set; }

		public string userId = "-1047";

		/// <summary>
		/// Reads a whole fixture file under jsonFilePath; if the file is missing, StreamReader
		/// throws.
		/// </summary>
		public static string GetJsonString(string fileName) {
			StreamReader reader = new StreamReader(jsonFilePath + fileName);
			return reader.ReadToEnd();
		}

		#region IHttpClient implementation

		public void Send (HttpRequest request, SuccessCallback responseCallback = null, ErrorCallback errorCallback = null, ProgressCallback progressCallback = null)
		{
			logger.I ("MockHttpClient : REQ " + request.Url);
			// Routes are tried in order and the first URL substring found wins. Level-up events
			// and feature list requests share the same feature response.
			if (request.Url.Contains ("mobile/login")) {
				HandleLoginRequest (request, responseCallback);
			}else if (request.Url.Contains ("inbox/collect")) {	
				HandleInboxCollect (request, responseCallback);
			}else if (request.Url.Contains ("fb_request/send")) {	
				HandleCoinSend (request, responseCallback);
			}else if (request.Url.Contains ("leaderboard")) {	
				HandleLeaderboardRequest (request, responseCallback);
			} else if (request.Url.Contains("game_event/level_up")) {
				HandleFeatureRequest(request, responseCallback);
			} else if (request.Url.Contains ("get_products")) {	
				HandleGetProductsRequest (request, responseCallback);
			} else if (request.Url.Contains("feature/get_list")) {
				HandleFeatureRequest(request, responseCallback);
			}
		}

		private void HandleGetProductsRequest (HttpRequest request, SuccessCallback responseCallback)
		{
			string responseJson = GetJsonString ("PaymentProductsResponse.json");
			logger.I ("MockHttpClient : RES " + responseJson);
			HttpResponse response = new HttpResponse (request.Url, request.RequestId, responseJson, null, null, null);
			responseCallback (response);
		}

		/// <summary>
		/// Answers every login with the same fixed payload, whatever the request holds. The payload
		/// has a status, hash and web token, two server entries, a user record, A/B test groups,
		/// and feature settings in which the private table trial is inactive.
		/// </summary>
		public void HandleLoginRequest(HttpRequest request, SuccessCallback responseCallback = null) {
			string responseJson = "{\"status\":\"ok\",\"hash\":\"d0b339fe83f2dbe473766bf7f12b5435\",\"web_token\":" +
				"\"dWlkPS0xMDA5JnRpbWU9MTQ3MDc0NjQwNiZoYXNoPWRlMTRiZTA3MmY1NGNiOGQ0OTVhOWJlN2EwODQ4MTZj\"," +
				"\"servers\":[{\"url\":\"10.96.11.17\",\"port\":\"7679\"},{\"url\":\"10.96.11.17\",\"port\":\"7679\"}],\"user\":{\"id\":\"-1009\",\"is_paid\":false,\"new_install\":false},\"force_update\":false,\"new_version\":false,\"ab_test\":[{\"name\":\"private_table\",\"group\":1,\"type\":\"AllUsers\",\"description\":\"A - permanent\",\"tracking_request_type\":1},{\"name\":\"tournament\",\"group\":1,\"type\":\"AllUsers\",\"description\":\"A - on\",\"tracking_request_type\":3}],\"features\":{\"search_table\":{\"active\":false,\"rules\":{\"minimum_amount\":1500000}},\"private_table\":{\"active\":false,\"countdown\":0,\"trial\":{\"active\":false,\"countdown\":0,\"trial_time\":86400},\"rules\":{\"minimum_level\":3,\"minimum_package_amount\":225000}}}}";
			logger.I ("MockHttpClient : RES " + responseJson);
			HttpResponse response = new HttpResponse (request.Url, request.RequestId, responseJson, null, null, null);
			responseCallback (response);
		}

		public void HandleInboxCollect(HttpRequest request, SuccessCallback responseCallback = null) {

			string responseJson = string.Empty;
			string itemIds;
			// Reads the comma-separated ids form field. A single id equal to the first literal
			// gets a success entry, and a single id equal to the second gets a fail entry. Two or
			// more ids get a combined reply with one success and two fails, whichever ids they
			// are. A missing field or an unknown single id leaves the body empty, and that empty
			// body is still passed to the success callback.
			if (request.FormFields.TryGetValue("ids", out itemIds)) {
				string[] itemIdsArray = itemIds.Split(',');
				if (itemIdsArray.Length > 0) {
					if (itemIdsArray.Length == 1) {
						// is there any success request
						if (Array.Exists(itemIdsArray, s => s.Equals("675955825"))) { // #(1)
							responseJson = "{\"success\":true,\"data\":{\"success\":[" +
								"{\"id\":675955825,\"uid\":\"10153067075482928\",\"type\":2,\"chips\":1500,\"extra_params\":{\"level\":15},\"expire_date\":null}" +
								"],\"fail\":[],\"expired\":[],\"limit_fail\":[]}}";
						} else if (Array.Exists(itemIdsArray, s => s.Equals("1932"))) { // #(2) FAIL
							responseJson = "{\"success\":true,\"data\":{\"success\":[],\"fail\":[{\"expireDate\":1460667600000,\"extraParams\":{\"sender\":{\"uid\":\"10154047479687598\",\"name\":\"Sample Sender\",\"level\":\"12\"},\"facebook_request_id\":\"981640871891f890\"},\"avatarUid\":10154047479687598,\"seen\":true,\"chips\":50,\"id\":1932,\"type\":1}],\"expired\":[],\"limit_fail\":[]}}";
						}
					} else {// #(1) & #(2)
						responseJson = "{\"success\":true,\"data\":{\"success\":[{\"expireDate\":1459371600000,\"extraParams\":\"{\\\"chip_history_event_type\\\":29,\\\"share_type\\\":1}\",\"avatarUid\":0,\"seen\":true,\"chips\":67,\"id\":1915,\"type\":3}],\"fail\":[{\"expireDate\":1460667600000,\"extraParams\":{\"sender\":{\"uid\":\"10154047479687598\",\"name\":\"Sample Sender\",\"level\":\"12\"},\"facebook_request_id\":\"981640871891f890\"},\"avatarUid\":10154047479687598,\"seen\":true,\"chips\":50,\"id\":1932,\"type\":1},{\"expireDate\":1460667600000,\"extraParams\":{\"sender\":{\"uid\":\"10154047479687598\",\"name\":\"Sample Sender\",\"level\":\"12\"},\"share_type\":1,\"chip_history_event_type\":36},\"avatarUid\":10154047479687598,\"seen\":true,\"chips\":50,\"id\":1933,\"type\":4}],\"expired\":[],\"limit_fail\":[]}}";
					}
				}
			}

			HttpResponse response = new HttpResponse (request.Url, request.RequestId, responseJson, null, null, null);
			logger.I ("MockHttpClient : RES " + responseJson);
			responseCallback (response);

		}

		public void HandleCoinSend(HttpRequest request, SuccessCallback responseCallback = null) {
			// Every coin send is answered with success, whichever uids were sent.
			string responseJson = "{\"success\":true}";
			HttpResponse response = new HttpResponse (request.Url, request.RequestId, responseJson, null, null, null);
			logger.I ("MockHttpClient : RES " + responseJson);
			responseCallback (response);
		}


		/// <summary>
		/// Timeouts have no effect because every reply is delivered immediately.
		/// </summary>
		public void SetTimeout (float timeout)
		{
			// no-op
		}


		#endregion
		public void HandleLeaderboardRequest (HttpRequest request, SuccessCallback responseCallback = null){
			// Reads the leaderboard fixture line by line and joins the lines with no separator, so
			// the JSON must not depend on line breaks inside string values.
			StreamReader strReader = new StreamReader("Assets/Editor/Test/JsonFiles/integrationtests/leaderboard.json");
			string tempString = null;
			StringBuilder fileContent = new StringBuilder();
			while ((tempString = strReader.ReadLine()) != null) {
				fileContent.Append(tempString);
			}
			HttpResponse response = new HttpResponse (request.Url, request.RequestId, fileContent.ToString (), null, null, null);
			responseCallback (response);
		}

		public void HandleFeatureRequest(HttpRequest request, SuccessCallback responseCallback = null) {
			// Unlike the feature block in the login reply, this one has the private table trial
			// active with a countdown of 15, so these routes report a different trial state from
			// the one login gave.
			string responseJson = "{\"search_table\":{\"active\":false,\"rules\":{\"minimum_amount\":1500000}},\"private_table\":{\"active\":false,\"countdown\":0,\"trial\":{\"active\":true,\"countdown\":15,\"trial_time\":86400},\"rules\":{\"minimum_level\":3,\"minimum_package_amount\":225000}}}";
			HttpResponse response = new HttpResponse(request.Url, request.RequestId, responseJson, null, null, null);
			responseCallback(response);
		}
	}
}
