namespace net.fendenor.gaminglib.network {

    /// <summary>
    /// State of the game server socket. Callers name the states in two styles; the names of one
    /// meaning share one value: the socket is open (Connected, TCP_OPEN, CONNECTED, AUTHENTICATED),
    /// closed by the client (Closed, DISCONNECTED), or lost (CONNECTION_CLOSED, DISCONNECT,
    /// LoginFailedSecondConnection; whether the server closed it after a second connection is
    /// read from the user model). LoginCompleteButNotReceived: lost after the client had sent its
    /// requests but before any answer came back.
    /// </summary>
    public enum SocketState {
        Closed = 0,
        Connecting,
        Connected,
        CONNECTION_CLOSED,
        LoginCompleteButNotReceived,

        TCP_OPEN = Connected,
        CONNECTED = Connected,
        AUTHENTICATED = Connected,
        DISCONNECTED = Closed,
        DISCONNECT = CONNECTION_CLOSED,
        LoginFailedSecondConnection = CONNECTION_CLOSED
    }
}
