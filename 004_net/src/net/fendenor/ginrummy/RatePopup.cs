/*
 * Runs the rate-the-app flow. Creating the popup stores the current time under
 * ratePopupDisplayDateKey, and the static WaitingTimeExpired compares against it; UserDidNotRate
 * reports whether the rated flag has ever been stored. Pressing rate posts a hashed request to the
 * store-review endpoint. A successful answer saves the reward amount, marks the user as rated and
 * opens the store. The reward notification and a UserUpdateRequest follow when the app resumes
 * from pause, or at once in the editor. Errors show a notification and dismiss the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.build;

namespace net.fendenor.ginrummy
{
    public class RatePopup : Popup
    {
        public const string userRatedKey = "UserRatedKey";                       
        private const int ratedValue = 1;       
        
        public const string ratePopupDisplayDateKey = "RatePopupDisplayDateKey";

        /// <summary>
        /// Appended after uid and time before hashing in CalculateHash.
        /// </summary>
        private const string hashSalt = "HASH_SALT_PLACEHOLDER";

        public Button rateButton;

        [Inject]
        public INotificationManager notificationManager { get; set; }
        [Inject]
        public AppModel appModel { get; set; }
        [Inject]
        public UserModel userModel { get; set; }
        [Inject]
        public IHttpClient httpClient { get; set; }
        [Inject]
        public INetworkService networkService { get; set; }
        
        private string rewardChips;
        /// <summary>
        /// Set by RateButtonPressed and never cleared here; OnApplicationPause relies on it to give
        /// the reward on a resume after the press.
        /// </summary>
        private bool rateButtonPressed;
        
        protected override void Awake()
        {
            base.Awake();
            gameObject.transform.localScale = Vector3.one;

            // Written each time the popup is created, so the seven-day wait in WaitingTimeExpired
            // restarts from the latest showing.
            PlayerPrefsUtil.SetDateTime(ratePopupDisplayDateKey, DateTime.Now);
        }

        /// <summary>
        /// Does not run the base animation, so opening only waits one frame.
        /// </summary>
        protected override System.Collections.IEnumerator ActivateAnimation()
        {
            yield return null;
        }
        
        public void LaterButtonPressed()
        {
            Dismiss();
        }

        public void RateButtonPressed()
        {
            rateButtonPressed = true;
            SendStoreReviewRequest();
            // Disables the Button component so further presses send no more requests while the
            // popup stays up.
            rateButton.enabled = false;
        }

        public static bool UserDidNotRate
        {
            get
            {
                // Only the key's presence matters; the stored value 1 is never read here.
                return !PlayerPrefs.HasKey(userRatedKey);
            }
        }       

        public static bool WaitingTimeExpired
        {
            get
            {
                DateTime popupDisplayDate = PlayerPrefsUtil.GetDateTime(ratePopupDisplayDateKey);
                TimeSpan difference = DateTime.Now - popupDisplayDate;
                
                // For example, a popup shown 8 days ago gives true (8 is at least 7), and one
                // shown 6.5 days ago gives false.
                return difference.TotalDays >= 7;
            }
        }       
        
        public void OnApplicationPause(bool paused)
        {
            // A resume (paused is false) after the rate press triggers the reward. The
            // non-short-circuit & gives the same result as && for these two bools.
            if (!paused & rateButtonPressed)
            {
                LoadChipsAndNotify();
            }
        }

        [Serializable]
        public class StoreReviewResponse
        {
            const string trueString = "true";
            public string success;
            public string chips;
            public string error;
            public bool IsRequestSuccessful
            {
                // Compares against "true" exactly, so any other text, such as "True" or "1",
                // counts as failure.
                get { return success.Equals(trueString); }
            }
        }

        private void SendStoreReviewRequest()
        {
            // The timestamp is divided by 1000 as a double, so the string can carry a fractional
            // part. The same string goes into both the form field and the hash.
            string time = (CommonUtil.GetUnixTimestamp() / 1000d).ToString();
            string hash = CalculateHash(userModel.UserId, time);

            HttpRequest request = new HttpRequest.PeakBuilder(appModel.StoreReviewUrl, RequestMethod.POST)
                                                 .AddHeader("token", appModel.web_token)
                                                 .AddFormField("uid", userModel.UserId)
                                                 .AddFormField("time", time)
                                                 .AddFormField("hash", hash)
                                                 .EnableLog()
                                                 .Build();

            httpClient.Send(request,
                            delegate (HttpResponse response)
                            {                                
                                StoreReviewResponse responseData = JsonUtility.FromJson<StoreReviewResponse>(response.Text);

                                // A non-empty error goes to OnError, and only an empty error with
                                // success "true" earns the reward. Any other success value is
                                // treated as already rated: the flag is still stored, so
                                // UserDidNotRate becomes false, and the popup closes.
                                if (string.IsNullOrEmpty(responseData.error))
                                {                               
                                    if (responseData.IsRequestSuccessful)
                                    {
                                        rewardChips = responseData.chips;
                                        PlayerPrefs.SetInt(userRatedKey, ratedValue);
                                        OpenStore();
                                    }
                                    else
                                    {
                                        string notificationText = string.Format("Ooops...You might already rated & got your award.");
                                        notificationManager.ShowNotification(notificationText, Notification.defaultTimeout, Notification.NotificationId.Default);
                                        PlayerPrefs.SetInt(userRatedKey, ratedValue);
                                        Dismiss();
                                    }
                                }
                                else
                                {                                   
                                    OnError();
                                }                                
                            },
                            delegate (HttpError error) 
                            {
                                OnError();
                            });
        }
        
        /// <summary>
        /// Shows the thank-you notification with the reward amount saved from the response, then
        /// sends a UserUpdateRequest and dismisses the popup. The purchase sound plays when the
        /// notification is presented.
        /// </summary>
        private void LoadChipsAndNotify()
        {            
            Notification notification = new Notification
            {
                message = string.Format("Here is your bounty of {0} coins for sharing your lovely experiences.", rewardChips),
                id = Notification.NotificationId.ThankYou
            };
            
            notification.presentCallback = delegate
            {
                audioManager.PlaySfx(GinAudioConstants.BUY_COINS_SUCCESS);
            };
           
            notificationManager.ShowNotification(notification);
            
            UserUpdateRequest request = new UserUpdateRequest();
            networkService.Send(request);            
            
            Dismiss();
        }

        private void OpenStore()
        {
            // In the editor the reward is shown at once, with no store step. On Android and iOS
            // the store URL opens and the reward waits for OnApplicationPause. On any other
            // platform neither happens, and the popup stays open.
            if (BuildInfo.isUnityEditor())
            {
                LoadChipsAndNotify();
            }
            else if (BuildInfo.isAndroid() || BuildInfo.isIOS())
            {
                Application.OpenURL(appModel.StoreUrl);
            }           
        }
        
        private void OnError()
        {                  
            string notificationText = string.Format("Ooops...Something has gone wrong, please try another time.");
            notificationManager.ShowNotification(notificationText, Notification.defaultTimeout, Notification.NotificationId.Default);
            Dismiss();
        }

        private string CalculateHash(string uid, string time)
        {
            // Hashes uid, time and hashSalt joined in that order with MD5; for example, uid "42"
            // and time "1000.5" give the input "421000.5" followed by the salt.
            return CommonUtil.GetMD5FromString(uid + time + hashSalt);
        }
    }
}
