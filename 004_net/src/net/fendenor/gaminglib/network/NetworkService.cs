using System;
using System.Collections;
using System.Collections.Generic;
using net.fendenor.gaminglib.encryption;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;

namespace net.fendenor.gaminglib.network {

    /// <summary>
    /// The game server connection over a TCPSocket. Each request goes out as its JSON encrypted
    /// with encryption, one frame a request. Server messages are read on the socket's thread and
    /// handed, whole and decrypted, to responseFactory on the main thread (a coroutine of the
    /// coroutine runner takes them each frame), in the order they came; while serverReceiveEnable
    /// is false they are held, and while serverSendEnable is false requests are held. States are
    /// reported through SocketStateChangeSignal; a connection that ends after it was open is also
    /// reported through SocketDisconnectedSignal.
    /// </summary>
    public class NetworkService : INetworkService {

        [Inject]
        public SocketStateChangeSignal socketStateChangeSignal { get; set; }

        [Inject]
        public SocketDisconnectedSignal socketDisconnectedSignal { get; set; }

        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        private readonly Queue<Request> heldRequests = new Queue<Request>();
        private TCPSocket socket;
        private IPing ping;
        private DateTime lastPingSendTime;
        private bool sentSinceConnect;
        private bool receivedSinceConnect;

        public NetworkService() {
            serverSendEnable = true;
            serverReceiveEnable = true;
            connectionState = SocketState.Closed;
        }

        public bool serverSendEnable { get; set; }

        public bool serverReceiveEnable { get; set; }

        public SocketState connectionState { get; private set; }

        public IEncryption encryption { get; set; }

        public IResponseFactory responseFactory { get; set; }

        /// <summary>
        /// Drops the connection held before, if any, without reporting it.
        /// </summary>
        public void Connect(string host, int port, IPing pingDelegate, int timeout = 20000) {
            if (socket != null) {
                socket.Close(true);
            }
            heldRequests.Clear();
            ping = pingDelegate;
            sentSinceConnect = false;
            receivedSinceConnect = false;
            socket = new TCPSocket();
            logger.I("Connecting to " + host + ":" + port);
            ChangeState(SocketState.Connecting);
            coroutineRunner.startCoroutine(Pump(socket));
            socket.Connect(host, port, timeout);
        }

        public void Send(Request request) {
            if (!serverSendEnable) {
                heldRequests.Enqueue(request);
                return;
            }
            SendNow(request);
        }

        public byte[] ConvertRequestToByteArray(Request request) {
            return encryption.Encrypt(request.ConvertToByteArray());
        }

        /// <summary>
        /// Closes the connection on the client's wish: reported as Closed.
        /// </summary>
        public void Disconnect() {
            if (socket != null) {
                socket.Close(true);
                socket = null;
            }
            heldRequests.Clear();
            logger.I("Socket closed by the client.");
            ChangeState(SocketState.Closed);
            socketDisconnectedSignal.Dispatch(SocketState.Closed);
        }

        /// <summary>
        /// May be called from any thread. Closes the connection; the main thread reports it as
        /// lost when it runs again.
        /// </summary>
        public void BackgroundDisconnect() {
            var s = socket;
            if (s != null) {
                s.Close(false);
            }
        }

        private void SendNow(Request request) {
            if (socket == null || connectionState != SocketState.Connected) {
                logger.W("Socket not connected; " + request.GetType().Name + " not sent.");
                return;
            }
            sentSinceConnect = true;
            logger.D("Send: " + request.GetType().Name);
            socket.Send(ConvertRequestToByteArray(request));
        }

        /// <summary>
        /// Runs once a frame on the main thread for as long as its socket is the current one.
        /// </summary>
        private IEnumerator Pump(TCPSocket pumpSocket) {
            while (socket == pumpSocket) {
                TakeEvents(pumpSocket);
                if (socket == pumpSocket && connectionState == SocketState.Connected) {
                    while (serverSendEnable && heldRequests.Count > 0) {
                        SendNow(heldRequests.Dequeue());
                    }
                    KeepAlive();
                }
                yield return null;
            }
        }

        private void TakeEvents(TCPSocket pumpSocket) {
            TCPSocket.Event e;
            while (socket == pumpSocket && pumpSocket.TryPeek(out e)) {
                if (e.type == TCPSocket.EventType.Message && !serverReceiveEnable) {
                    return;
                }
                pumpSocket.TryDequeue(out e);
                switch (e.type) {
                    case TCPSocket.EventType.Connected:
                        TCPSocket.lastPingReceiveTime = DateTime.Now;
                        lastPingSendTime = DateTime.Now;
                        logger.I("Socket connected.");
                        ChangeState(SocketState.Connected);
                        break;
                    case TCPSocket.EventType.ConnectFailed:
                        socket = null;
                        logger.W("Socket connection failed.", e.error);
                        ChangeState(SocketState.CONNECTION_CLOSED);
                        break;
                    case TCPSocket.EventType.Lost:
                        socket = null;
                        // Requests went out and no answer came back: the login did not get through.
                        SocketState state = sentSinceConnect && !receivedSinceConnect
                            ? SocketState.LoginCompleteButNotReceived
                            : SocketState.CONNECTION_CLOSED;
                        logger.W("Socket connection lost (" + state + ").", e.error);
                        ChangeState(state);
                        socketDisconnectedSignal.Dispatch(state);
                        break;
                    case TCPSocket.EventType.Message:
                        receivedSinceConnect = true;
                        Receive(e);
                        break;
                }
            }
        }

        private void Receive(TCPSocket.Event e) {
            Response response;
            try {
                response = responseFactory.GenerateResponse(encryption.Decrypt(e.data));
            } catch (Exception ex) {
                logger.E("Server message dropped: it could not be read.", ex);
                return;
            }
            if (response == null) {
                return;
            }
            response.receiveTime = e.time;
            responseFactory.DispatchResponse(response);
        }

        /// <summary>
        /// Sends the ping every PingTimeout ms; with no ping answer for KeepAliveTimeout ms the
        /// connection is closed and so reported as lost.
        /// </summary>
        private void KeepAlive() {
            if (ping == null) {
                return;
            }
            DateTime now = DateTime.Now;
            if ((now - TCPSocket.lastPingReceiveTime).TotalMilliseconds > ping.KeepAliveTimeout()) {
                logger.W("No ping answer for " + ping.KeepAliveTimeout() + " ms.");
                socket.Close(false);
                return;
            }
            if ((now - lastPingSendTime).TotalMilliseconds >= ping.PingTimeout()) {
                lastPingSendTime = now;
                byte[] message = ping.PingMessage();
                if (message != null) {
                    socket.Send(message);
                }
            }
        }

        private void ChangeState(SocketState state) {
            connectionState = state;
            socketStateChangeSignal.Dispatch(state);
        }
    }
}
