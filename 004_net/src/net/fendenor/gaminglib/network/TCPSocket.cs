using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace net.fendenor.gaminglib.network {

    /// <summary>
    /// One TCP connection to the game server. Every message, either way, is one frame: a 4-byte
    /// big-endian length N, then N bytes. Connecting and reading run on a thread of the socket's
    /// own; what happens there is queued as events for the main thread to take.
    /// </summary>
    public class TCPSocket {

        public enum EventType {
            Connected,
            Message,
            ConnectFailed,
            Lost
        }

        public class Event {
            public EventType type;
            public byte[] data;
            public DateTime time;
            public Exception error;
        }

        /// <summary>
        /// When the last ping answer arrived (set by the response factory).
        /// </summary>
        public static DateTime lastPingReceiveTime;

        private const int MAX_FRAME_LENGTH = 16 * 1024 * 1024;

        private readonly ConcurrentQueue<Event> events = new ConcurrentQueue<Event>();
        private readonly object sendLock = new object();
        private TcpClient client;
        private NetworkStream stream;
        private volatile bool closed;
        private volatile bool silent;

        public void Connect(string host, int port, int timeout) {
            var thread = new Thread(() => Run(host, port, timeout));
            thread.IsBackground = true;
            thread.Name = "TCPSocket " + host + ":" + port;
            thread.Start();
        }

        public bool TryPeek(out Event e) {
            return events.TryPeek(out e);
        }

        public bool TryDequeue(out Event e) {
            return events.TryDequeue(out e);
        }

        /// <summary>
        /// Writes one frame. Returns false when the socket is not open or the write fails; a
        /// failed write closes the socket, which the reader reports as lost.
        /// </summary>
        public bool Send(byte[] payload) {
            lock (sendLock) {
                if (stream == null || closed) {
                    return false;
                }
                try {
                    byte[] frame = new byte[4 + payload.Length];
                    frame[0] = (byte)(payload.Length >> 24);
                    frame[1] = (byte)(payload.Length >> 16);
                    frame[2] = (byte)(payload.Length >> 8);
                    frame[3] = (byte)payload.Length;
                    Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
                    stream.Write(frame, 0, frame.Length);
                    return true;
                } catch (Exception) {
                    Close(false);
                    return false;
                }
            }
        }

        /// <summary>
        /// Closes the connection from any thread. A silent close queues nothing more; otherwise
        /// the close is reported as a lost connection.
        /// </summary>
        public void Close(bool silent) {
            if (silent) {
                this.silent = true;
            }
            closed = true;
            var c = client;
            if (c != null) {
                c.Close();
            }
        }

        private void Run(string host, int port, int timeout) {
            try {
                client = new TcpClient();
                client.NoDelay = true;
                if (!client.ConnectAsync(host, port).Wait(timeout)) {
                    throw new TimeoutException("No connection to " + host + ":" + port + " within " + timeout + " ms.");
                }
                stream = client.GetStream();
            } catch (Exception e) {
                Close(false);
                Report(EventType.ConnectFailed, null, e is AggregateException ? e.InnerException : e);
                return;
            }
            if (closed) {
                Close(false);
                Report(EventType.Lost, null, null);
                return;
            }
            Report(EventType.Connected, null, null);

            Exception error = null;
            try {
                byte[] header = new byte[4];
                while (ReadExactly(header)) {
                    int length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
                    if (length < 0 || length > MAX_FRAME_LENGTH) {
                        throw new IOException("Frame length " + length + " out of range.");
                    }
                    byte[] body = new byte[length];
                    if (!ReadExactly(body)) {
                        break;
                    }
                    Report(EventType.Message, body, null);
                }
            } catch (Exception e) {
                error = e;
            }
            Close(false);
            Report(EventType.Lost, null, error);
        }

        private bool ReadExactly(byte[] buffer) {
            int read = 0;
            while (read < buffer.Length) {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0) {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private void Report(EventType type, byte[] data, Exception error) {
            if (silent) {
                return;
            }
            events.Enqueue(new Event { type = type, data = data, time = DateTime.Now, error = error });
        }
    }
}
