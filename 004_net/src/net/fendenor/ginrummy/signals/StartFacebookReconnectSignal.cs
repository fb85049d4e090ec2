/*
 * Strange signal whose dispatch passes one LoginType value to each listener.
 */
namespace net.fendenor.ginrummy.signals
{
    public class StartFacebookReconnectSignal : strange.extensions.signal.impl.Signal<LoginType>{}
}
