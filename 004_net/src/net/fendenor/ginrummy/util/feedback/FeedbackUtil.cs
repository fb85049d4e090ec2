/*
 * FeedbackModel is an immutable report built through its fluent Builder; its constructor stamps a
 * time, a salted MD5 hash of uid and time, and a source worked out from BuildInfo. FeedbackHelper
 * posts a model as a form to appModel.FeedbackUrl with the web token header, keeping the model and
 * callbacks in fields for the response handlers. A body status of 200 fires the success callback.
 * Any other outcome goes through OnError, which resends while a model is stored and otherwise
 * reports to the error callback.
 */
using UnityEngine;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;

namespace net.fendenor.ginrummy.util.feedback
{
    public class FeedbackModel
    {
        public readonly string uid;
        public readonly string name;
        public readonly string email;
        public readonly string message;
        public readonly string log;
        public readonly Source source;
        public readonly string lang;
        public readonly long time;
        public readonly byte[] screenshot;
        public readonly string hash;
        public readonly string feedbackGroupId;
        /// <summary>
        /// A value of 0 is the only case in which a successful send is followed by a
        /// FeedbackRequest to the network service.
        /// </summary>
        public readonly short autoReport;

        private FeedbackModel(string uid, string name, string email, string message, string log, Source source, string lang, byte[] screenshot,
            string feedbackGroupId, short autoReport)
        {
            this.uid = uid;
            this.name = name;
            this.email = email;
            this.message = message;
            this.log = log;
            this.source = source;
            this.lang = lang;
            // The timestamp from CommonUtil is divided by 1000 with integer division, dropping any
            // remainder.
            this.time = CommonUtil.GetUnixTimestamp() / 1000;
            this.screenshot = screenshot;
            // The hash reads uid and time, so it has to be computed after both are assigned;
            // moving it earlier would hash a null uid and a zero time.
            this.hash = CalculateHash();
            // This replaces the source passed in: iOS builds give ios, Amazon-market builds give
            // amazon and every other build gives android, whichever of android() or ios() was
            // called on the builder.
            this.source = CalculateSource();
            this.feedbackGroupId = feedbackGroupId;
            this.autoReport = autoReport;
        }

        /// <summary>
        /// Each setter stores one value and returns the same builder for chaining; a value that is
        /// never set reaches the model as null, zero or default(Source).
        /// </summary>
        public class Builder
        {
            private string _uid;
            private string _name;
            private string _email;
            private string _message;
            private string _log;
            private Source _source;
            private string _lang;
            private byte[] _screenshot;
            private string _feedbackGroupId;
            private short _autoReport;

            public Builder()
            {
            }

            public Builder uid(string uid)
            {
                this._uid = uid;
                return this;
            }

            public Builder name(string name)
            {
                this._name = name;
                return this;
            }

            public Builder email(string email)
            {
                this._email = email;
                return this;
            }

            public Builder message(string message)
            {
                this._message = message;
                return this;
            }

            public Builder log(string log)
            {
                this._log = log;
                return this;
            }

            public Builder android()
            {
                this._source = Source.android;
                return this;
            }

            public Builder ios()
            {
                this._source = Source.ios;
                return this;
            }

            public Builder language(string language)
            {
                this._lang = language;
                return this;
            }

            public Builder screenshot(byte[] screenshot)
            {
                this._screenshot = screenshot;
                return this;
            }

            public Builder feedbackGroupId(string feedbackGroupId)
            {
                this._feedbackGroupId = feedbackGroupId;
                return this;
            }

            public Builder autoReport(short autoReport)
            {
                this._autoReport = autoReport;
                return this;
            }

            public FeedbackModel build()
            {
                return new FeedbackModel(_uid, _name, _email, _message, _log, _source, _lang, _screenshot, _feedbackGroupId, _autoReport);
            }
        }

        private string CalculateHash()
        {
            // The time is concatenated as decimal text between uid and the fixed salt before
            // hashing.
            return CommonUtil.GetMD5FromString(this.uid + this.time + "FEEDBACK_HASH_SALT");
        }

        private Source CalculateSource()
        {
            if (BuildInfo.isIOS()) return Source.ios;
            return BuildInfo.isAmazonMarket() ? Source.amazon : Source.android;
        }
    }

    public class FeedbackHttpResponse
    {
        public string message;
        public int status;
    }

