/*
 * Strange signal that passes a CreateTableRequest to each of its listeners.
 */
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    public class CreateTableRequestSignal : Signal<CreateTableRequest>
    {
    }
}
