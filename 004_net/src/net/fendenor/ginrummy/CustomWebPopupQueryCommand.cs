/*
 * Fetches the custom web popup settings over HTTP using the app's web token and stores the parsed
 * reply on the lobby model. When the reply carries inbox details for a popup not meant for the
 * lobby, they become an exclusive offer that is signalled to listeners. The command is retained
 * while the request is in flight and released on each success and error path. An error clears the
 * stored reply.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.image;
using ErrorCallback = net.fendenor.gaminglib.http.ErrorCallback;
using UnityEngine;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
	public class CustomWebPopupQueryCommand : Command
	{
		[Inject]
		public IHttpClient httpClient { get; set; }
		[Inject]
		public net.fendenor.gaminglib.logger.IPeakLogger logger { get; set; }
		[Inject]
		public AppModel appModel { get; set; }
		[Inject]
		public LobbyModel lobbyModel { get; set; }
		[Inject]
		public IImageRepository imageRepository { get; set; }
		[Inject]
		public ExclusiveOfferAddedSignal exclusiveOfferAddedSignal { get; set; }
		[Inject]
		public ExclusiveOfferManager exclusiveOfferManager { get; set; }		

		public override void Execute()
		{
			// Retain keeps the command from finishing when Execute returns. Each callback path
			// ends with Release.
			Retain();
			HttpRequest request = new HttpRequest.PeakBuilder(appModel.CustomWebPopupUrl, RequestMethod.GET)
				.AddHeader("token", appModel.web_token)
				.EnableLog()
				.Build();

			httpClient.Send(request, new net.fendenor.gaminglib.http.SuccessCallback(HttpSuccess), new ErrorCallback(HttpError));
		}

		private void HttpSuccess(HttpResponse response)
		{
			// An empty or missing body leaves any previously stored reply untouched and only
			// releases the command.
			if (response == null || string.IsNullOrEmpty(response.Text))
			{
				Release();
				return;
			}
			CustomWebPopupResponse customWebPopupResponse = JsonUtility.FromJson<CustomWebPopupResponse>(response.Text);
			// The receive time is stamped locally after parsing and serves as the base for the
			// offer's expiry.
			customWebPopupResponse.receiveTime = System.DateTime.Now;
			lobbyModel.customWebPopupResponse = customWebPopupResponse;
			AddOfferToInbox(customWebPopupResponse);
			Release();
		}

		private void HttpError(HttpError error)
		{
			logger.I("Custom Web Popup Query Error: " + error.Text);
			lobbyModel.customWebPopupResponse = null;
			Release();
		}

		private void AddOfferToInbox(CustomWebPopupResponse response)
		{
			// No offer is made unless the reply has inbox data and a popup URL and is not flagged
			// for the lobby.
			if (response == null || response.data == null || response.data.inbox == null 
				|| response.data.show_in_lobby || string.IsNullOrEmpty(response.data.popup_url))
			{
				return;
			}
			var customWebPopupInbox = response.data.inbox;
			var offer = new ExclusiveOfferData();
			// A positive countdown sets expiry that many seconds after receipt, so 3600 gives one
			// hour later. Zero or less leaves the default DateTime.
			offer.expirationDate = customWebPopupInbox.countdown > 0 ? 
				response.receiveTime.AddSeconds(customWebPopupInbox.countdown) : default(System.DateTime);
			offer.header = customWebPopupInbox.header;
			offer.description = customWebPopupInbox.description;
			offer.buyButtonText = customWebPopupInbox.button;
			offer.campaignType = Campaign.Type.custom_webview;
			if(!string.IsNullOrEmpty(customWebPopupInbox.icon_url))
			{
				// The image callbacks set fields on the same offer object that is dispatched
				// below, so an image arriving later still lands on that object.
				var request = new ImageRequest.Builder(customWebPopupInbox.icon_url)
				.OnSuccess(texture => offer.icon = texture).Build();
				imageRepository.RequestImage(request);
			}
			if(!string.IsNullOrEmpty(customWebPopupInbox.button_image_url))
			{
				var request = new ImageRequest.Builder(customWebPopupInbox.button_image_url)
				.OnSuccess(texture => offer.buyButtonSprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), 
					Vector2.zero)).Build();
				imageRepository.RequestImage(request);
			}

			exclusiveOfferAddedSignal.Dispatch(offer); 
		}
	}

	/// <summary>
	/// Shape of the JSON reply. receiveTime is filled in after parsing here rather than taken from
	/// the body.
	/// </summary>
	[System.Serializable]
	public class CustomWebPopupResponse
	{
		public CustomWebPopupData data;
		public System.DateTime receiveTime;
		public bool shownOnLobby;
	}

	[System.Serializable]
	public class CustomWebPopupData
	{
		public string popup_url;
		public CustomWebPopupInbox inbox;
		public bool show_in_lobby;
	}

	[System.Serializable]
	public class CustomWebPopupInbox
	{
		public string header;
		public string description;
		public string button;
		public string icon_url;
		public string button_image_url;
		/// <summary>
		/// Seconds until the inbox offer expires; zero or less means no expiry date is set.
		/// </summary>
		public long countdown;
	}
}
