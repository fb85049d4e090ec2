/*
 * Button view that opens a data-request page in a web view. OnPressed shows a loading widget,
 * listens once for the pin response and dispatches the pin request. The response handler builds
 * the page URL from WellezoModel data, the system language and isUserBanned, then hands it to
 * GdprWebViewHelper.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class DataRequestButton : View
    {
        [SerializeField]
        private bool autoShow;

        [SerializeField]
        private bool isUserBanned;

        [Inject]
        public WellezoModel WellezoModel { get; set; }

        [Inject]
        public GdprWebViewHelper GdprWebViewHelper { get; set; }

        [Inject]
        public WellezoPinResponseSignal WellezoPinResponseSignal { get; set; }

        [Inject]
        public WellezoPinRequestSignal WellezoPinRequestSignal { get; set; }

        [Inject]
        public LoadingWidgetController LoadingWidgetController { get; set; }

        protected override void Start()
        {
            base.Start();

            // With autoShow set, the button is visible only when GdprEnabled is true in the model.
            if(autoShow)
            {
                gameObject.SetActive(WellezoModel.GdprEnabled);
            }
        }

        public void OnPressed()
        {
            LoadingWidgetController.ShowLoadingWidget(10, 0f);

            // AddOnce detaches the handler after the first response; each press adds a new one.
            WellezoPinResponseSignal.AddOnce(OnWellezoPinResponse);
            WellezoPinRequestSignal.Dispatch();
        }

        private void OnWellezoPinResponse(bool success)
        {
            // If the pin request fails, the URL still opens, with an empty pin; banned is sent as
            // 1 or 0.
            string pin = success ? WellezoModel.pinData.pin : string.Empty;
            string url = string.Format("{0}dataRequest.html?client=unity&zid={1}&pin={2}&appId={3}&csUrl={4}&gdprBaseUrl={5}&language={6}&banned={7}",
                WellezoModel.gdprData.popup_url, WellezoModel.wellezoData.zid, pin, WellezoModel.wellezoData.app_id, WellezoModel.wellezoData.cs_site_url, WellezoModel.wellezoData.privacy_site_url, LanguageHelper.Get2LetterISOCodeFromSystemLanguage(), isUserBanned ? 1 : 0);

            GdprWebViewHelper.OpenGdprPopup(url);
        }
    }
}
