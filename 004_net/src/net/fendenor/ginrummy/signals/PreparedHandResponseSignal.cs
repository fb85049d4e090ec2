/*
 * Strange signal that passes a PreparedHandResponse to each of its listeners.
 */
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    public class PreparedHandResponseSignal : Signal<PreparedHandResponse> { }
}