    /// <summary>
    /// Holds one pending feedback and its callbacks in fields; calling SendFeedback again before a
    /// response arrives replaces them, so the earlier response is handled with the newer state.
    /// </summary>
    public class FeedbackHelper
    {
        [Inject] public IHttpClient httpClient { get; set; }

        [Inject] public INetworkService networkService { get; set; }

        [Inject] public AppModel appModel { get; set; }

        [Inject] public IPeakLogger logger { get; set; }

        private SuccessCallback successCallback;
        private ErrorCallback errorCallback;
        private FeedbackModel feedback;

        public delegate void SuccessCallback();

        public delegate void ErrorCallback(string message, int status);

        public FeedbackHelper()
        {
        }

        public void SendFeedback(FeedbackModel feedback, SuccessCallback successCallback = null, ErrorCallback errorCallback = null)
        {
            this.logger.D("Sending feedback message");
            if (!IsValid(feedback)) {
                errorCallback("Feedback message is not valid", -1);
                return;
            }

            // Stored so the HTTP handlers, which run on response, can reach the callbacks and the
            // model.
            this.successCallback = successCallback;
            this.errorCallback = errorCallback;
            this.feedback = feedback;

            SendFeedback();
        }

        public bool IsValid(FeedbackModel message)
        {
            return true;
        }

        private void SendFeedback()
        {
            if (this.feedback != null) {
                HttpRequest req = PrepareHttpRequest(this.feedback);
                httpClient.Send(req, OnHttpSuccess, OnHttpError);
            }
        }

        private HttpRequest PrepareHttpRequest(FeedbackModel feedback)
        {
            // group_id and auto_report are appended to an empty string, so a null group id goes
            // out as empty text and the short goes out as its number; lang is always the literal
            // "en".
            HttpRequest.Builder builder = new HttpRequest.PeakBuilder(appModel.FeedbackUrl, RequestMethod.POST)
                .AddHeader("token", appModel.web_token)
                .AddFormField("uid", feedback.uid)
                .AddFormField("message", feedback.message)
                .AddFormField("log", feedback.log)
                .AddFormField("source", feedback.source.ToString())
                .AddFormField("lang", "en")
                .AddFormField("time", feedback.time.ToString())
                .AddFormField("hash", feedback.hash)
                .AddFormField("device", BuildInfo.DeviceManufacturer + " - " + BuildInfo.DeviceModel)
                .AddFormField("group_id", feedback.feedbackGroupId + "")
                .AddFormField("auto_report", feedback.autoReport + "")
                .EnableLog();
            // Optional parts are added only when set, so a missing name, email or screenshot
            // leaves no field in the form.
            if (feedback.name != null) builder.AddFormField("name", feedback.name);
            if (feedback.email != null) builder.AddFormField("email", feedback.email);
            if (feedback.screenshot != null) builder.AddBinaryData("screenshot", feedback.screenshot);
            HttpRequest result = builder.Build();
            return result;
        }

        public void OnHttpSuccess(HttpResponse response)
        {
            FeedbackHttpResponse feedbackHttpResponse = JsonUtility.FromJson<FeedbackHttpResponse>(response.Text);
            logger.D("Feedback response : " + response.Text);
            // Success is decided by the status field inside the JSON body, not by the HTTP layer
            // having called this handler.
            if (feedbackHttpResponse.status == 200)
            {
                // The FeedbackRequest is nested inside this check, so it is sent only when a
                // success callback was supplied.
                if (successCallback != null)
                {
                    successCallback();

                    if (feedback != null && feedback.autoReport == 0)
                    {
                        FeedbackRequest req = new FeedbackRequest();
                        req.uuid = feedback.feedbackGroupId;
                        networkService.Send(req);
                    }
                }
            } else
            {
                OnError(feedbackHttpResponse.message, feedbackHttpResponse.status);
            }

            feedback = null;
        }

        public void OnHttpError(HttpError error)
        {
            // Transport failures carry status -1, the same value the validity check reports.
            OnError(error.Text, -1);
            feedback = null;
        }

        private void OnError(string message, int status)
        {
            // A stored model triggers a resend instead of an error report. Both handlers clear the
            // model right after OnError returns. So if the resent request's response arrives after
            // that, it finds no model, and any further error reaches the error callback, if one
            // was given.
            if (feedback != null) {
                logger.I("Retry to send feedback again.", null);
                SendFeedback();
            }
            else {
                if (errorCallback != null) {
                    errorCallback(message, status);
                }
            }
        }
    }
}
