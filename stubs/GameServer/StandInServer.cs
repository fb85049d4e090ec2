// Stand-in of the game's server and HTTP backend (not the game's own code): both on loopback,
// started and stopped together, in-process (tests) or by the console program.
using System;

namespace GinRummy.GameServer
{
    public class StandInServer : IDisposable
    {
        private readonly ServerSettings settings;
        private readonly HttpBackend http;
        private readonly SocketServer socket;

        public StandInServer(ServerSettings settings)
        {
            this.settings = settings;
            World = new World();
            http = new HttpBackend(World);
            socket = new SocketServer(World, new FrameCipher(settings.EncryptionKey));
        }

        public World World { get; private set; }

        /// <summary>The ports actually bound (a setting of 0 gives a free port).</summary>
        public int HttpPort { get { return http.Port; } }
        public int SocketPort { get { return socket.Port; } }

        /// <summary>scheme://host:port of the HTTP backend, the value for GINRUMMY_WEB_ADDRESS.</summary>
        public string WebAddress { get { return "http://127.0.0.1:" + HttpPort; } }

        public void Start()
        {
            socket.Start(settings.SocketPort);
            World.SocketPort = socket.Port;
            http.Start(settings.HttpPort);
        }

        public void Stop()
        {
            http.Stop();
            socket.Stop();
            World.StopTimers();
        }

        /// <summary>
        /// Lets the store transaction pass payment verification. Only a test's own call does this;
        /// every other purchase answers unpaid.
        /// </summary>
        public void ApprovePurchase(string transactionId)
        {
            lock (World.Sync)
            {
                World.ApprovedPurchases.Add(transactionId);
            }
        }

        /// <summary>
        /// The ad network's reward callback for a video watched to the end, with the custom data
        /// that the client gave the video. Only a test's own call does this.
        /// </summary>
        public bool RewardVideo(string customData)
        {
            lock (World.Sync)
            {
                return World.RewardVideo(customData);
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
