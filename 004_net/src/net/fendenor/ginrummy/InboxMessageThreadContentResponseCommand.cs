/*
 * Adds one thread's messages to the inbox model when the response reports success. Unsuccessful
 * responses change nothing.
 */
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class InboxMessageThreadContentResponseCommand : Command
    {
        [Inject]
        public InboxMessageThreadContentResponse InboxMessageThreadContentResponse { get; set; }

        [Inject]
        public InboxMessageModel InboxMessageModel { get; set; }

        public override void Execute()
        {
            if (!InboxMessageThreadContentResponse.isSuccess())
            {
                return;
            }

            InboxMessageModel.AddThreadMessages(InboxMessageThreadContentResponse);
        }
    }
}
