/*
 * Declares two signal types that each dispatch a SocketState value to listeners.
 */
using strange.extensions.signal.impl;

namespace net.fendenor.gaminglib.network {

    public class SocketStateChangeSignal : Signal<SocketState> {
    }

    public class SocketDisconnectedSignal : Signal<SocketState> {
        
    }
}
