/*
 * Asks the server to pick a room automatically and shows a loading widget while it waits for the
 * join-room response signal. On success it clears lobby challenges, stores the returned room id
 * and dispatches the auto-pick signal. On failure it tears down through CleanupOnError. Both paths
 * remove the listener, so the command stops reacting to later join responses.
 */
using System;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
    public class AutoPickRoomRequestCommand : RetainedSocketCommand
    {
        AutoPickRoomRequest autoPickRoomRequest = new AutoPickRoomRequest();

        [Inject]
        public INetworkService networkService { get; set; }
        [Inject]
        public LobbyModel lobbyModel { get; set; }
        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        [Inject]
        public JoinRoomResponseSignal joinRoomResponseSignal { get; set; }
        [Inject]
        public AutoPickRoomSignal autoPickRoomSignal { get; set; }

        public override void Execute()
        {
            base.Execute();
            loadingWidgetController.ShowLoadingWidget(10f, 0.3f);
            // The listener is attached before the request is sent, so an early reply is still
            // handled.
            joinRoomResponseSignal.AddListener(OnJoinRoomResponse);
            networkService.Send(autoPickRoomRequest);
        }

        public void OnJoinRoomResponse(JoinRoomResponse joinRoomResponse)
        {
            loadingWidgetController.HideLoadingWidget();

            if (!joinRoomResponse.isSuccess())
            {
                CleanupOnError("AutoPickRoomRequest socket command failed.");
                return;
            }
            joinRoomResponseSignal.RemoveListener(OnJoinRoomResponse);
            lobbyModel.ClearChallenges();
            lobbyModel.RoomId = joinRoomResponse.roomId;
            autoPickRoomSignal.Dispatch();

            CleanupOnSuccess();
        }

        /// <summary>
        /// This is reached from the failed-response path. It removes the listener and hides the
        /// widget before the base cleanup runs.
        /// </summary>
        public override void CleanupOnError(String message = "AutoPickRoomRequest socket command failed.")
        {
            joinRoomResponseSignal.RemoveListener(OnJoinRoomResponse);
            loadingWidgetController.HideLoadingWidget();
            base.CleanupOnError(message);
        }
    }
}
