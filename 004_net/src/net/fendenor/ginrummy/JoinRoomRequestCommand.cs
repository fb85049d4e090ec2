/*
 * Joins a room by sending JoinRoomRequest with the injected id, showing the loading widget and
 * listening on the reply signal. A successful reply records the room id on the lobby model. A
 * failed reply resets didPressPlayNow and hides the widget. Both paths remove the listener before
 * the base class cleanup, so this command is not notified again.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
    public class JoinRoomRequestCommand : RetainedSocketCommand
    {

        [Inject]
        public int roomId { get; set; }

        [Inject]
        public JoinRoomResponseSignal joinRoomResponseSignal { get; set; }

        [Inject]
        public INetworkService networkService { get; set; }

        [Inject]
        public LobbyModel lobbyModel { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        override public void Execute()
        {
            base.Execute();
            loadingWidgetController.ShowLoadingWidget(10f, 0f);
            // The listener is added before the request is sent, so a quick reply is not missed.
            joinRoomResponseSignal.AddListener(OnJoinRoomResponse);
            networkService.Send(new JoinRoomRequest(roomId));
        }

        public void OnJoinRoomResponse(JoinRoomResponse joinRoomResponse)
        {
            if (!joinRoomResponse.isSuccess())
            {
                CleanupOnError();
                return;
            }

            // The listener is removed before the room id is stored and cleanup runs.
            joinRoomResponseSignal.RemoveListener(OnJoinRoomResponse);
            lobbyModel.RoomId = roomId;
            CleanupOnSuccess();
        }

        /// <summary>
        /// Removing the listener here also covers failures that reach CleanupOnError without a
        /// reply.
        /// </summary>
        public override void CleanupOnError(string message = "JoinRoomRequest socket command failed.")
        {
            lobbyModel.didPressPlayNow = false;
            joinRoomResponseSignal.RemoveListener(OnJoinRoomResponse);
            loadingWidgetController.HideLoadingWidget();
            base.CleanupOnError(message);
        }
    }
}
