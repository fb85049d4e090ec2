/*
 * Feedback request identified by a uuid under the feedback command code.
 */
namespace net.fendenor.ginrummy
{
	public class FeedbackRequest : GinRummyRequest
	{
		public string uuid;
	
		public FeedbackRequest()
		{
			command = ProtocolConstants.feedbackRequestCommand;
		}
	}
}
