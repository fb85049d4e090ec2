using net.fendenor.gaminglib.caching;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.analytics;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using UnityEngine;

namespace Assets.Standard_Assets.strange.extensions.context.impl
{
    /// <summary>
    /// Base of the game's root context. Binds, for every context, the core services that the
    /// game's classes inject and that the game's own bindings leave out.
    /// </summary>
    public class MVCSContext : global::strange.extensions.context.impl.MVCSContext
    {
        public MVCSContext(MonoBehaviour view) : base(view)
        {
        }

        protected override void mapBindings()
        {
            base.mapBindings();

            // The game's logger, which StartAppCommand initializes, and the billing code's own,
            // which BillingLibraryHelper initializes with its own file prefix.
            injectionBinder.Bind<IPeakLogger>().ToValue(new PeakLogger()).CrossContext();
            injectionBinder.Bind<IPeakLogger>().ToValue(new PeakLogger()).ToName(LogFileType.Iap).CrossContext();
            injectionBinder.Bind<ICoroutineRunner>().ToValue(CoroutineRunner.Create()).CrossContext();
            // Made here, on the main thread, before worker threads queue work on it.
            MainThreadDispatcher.Instance();
            injectionBinder.Bind<SocketStateChangeSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<INetworkService>().To<NetworkService>().ToSingleton().CrossContext();
            injectionBinder.Bind<IDiskCache>().To<DiskCache>().ToSingleton().CrossContext();
            injectionBinder.Bind<ProfilePictureUtil>().ToSingleton().CrossContext();
            injectionBinder.Bind<IUserInfo>().To<GinRummyUserInfo>().ToSingleton().CrossContext();
            injectionBinder.Bind<AppPerformanceFunnel>().ToSingleton().CrossContext();

            injectionBinder.Bind<HideTutorialSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<DisplayPlayNowTutorialSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ContinueFacebookLoginSignal>().ToSingleton().CrossContext();
        }
    }
}
