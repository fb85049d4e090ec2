using net.fendenor.gaminglib.caching;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;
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

            injectionBinder.Bind<IPeakLogger>().To<PeakLogger>().ToSingleton().CrossContext();
            injectionBinder.Bind<IPeakLogger>().To<PeakLogger>().ToSingleton().ToName(LogFileType.Iap).CrossContext();
            injectionBinder.Bind<ICoroutineRunner>().ToValue(CoroutineRunner.Create()).CrossContext();
            injectionBinder.Bind<SocketStateChangeSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<INetworkService>().To<NetworkService>().ToSingleton().CrossContext();
            injectionBinder.Bind<IDiskCache>().To<DiskCache>().ToSingleton().CrossContext();

            injectionBinder.Bind<HideTutorialSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<DisplayPlayNowTutorialSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ContinueFacebookLoginSignal>().ToSingleton().CrossContext();
        }
    }
}
