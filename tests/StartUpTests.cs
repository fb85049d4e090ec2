using net.fendenor.gaminglib.encryption;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// Boots the root scene as the player does, against the server stand-in started in-process on
    /// free ports, and checks what start-up sets up.
    /// </summary>
    public class StartUpTests : GameTest
    {
        public StartUpTests()
        {
            // Every build is below the minimum, so the ad network answer asks for the update ad.
            session.Server.World.MinimumBuildNumber = int.MaxValue;
        }

        [Fact]
        public void StartUpConfiguresTheServicesAndTheFirstHttpAnswerReachesItsModel()
        {
            GinRummyRoot root = session.Start().Root;
            IInjectionBinder injector = session.Injector;
            // The root scene's director has loaded the intro scene.
            Assert.True(SceneManager.GetSceneByName("IntroScene").isLoaded);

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
            Assert.True(session.RunUntil(() => ads.showForceUpdateAd));
            Assert.False(ads.showBannedUserAd);
        }
    }
}
