/*
 * Base for outgoing requests; the subclass constructors here store their protocol command code in
 * command.
 */
using net.fendenor.gaminglib.network;
namespace net.fendenor.ginrummy
{
    public class GinRummyRequest : Request
    {
        public int command;
    }
}
