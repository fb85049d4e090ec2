/*
 * Handles a server request for feedback by building an automatic feedback report and handing it to
 * the feedback helper. The report holds the current user's uid, name and email, plus the logger's
 * stored logs, and uses the response's uuid as the feedback group id. The helper reports back
 * through one of two callbacks, and each of them only writes a log line with the same group id.
 */
using net.fendenor.ginrummy.util.feedback;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
   public class FeedbackResponseCommand : Command
    {
        [Inject]
        public FeedbackResponse feedbackResponse { get; set; }
        [Inject]
        public FeedbackHelper feedbackHelper { get; set; }
        [Inject]
        public net.fendenor.gaminglib.logger.IPeakLogger logger { get; set; }
        [Inject]
        public UserModel userModel { get; set; }

        public override void Execute()
        {
            logger.I("Feedback is requested by server for feedbackGroupId = " + feedbackResponse.uuid);
            // The message is empty, autoReport is 1 and the language is fixed to "en". The report
            // therefore carries only user details and logs.
            FeedbackModel feedbackModel = new FeedbackModel
                    .Builder()
                    .uid(userModel.user.uid.ToString())
                    .email(GetEmail())
                    .language("en")
                    .message(string.Empty)
                    .log(PrepareLogs())
                    .name(userModel.user.name)
                    .feedbackGroupId(feedbackResponse.uuid)
                    .autoReport(1)
                    .build();
            feedbackHelper.SendFeedback(feedbackModel, OnSuccessfullySentFeedback, OnFailedToSendFeedback);
        }

        private string PrepareLogs()
        {
            // The logs are passed through string.Format, so a null result from ReadLogs becomes an
            // empty string rather than null.
            return string.Format("{0}", logger.ReadLogs());
        }

        private string GetEmail()
        {
            // A null email becomes an empty string, so the builder always gets a value.
            return userModel.user.email != null ? userModel.user.email : string.Empty;
        }

        private void OnSuccessfullySentFeedback()
        {
            logger.I("Feedback is sent for feedbackGroupId = " + feedbackResponse.uuid);
        }

        private void OnFailedToSendFeedback(string message, int errorCode)
        {
            logger.I("Feedback sending is failed for feedbackGroupId = " + feedbackResponse.uuid);
        }
    }
} 
