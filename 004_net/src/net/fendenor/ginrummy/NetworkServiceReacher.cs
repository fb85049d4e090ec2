/*
 * A strange mediation View whose injected members give it access to network, ad and user services
 * and models. SendDisconnectSignal dispatches SocketState.DISCONNECT on the injected
 * SocketDisconnectedSignal, so every listener of that signal runs as for a disconnect. The method
 * itself makes no call on the network service.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using UnityEngine.Events;

namespace net.fendenor.ginrummy
{
    public class NetworkServiceReacher: View
    {
        [Inject]
        public INetworkService networkService { get; set; }

        [Inject]
        public SocketDisconnectedSignal disconnectSignal { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public EditorTestSignal editorTestSignal { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public RewardedAdManager rewardedAdManager { get; set; }

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        [Inject]
        public VideoAdModel videoAdModel { get; set; }

        public void SendDisconnectSignal()
        {
            disconnectSignal.Dispatch(SocketState.DISCONNECT);
        }
}
}
