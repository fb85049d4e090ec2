/*
 * Payload-free signal; TutorialManager closes whatever tutorial overlay is current when it fires.
 */
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    public class HideTutorialSignal : Signal {}
}
