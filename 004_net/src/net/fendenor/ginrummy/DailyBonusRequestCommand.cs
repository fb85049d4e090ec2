/*
 * Queries the daily bonus over HTTP with the app's web token. When the reply parses, it stores the
 * data on the app model, flags the lobby as having received it and dispatches the daily bonus
 * signal. The command is retained across the request and released on every path.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class DailyBonusRequestCommand : Command
	{
		[Inject]
		public IHttpClient httpClient { get; set; }
		[Inject]
		public IPeakLogger logger { get; set; }
		[Inject]
		public AppModel appModel { get; set; }
		[Inject]
		public LobbyModel lobbyModel { get; set; }
		[Inject]
		public DailyBonusSignal dailyBonusSignal { get; set; }

		public override void Execute()
		{
			Retain();
			QueryDailyBonus();
		}

		private void QueryDailyBonus()
		{
			HttpRequest request = new HttpRequest.PeakBuilder(appModel.DailyBonusUrl, RequestMethod.GET)
				.AddHeader("token", appModel.web_token)
				.EnableLog()
				.Build();
			httpClient.Send(request, new SuccessCallback(HttpSuccess), new ErrorCallback(HttpError));
		}

		private void HttpSuccess(HttpResponse response)
		{
			DailyBonusData dailyBonusData = TryToParseSuccessResponse(response);
			// A reply that fails to parse is dropped without touching either model or dispatching.
			if(dailyBonusData == null)
			{
				Release();
				return;
			}
			// Both model updates come before the dispatch, so listeners read the new data.
			lobbyModel.didReceiveDailyBonusResponse = true;
			appModel.dailyBonusData = dailyBonusData;
			dailyBonusSignal.Dispatch();
			Release();
		}

		private void HttpError(HttpError error)
		{
			logger.I("Daily Bonus Error: " + error.Text);
			Release();
		}

		private DailyBonusData TryToParseSuccessResponse(HttpResponse response)
		{
			// A parse exception is logged as a warning and turned into null, which the caller
			// treats as no bonus.
			DailyBonusData dailyBonusData = null;
			try{
				dailyBonusData = JsonUtility.FromJson<DailyBonusData>(response.Text);
			}catch(System.Exception){
				logger.W("DailyBonus response can not be parsed.");
			}
			return dailyBonusData;
		}
	}
}
