/*
 * Socket network contract. Connect opens a host and port with a ping delegate and a timeout
 * defaulting to 20000, Send transmits Request objects, separate flags gate sending and receiving,
 * and the encryption and response factory are settable.
 */
using net.fendenor.gaminglib.encryption;
using net.fendenor.gaminglib.logger;

namespace net.fendenor.gaminglib.network {
    public interface INetworkService {
        bool serverSendEnable { get; set; }
        bool serverReceiveEnable { get; set; }
        SocketState connectionState { get; }
        IEncryption encryption { get; set; }
        IResponseFactory responseFactory { get; set; }
        void Send(Request request);
        byte[] ConvertRequestToByteArray(Request request);
        void Connect(string host, int port, IPing pingDelegate, int timeout = 20000);
        void Disconnect();
        void BackgroundDisconnect();
    }
}
