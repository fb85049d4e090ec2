/*
 * Chat request that carries a message text under the chat command code.
 */
namespace net.fendenor.ginrummy
{
    public class ChatRequest : GinRummyRequest
    {
        public string message;

        public ChatRequest()
        {
            command = ProtocolConstants.chatCommand;
        }
    }
}
