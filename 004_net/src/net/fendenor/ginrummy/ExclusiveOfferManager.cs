/*
 * Keeps the session's list of exclusive offers and tells listeners when it changes. Signals
 * subscribed in PostConstruct drive it: added offers are appended, and a coroutine times out those
 * with an expiry. Login and logout empty the list, and starting purchase verification removes the
 * offer for that campaign. Every change raises onOffersUpdated, and most also dispatch the
 * count-changed signal. Removal by expiry dispatches the expired signal with the campaign type,
 * and so does removal by campaign name when the name maps to a known type. The class also builds
 * the rewarded-video offer, counts locked features, and holds a pending feature unlock that a
 * later gem change can complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Wellezo.GinRummyPlus.Analytics;
using net.fendenor.gaminglib.util;
using BillingUnityLibraries.helpers;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.signals;
using UnityEngine;

namespace net.fendenor.ginrummy
{

    public class ExclusiveOfferManager
    {
        public delegate void OffersUpdatedDelegate();

        public event OffersUpdatedDelegate onOffersUpdated;
        /// <summary>
        /// The getter hands out the live list. It is created once in the constructor and is only
        /// cleared after that, never replaced.
        /// </summary>
        public List<ExclusiveOfferData> offers { get; private set; }

        [Inject] public ExclusiveOfferCountChangedSignal exclusiveOfferCountChangedSignal { get; set; }
        [Inject] public ExclusiveOfferAddedSignal exclusiveOfferAddedSignal { get; set; }
        [Inject] public ExclusiveOfferExpiredSignal exclusiveOfferExpiredSignal { get; set; }
        [Inject] public UserLogoutSignal userLogoutSignal { get; set; }
        [Inject] public LoginSuccessSignal loginSuccessSignal { get; set; }
        [Inject] public StartVerifyPurchasedProductSignal startVerifyPurchasedProductSignal { get; set; }
        [Inject] public ICoroutineRunner coroutineRunner { get; set; }
        [Inject] public AddVideoRewardOfferSignal addVideoRewardOfferSignal { get; set; }
        [Inject] public IZTrackManager zTrackManager { get; set; }
        [Inject] public ZTrackHelper zTrackHelper { get; set; }
        [Inject] public UserInfoChangeSignal userInfoChangeSignal { get; set; }
        [Inject] public LockedFeaturesBuySignal lockedFeaturesBuySignal { get; set; }
        [Inject] public BuyCoinsManuallyClosedSignal buyCoinsManuallyClosedSignal { get; set; }
        [Inject] public PurchaseFailedSignal purchaseFailedSignal { get; set; }
        [Inject] public UserModel userModel { get; set; }
        [Inject] public AppModel appModel { get; set; }

        public int OfferCount => offers.Count;
        public int UnlockOfferCount => GetUnlockOfferNumber();

        /// <summary>
        /// The signals are injected properties and are not set yet when the constructor runs, so
        /// listeners are attached in PostConstruct instead.
        /// </summary>
        [Construct]
        public ExclusiveOfferManager()
        {
            offers = new List<ExclusiveOfferData>();
        }

        [PostConstruct]
        public void PostConstruct()
        {
            exclusiveOfferAddedSignal.AddListener(OnExclusiveOfferAdded);
            userLogoutSignal.AddListener(OnUserLogout);
            loginSuccessSignal.AddListener(OnUserLogin);
            startVerifyPurchasedProductSignal.AddListener(OnStartVerifyPurchasedProduct);
            addVideoRewardOfferSignal.AddListener(AddRewardedVideoOffer);
            userInfoChangeSignal.AddListener(OnUserInfoChange);
            buyCoinsManuallyClosedSignal.AddListener(OnBuyCoinsManuallyClosed);
            purchaseFailedSignal.AddListener(OnPurchaseFailed);
        }

        /// <summary>
        /// Expired offers are collected first and removed in a second pass, so the list is not
        /// changed while it is being indexed. An offer with a default expirationDate never counts
        /// as expired. No event or signal is raised here.
        /// </summary>
        public void RemoveExpiredOffers()
        {
            var expiredOfferList = new List<ExclusiveOfferData>();

            for (int i = 0, size = offers.Count; i < size; i++)
            {
                var offer = offers[i];
                if (offer.expirationDate != default(DateTime) && DateTime.Now > offer.expirationDate)
                {
                    expiredOfferList.Add(offer);
                }
            }

            for (int i = 0, size = expiredOfferList.Count; i < size; i++)
            {
                var expiredOffer = expiredOfferList[i];
                offers.Remove(expiredOffer);
            }
        }

        /// <summary>
        /// Runs when the OfferExpiration coroutine finishes. Listeners learn of the list change
        /// first, then the count change, then which campaign expired.
        /// </summary>
        private void OnExclusiveOfferExpired(ExclusiveOfferData offer)
        {
            offers.Remove(offer);
            if (onOffersUpdated != null)
            {
                onOffersUpdated();
            }

            exclusiveOfferCountChangedSignal.Dispatch();
            exclusiveOfferExpiredSignal.Dispatch(offer.campaignType);
        }

        private void OnExclusiveOfferAdded(ExclusiveOfferData offer)
        {
            offers.Add(offer);
            if (onOffersUpdated != null)
            {
                onOffersUpdated();
            }

            // Only offers with an expiry get a timer coroutine. Offers with a default
            // expirationDate stay until something removes them by campaign name or a login or
            // logout clears the list.
            if (offer.expirationDate != default(DateTime))
            {
                coroutineRunner.startCoroutine(OfferExpiration(offer));
            }

            exclusiveOfferCountChangedSignal.Dispatch();
            
        }

        /// <summary>
        /// Logout clears the list and raises onOffersUpdated, but it does not dispatch the count
        /// signal the way login does.
        /// </summary>
        private void OnUserLogout(bool shouldReturnToIntro)
        {
            offers.Clear();
            if (onOffersUpdated != null)
            {
                onOffersUpdated();
            }
        }

        private void OnUserLogin(LoginType loginType, LoginResponse loginResponse)
        {
            offers.Clear();
            if (onOffersUpdated != null)
            {
                onOffersUpdated();
            }

            exclusiveOfferCountChangedSignal.Dispatch();
        }
        
        /// <summary>
        /// Returns early when the request, the payload or the campaign name is missing.
        /// </summary>
        private void OnStartVerifyPurchasedProduct(PaymentVerificationRequest request)
        {
            if (request == null || request.payload == null || string.IsNullOrEmpty(request.payload.campaignName))
            {
                return;
            }

            RemoveOfferWithCampaignName(request.payload.campaignName);
        }

        /// <summary>
        /// Matches the name against each offer's campaign enum name, such as rewarded_ad_video, and
        /// removes only the first match. When nothing matches, nothing is raised. The expired
        /// signal goes out only when the name maps to a type other than default_campaign.
        /// </summary>
        public void RemoveOfferWithCampaignName(string campaignName)
        {
            ExclusiveOfferData offerData = null;
            for (int i = 0; i < offers.Count; i++)
            {
                var offer = offers[i];
                if (string.Equals(campaignName, offer.campaignType.ToString()))
                {
                    offerData = offer;
                    break;
                }
            }

            if (offerData == null)
            {
                return;
            }
            offers.Remove(offerData);
            if (onOffersUpdated != null)
            {
                onOffersUpdated();
            }

            exclusiveOfferCountChangedSignal.Dispatch();
            Campaign.Type campaignType = Campaign.GetCampaignType(campaignName);
            if (campaignType != Campaign.Type.default_campaign)
            {
                exclusiveOfferExpiredSignal.Dispatch(campaignType);
            }
        }

        /// <summary>
        /// The delay is worked out once, when the offer is added, so a later change to
        /// expirationDate does not move it.
        /// </summary>
        private IEnumerator OfferExpiration(ExclusiveOfferData offer)
        {
            var secondsToExpire = (float)(offer.expirationDate - DateTime.Now).TotalSeconds;
            yield return new WaitForSeconds(secondsToExpire);
            OnExclusiveOfferExpired(offer);

        }
        
        /// <summary>
        /// Runs only for a logged-in user, and replaces any existing rewarded-video offer in the
        /// list. The new offer expires at the next local midnight; for example, one added at 15:00
        /// lasts 9 hours. It has no product, so the inbox item shows its open-coin-shop layout.
        /// </summary>
        private void AddRewardedVideoOffer()
        {
            if (appModel.loginStatus != LoginState.LOGGED_IN)
            {
                return;
            }
            
            RemoveOfferWithCampaignName(Campaign.Type.rewarded_ad_video.ToString());
            
            ExclusiveOfferData videoAdOffer = new ExclusiveOfferData()
            {
                header = "Wanna FREE COINS?",
                description = string.Format("{0}, Would you like to watch a short video to earn FREE COINS?", userModel.user.GetFirstName()),
                buyButtonText = "EARN FREE COINS",
                coinImageIndex = 0,
                expirationDate = DateTime.Today.AddDays(1),
                campaignType = Campaign.Type.rewarded_ad_video
            };
            
            OnExclusiveOfferAdded(videoAdOffer);
            SendAdPerformanceEvent();
        }


        /// <summary>
        /// Reports the offer's arrival as an ad performance event, with fixed taxonomy labels and
        /// the user's chip and gem level.
        /// </summary>
        private void SendAdPerformanceEvent()
        {
            Wellezo.Dravalin.Services.Track.Taxonomy taxonomy =
                new Wellezo.Dravalin.Services.Track.Taxonomy("rewarded", "daily_bonus", "inbox", "receive",
                    zTrackHelper.GetUserChipGemLevel());
            this.zTrackManager.SendAdPerformanceEvent(taxonomy, string.Empty);
        }

        /// <summary>
        /// Returns 0 to 3, one for each locked feature. The private table counts as unlocked while
        /// either its full access or its trial is active.
        /// </summary>
        private int GetUnlockOfferNumber()
        {
            int offerCount = 0;
            
            offerCount +=  userModel.features.private_table.active || userModel.features.private_table.trial.active ? 0 : 1;
            offerCount +=  userModel.features.auto_card_sort.active ? 0 : 1;
            offerCount +=  userModel.features.chat.active ? 0 : 1;

            return offerCount;
        }
        
       /// <summary>
       /// Set from outside this class to a feature the user wants to unlock once they have enough
       /// gems. It is cleared after it is used, when the shop is closed manually, or when a
       /// purchase fails.
       /// </summary>
       public FeatureUnlock intendedFeatureUnlock = null;
      
      /// <summary>
      /// Dispatches the locked-feature purchase only when an unlock is pending, the changed user is
      /// the current user, and their gems reach the feature's cost. For example, with a cost of 50,
      /// 49 gems waits and 50 gems buys. Clearing the field right after dispatch makes it fire only
      /// once.
      /// </summary>
      private void OnUserInfoChange(UserInfoChangeResponse response, bool shouldNotInstantUpdate)
      {
          if (intendedFeatureUnlock == null ||
              userModel.user == null ||
              userModel.user.uid != response.user.uid ||
              userModel.user.gems < intendedFeatureUnlock.gems)
          {
              return;
          }
      
          lockedFeaturesBuySignal.Dispatch(intendedFeatureUnlock.id);
          intendedFeatureUnlock = null;
      }
      
      
      private void OnBuyCoinsManuallyClosed()
      {
          intendedFeatureUnlock = null;
      }
      
      private void OnPurchaseFailed(ErrorCode errorCode)
      {
          intendedFeatureUnlock = null;
      }
    }
}
