/*
 * Requests the player's PIN. It builds a URL from the model's base URL, app id and player id, then
 * POSTs a small JSON body with app id, token and JSON headers. Retain keeps the command alive
 * until a callback finishes. A success with status 0 stores the returned PinData in the model and
 * dispatches true. A non-zero status, a parse exception or an HTTP error all go through Fail,
 * which logs and dispatches false. Each of these paths ends with Release.
 */
using net.fendenor.ginrummy;
using strange.extensions.command.impl;
using net.fendenor.gaminglib.http;
using System.Text;
using net.fendenor.gaminglib.logger;
using UnityEngine;
using System;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy {
  public class WellezoPinCommand : Command {

    #region Injections
    [Inject] public IHttpClient httpClient { get; set; }
    [Inject] public IPeakLogger logger { get; set; }
    [Inject] public WellezoPinResponseSignal wellezoPinResponseSignal { get; set; }
    [Inject] public WellezoModel wellezoModel { get; set; }
    #endregion

    public override void Execute() {
      // A base B, app id 5 and zid 9 give B + "apps/5/players/9/pin"; no slash is inserted after
      // the base.
      string _url = string.Format("{0}apps/{1}/players/{2}/pin", wellezoModel.wellezoData.pin_generate_url, wellezoModel.wellezoData.app_id, wellezoModel.wellezoData.zid);
      byte[] parameterBytes = Encoding.UTF8.GetBytes("{\"send_current_if_exists\":true}");

      HttpRequest request = new HttpRequest.Builder(_url, RequestMethod.POST)
        .AddHeader("app-id", wellezoModel.wellezoData.app_id.ToString())
        .AddHeader("authorization", string.Format("token {0}", wellezoModel.wellezoData.ztoken))
        .AddHeader("auth-type", "user")
        .AddHeader("Content-Type", "application/json")
        .AddPostData(parameterBytes)
        .EnableLog()
        .Build();

      httpClient.Send(request, OnSuccess, OnError);
      // Holds the command open after Execute returns, until Fail or the success branch calls
      // Release.
      Retain();
    }

    void OnSuccess(HttpResponse response) {
      try {
        PinResponse pinResponse = JsonUtility.FromJson<PinResponse>(response.Text);
        if (pinResponse.IsSuccess()) {
          wellezoModel.pinData = pinResponse.data;
          logger.D("WellezoPin Retrieved");
          wellezoPinResponseSignal.Dispatch(true);
          Release();
        } else {
          Fail(pinResponse.error_data.message);
        }
      } catch (Exception e) {
        Fail(e.Message);
      }
    }

    void OnError(HttpError error) {
      Fail(error.Text);
    }

    void Fail(string error) {
      logger.D(string.Format("WellezoPinCommand Failed: {0}", error));
      wellezoPinResponseSignal.Dispatch(false);
      Release();
    }

    [Serializable]
    struct PinResponse {
      public int status_code;
      public ErrorData error_data;
      public PinData data;

      /// <summary>
      /// A zero status_code means success; any other value routes to Fail with error_data.message.
      /// </summary>
      public bool IsSuccess() {
        return status_code == 0;
      }
    }

    [Serializable]
    class ErrorData {
      public int code;
      public string category;
      public string details;
      public string message;
    }
  }

  [Serializable]
  public class PinData {
    public long app_id;
    public string pin;
    public long player_id;

    /// <summary>
    /// pin starts as an empty string rather than null, so a PinData created without a pin still
    /// holds a usable string.
    /// </summary>
    public PinData() {
      pin = string.Empty;
    }
  }
}
