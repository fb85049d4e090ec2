/*
 * Mediator for the inbox view. Registering marks the inbox active in the lobby model and
 * dispatches the inbox, message-count and friends-and-messages requests; removal marks it inactive
 * and requests the inbox count. Response signals update the view's tabs and then let the tab
 * controller choose a tab. A login success while the view is active hides the loading widget and
 * unloads the top scene, and a closed rewarded ad closes the inbox.
 */
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using UnityEngine;
using strange.extensions.mediation.impl;


namespace net.fendenor.ginrummy {
    public class InboxMediator : Mediator {
        [Inject]
        public InboxView view { get; set; }

        [Inject]
        public InboxRequestSignal inboxRequestSignal { get; set; }

        [Inject]
        public InboxCountRequestSignal inboxCountRequestSignal { get; set; }

        [Inject]
        public LobbyModel lobbyModel { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidget { get; set; }

        [Inject]
        public GetFriendsAndMessagesRequestSignal GetFriendsAndMessagesRequestSignal { get; set; }

        [Inject]
        public InboxMessageCountRequestSignal InboxMessageCountRequestSignal { get; set; }

        [Inject]
        public InboxMessageModel InboxMessageModel { get; set; }

        public override void OnRegister() {
            base.OnRegister();
            lobbyModel.IsInboxActive = true;
            inboxRequestSignal.Dispatch();
            InboxMessageCountRequestSignal.Dispatch();
            GetFriendsAndMessagesRequestSignal.Dispatch();
        }

        public override void OnRemove() {
            base.OnRemove();
            lobbyModel.IsInboxActive = false;
            inboxCountRequestSignal.Dispatch();
        }

        [ListensTo(typeof(LoginSuccessSignal))]
        public void OnLoginSuccess(LoginType loginType, LoginResponse loginResponse) {
            // Only acts while the inbox is in the active hierarchy; otherwise the login success is
            // ignored here.
            if (gameObject.activeInHierarchy) {
                loadingWidget.HideLoadingWidget();
                GinCamera.UnloadTopScene();
            }
        }

        [ListensTo(typeof(RewardedAdClosedSignal))]
        public void OnRewardedAdClosed(string triggeredBy) {
            view.CloseInbox();
        }

        [ListensTo(typeof(InboxResponseSignal))]
        public void OnInboxResponse(InboxResponse response) {
            var gifts = 0;
            var shares = 0;

            // Counts are assigned, not added, so a later item of the same type replaces an earlier
            // one; other item types are ignored.
            foreach (var item in response.processedItems) {
                switch ((CollectCoinsItem.Type)item.type) {
                case CollectCoinsItem.Type.SEND_COINS:
                    gifts = item.count;
                    break;
                case CollectCoinsItem.Type.SHARE:
                    shares = item.count;
                    break;
                }
            }
            // The view takes shares before gifts, the opposite of the order they are read above.
            view.UpdateCollectCoinsTab(response.inbox, shares, gifts);

            view.GetComponent<TabController>().AutoSelectTab();
        }

        [ListensTo(typeof(InboxMessageCountResponseSignal))]
        public void OnInboxMessageCountResponse(InboxMessageCountResponse response) {
            // The model is updated before the view, then the tab controller chooses a tab again
            // with the new count.
            InboxMessageModel.unreadCount = response.count;
            InboxMessageModel.maxMessagesPerDay = response.maxMessagesPerDay;
            view.UpdateMessageTabCount(response.count);
            view.GetComponent<TabController>().AutoSelectTab();
        }
    }
}
