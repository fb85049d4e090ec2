/*
 * Connects the push-notification list view to its signals. The view asks for the list through
 * RequestList, and the response signal comes back into OnListResponse. That method hands the users
 * to the view, or closes the view when the response is null. SaveList dispatches the selected id
 * string and marks in PlayerPrefs that a list was created. The response listener is added at
 * PostConstruct and removed in OnDestroy.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class PushNotificationListMediator : Mediator
    {
        [Inject] public PushNotificationListView          View          { get; set; }
        [Inject] public PushNotificationListRequestSignal PushNotificationListRequestSignal { get; set; }
        [Inject] public PushNotificationListResponseSignal PushNotificationListResponseSignal { get; set; }
        [Inject] public PushNotificationListSaveRequestSignal PushNotificationListSaveRequestSignal { get; set; }

        [PostConstruct]
        public void PostConstruct()
        {
            PushNotificationListResponseSignal.AddListener(OnListResponse);
        }

        public void SaveList(string userIDs)
        {
            PushNotificationListSaveRequestSignal.Dispatch(userIDs);
            // Same key as the view's PNLCreatedOnceKey; it is set as soon as the save is
            // dispatched, before the request result is known.
            PlayerPrefs.SetInt("pushNotificationListCreated", 1);
        }

        public override void OnRegister()
        {
            base.OnRegister();
            View.Init(this);
        }
        
        public void RequestList()
        {
            PushNotificationListRequestSignal.Dispatch();
        }

        private void OnDestroy()
        {
            PushNotificationListResponseSignal.RemoveListener(OnListResponse);
        }
        
        private void OnListResponse(PushNotificationListResponse response)
        {
            if (response == null)
            {
                View.Close();
                return;
            }
            
            View.OnListReceived(response.data);
        }
    }
}
