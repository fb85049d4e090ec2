namespace net.fendenor.gaminglib.network {

    /// <summary>
    /// Keep-alive for the socket: PingMessage is sent every PingTimeout milliseconds; a socket
    /// whose last ping answer is older than KeepAliveTimeout milliseconds counts as lost.
    /// </summary>
    public interface IPing {
        byte[] PingMessage();
        int PingTimeout();
        int KeepAliveTimeout();
    }
}
