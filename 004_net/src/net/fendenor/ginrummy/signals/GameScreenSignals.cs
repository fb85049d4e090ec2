/*
 * Declares StrangeIoC signals for the tutorial and for restoring a game; only the response signal
 * carries data, a RestoreGameResponse.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy.signals
{
    public class OpenTutorialSignal : strange.extensions.signal.impl.Signal { }
    
    public class RestoreGameRequestSignal : strange.extensions.signal.impl.Signal { }
    
    public class RestoreGameResponseSignal : strange.extensions.signal.impl.Signal<RestoreGameResponse> { }

    public class RestoreGameSignal : strange.extensions.signal.impl.Signal { }
}
