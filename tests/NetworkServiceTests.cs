using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GinRummy.GameServer;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using GinRummy.Player;
using strange.extensions.injector.api;
using UnityEngine;
using Xunit;

// The engine stand-in is one player loop for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GinRummy.Tests
{
    /// <summary>
    /// The network service that the root context binds, against a loopback socket of the test's
    /// own that speaks the client's framing and cipher (the server stand-in's FrameCipher).
    /// </summary>
    public class NetworkServiceTests : IDisposable
    {
        private readonly TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "ginrummy-test-" + Guid.NewGuid().ToString("N"));

        public NetworkServiceTests()
        {
            // The start-up's web calls go to a closed port on this machine, its files to a folder
            // of the test's own.
            Environment.SetEnvironmentVariable("GINRUMMY_WEB_ADDRESS", "http://127.0.0.1:9");
            Environment.SetEnvironmentVariable("GINRUMMY_DATA_DIR", dataDirectory);
        }

        public void Dispose()
        {
            server.Stop();
            StandInPlayerLoop.Reset();
            Environment.SetEnvironmentVariable("GINRUMMY_WEB_ADDRESS", null);
            Environment.SetEnvironmentVariable("GINRUMMY_DATA_DIR", null);
            if (Directory.Exists(dataDirectory))
            {
                Directory.Delete(dataDirectory, true);
            }
        }

        [Fact]
        public async Task RequestReachesTheServerAndItsAnswerComesBackAsTheResponseSignal()
        {
            IInjectionBinder binder = ((GinRummyContext)Game.Start().context).injectionBinder;
            INetworkService network = binder.GetInstance<INetworkService>();
            JoinRoomResponse answer = null;
            binder.GetInstance<JoinRoomResponseSignal>().AddListener(response => answer = response);

            server.Start();
            Task<string> served = Task.Run(() =>
            {
                FrameCipher cipher = new FrameCipher(ServerSettings.ClientEncryptionKey);
                NetworkStream stream = server.AcceptTcpClient().GetStream();
                string request = cipher.ReadFrame(stream);
                cipher.WriteFrame(stream, "{\"command\":1001,\"error_code\":0,\"roomId\":7}");
                return request;
            });
            network.Connect("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, binder.GetInstance<AppModel>().ping, 5000);
            Game.Run(10, () => network.connectionState == SocketState.Connected);
            network.Send(new JoinRoomRequest(7));
            Game.Run(10, () => answer != null);

            string sent = await served;
            Assert.Contains("\"command\":1001", sent);
            Assert.Contains("\"room\":7", sent);
            Assert.NotNull(answer);
            Assert.Equal(7, answer.roomId);
        }
    }
}
