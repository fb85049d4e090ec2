/*
 * Payload-free signal; TutorialManager answers it by trying to show the play now prompt.
 */
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    public class DisplayPlayNowTutorialSignal : Signal{}
}
