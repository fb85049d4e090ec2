/*
 * Base for commands that wait up to 30 seconds for a socket-driven result. A timeout or a socket
 * disconnect fails the command through CleanupOnError.
 */
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.network;
namespace net.fendenor.ginrummy
{
    public class RetainedSocketCommand : AttributedCommand
    {
        public override void Execute()
        {
            Retain();
            StartTimer(30);
            StartListeningSocketChanges();
        }

        public override void CommandTimeouted()
        {
            CleanupOnError("Command timeouted.");
        }

        public override void SocketDisconnected(SocketState state)
        {
            CleanupOnError("Socket disconnected.");
        }

        /// <summary>
        /// Subclasses end their wait through this method or CleanupOnSuccess. Both stop the timer
        /// and socket listening before Release; only this one calls Fail, which stops the chain.
        /// </summary>
        public virtual void CleanupOnError(string message = "Retained socket command failed.")
        {
            StopTimer();
            StopListeningSocketChanges();
            Fail();
            Release();
            logger.D(message);
        }

        public virtual void CleanupOnSuccess()
        {
            StopTimer();
            StopListeningSocketChanges();
            Release();
            logger.D("Retained socket command successful.");
        }
    }
}
