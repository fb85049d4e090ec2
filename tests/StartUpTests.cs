using System;
using System.IO;
using GinRummy.GameServer;
using GinRummy.Player;
using net.fendenor.gaminglib.encryption;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy;
using strange.extensions.injector.api;
using UnityEngine;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// Boots GinRummyRoot as the player does, against the server stand-in started in-process on
    /// free ports, and checks what start-up sets up.
    /// </summary>
    public class StartUpTests : IDisposable
    {
        private readonly StandInServer server;
        private readonly string dataDirectory;

        public StartUpTests()
        {
            server = new StandInServer(new ServerSettings { HttpPort = 0, SocketPort = 0 });
            // Every build is below the minimum, so the ad network answer asks for the update ad.
            server.World.MinimumBuildNumber = int.MaxValue;
            server.Start();
            dataDirectory = Path.Combine(Path.GetTempPath(), "ginrummy-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GINRUMMY_WEB_ADDRESS", server.WebAddress);
            Environment.SetEnvironmentVariable("GINRUMMY_DATA_DIR", dataDirectory);
            StandInPlayerLoop.Reset();
        }

        public void Dispose()
        {
            StandInPlayerLoop.Reset();
            server.Stop();
            Environment.SetEnvironmentVariable("GINRUMMY_WEB_ADDRESS", null);
            Environment.SetEnvironmentVariable("GINRUMMY_DATA_DIR", null);
            if (Directory.Exists(dataDirectory))
            {
                Directory.Delete(dataDirectory, true);
            }
        }

        [Fact]
        public void StartUpConfiguresTheServicesAndTheFirstHttpAnswerReachesItsModel()
        {
            GinRummyRoot root = Game.Start();
            IInjectionBinder injector = ((GinRummyContext)root.context).injectionBinder;

            INetworkService network = injector.GetInstance<INetworkService>();
            Assert.Same(network, injector.GetInstance<INetworkService>());
            Assert.Same(injector.GetInstance<IEncryption>(), network.encryption);
            Assert.Same(injector.GetInstance<IResponseFactory>(), network.responseFactory);
            Assert.Same(root.logger, injector.GetInstance<net.fendenor.gaminglib.logger.IPeakLogger>());
            Assert.Equal(AppModel.ServerType.PRODUCTION, injector.GetInstance<AppModel>().Server);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.True(PlayerPrefs.HasKey("CacheClearVersion"));
            Assert.False(string.IsNullOrEmpty(injector.GetInstance<UserModel>().firstUserFunnelId));

            VideoAdModel ads = injector.GetInstance<VideoAdModel>();
            Game.Run(15, () => ads.showForceUpdateAd);
            Assert.True(ads.showForceUpdateAd);
            Assert.False(ads.showBannedUserAd);
        }
    }
}
