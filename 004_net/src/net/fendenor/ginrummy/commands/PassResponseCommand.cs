/*
 * Relays the injected PassResponse unchanged to PassSignal listeners, with no checks on its
 * content.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands
{
    public class PassResponseCommand : Command
    {
        [Inject]
        public PassResponse passResponse { get; set; }

        [Inject]
        public PassSignal passSignal { get; set; }

        public override void Execute() {
            passSignal.Dispatch(passResponse);
        }
    }
}
