/*
 * Passes a successful threads response to InboxMessageModel.Update. Failed responses are dropped
 * without any notice.
 */
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class InboxMessageThreadsResponseCommand : Command
    {
        [Inject]
        public InboxMessageThreadsResponse InboxMessageThreadsResponse { get; set; }

        [Inject]
        public InboxMessageModel InboxMessageModel { get; set; }

        public override void Execute()
        {
            if (!InboxMessageThreadsResponse.isSuccess())
            {
                return;
            }

            InboxMessageModel.Update(InboxMessageThreadsResponse);
        }
    }
}
