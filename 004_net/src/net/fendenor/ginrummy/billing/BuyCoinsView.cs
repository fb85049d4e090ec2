/*
 * Runs the buy-coins and buy-gems shop screen as a scene opened through GinCamera. All layout goes
 * to a template component and all purchasing to a BuyCoinsMediator. PresentBuyCoinsView passes a
 * trigger string and a gem-tab flag as scene parameters, which Awake copies into fields. Init then
 * wraps the serialized template objects and picks the first, and OnEnable builds campaign flags
 * from the mediator's models and hands them, with the user's coin and gem balances, to the
 * template. Template item buttons call back into this view to start a purchase, and OnDisable
 * dispatches the close_buy_coins campaign check only if no purchase was started during that
 * opening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Fabric.Crashlytics;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.commands;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;
using net.fendenor.ginrummy.billing.templates;

namespace net.fendenor.ginrummy.billing
{
    public class BuyCoinsView : View, IBuyCoinsView, IBackButtonHandler, SceneListener
    {
        /// <summary>
        /// Free-coin labels for coin items 1 onward while the default campaign runs; the entry at
        /// position n goes to item n+1. CampaignFreeCoinsAmounts chooses between this list and the
        /// iOS one.
        /// </summary>
        public static readonly List<string> campaignFreeCoinsAmountsAndroid = new List<string>
        {
            "50.000",
            "125.000",
            "300.000",
            "750.000",
            "3.300.000",
            "10.500.000"
        };

        public static readonly List<string> campaignFreeCoinsAmountsIOS = new List<string>
        {
            "50.000",
            "250.000",
            "600.000",
            "1.500.000",
            "3.250.000",
            "6.600.000"
        };

        /// <summary>
        /// Static so the static HideBuyCoinsView can read it inside its fade callback; it holds the
        /// trigger of the most recent opening and is null if the scene was added without a Trigger
        /// parameter.
        /// </summary>
        public static string buyCoinsViewTriggeredBy;

        public const string TRIGGER = "Trigger";
        
        public const string SHOW_BUY_GEM = "ShowBuyGem";

        private const string VIEW_TAG = "BuyCoinsView";

        private BuyCoinsMediator mediator;
        /// <summary>
        /// Cleared on every enable and set by either buy handler; OnDisable reads it to decide
        /// whether to dispatch the close_buy_coins campaign check.
        /// </summary>
        private bool didStartPurchaseOnLastOpen;
        private bool didOpenForBuyGem = false;

        /// <summary>
        /// Each entry must carry a component implementing IBuyCoinsTemplate; Init logs an error for
        /// any that doesn't, and only the first one is made active.
        /// </summary>
        [SerializeField]
        private GameObject[] buyCoinsTemplateGameObjects;

        private IBuyCoinsTemplate[] buyCoinTemplates;

        private IBuyCoinsTemplate activeTemplate;

        private readonly string BuyButtonPressSound = "Buy coins button";

        private CampaignFlags flags;

        /// <summary>
        /// Set in OnApplicationQuit so OnDisable can skip its audio calls while the application
        /// shuts down.
        /// </summary>
        private bool isApplicationQuitting;

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public IAudioManager audioManager { get; set; }

        [Inject]
        public CheckCampaignSignal checkCampaignSignal { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public IBillingLibraryHelper billingLibraryHelper { get; set; }

        [Inject]
        public TournamentActivateBuyLivesOnGoingSignal TournamentActivateBuyLivesOnGoingSignal { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public BuyCoinsManuallyClosedSignal buyCoinsManuallyClosedSignal { get; set; }

        public static List<string> CampaignFreeCoinsAmounts
        {
            get
            {
                // Only Android builds outside the Amazon market get the Android amounts; iOS and
                // Amazon builds both get the iOS list.
                return BuildInfo.isAndroid() && !BuildInfo.isAmazonMarket() ? campaignFreeCoinsAmountsAndroid : campaignFreeCoinsAmountsIOS;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Both values come from the dictionary PresentBuyCoinsView passes to
            // GinCamera.AddScene.
            buyCoinsViewTriggeredBy = GinCamera.GetParameter<string>(TRIGGER);
            didOpenForBuyGem = GinCamera.GetParameter<bool>(SHOW_BUY_GEM);

            this.Register(SceneMeta.Type.BUY_COINS);
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();

            logger.I(string.Format("{0} activated.", name));

            // Needs Init to have run first, since mediator and activeTemplate are only assigned
            // there.
            activeTemplate.Init(mediator);

            mediator.lobbyModel.IsBuyCoinsViewActive = true;

            didStartPurchaseOnLastOpen = false;

            // Flags are captured once per opening; RefreshView later re-reads only
            // hasDefaultCampaign, so the other three keep the values read here.
            flags = new CampaignFlags()
            {
                hasDefaultCampaign = mediator.CampaignModel.IsDefaultCampaignActive,
                hasDoubleCoinsOffer = mediator.UserModel.CanSeeDoubleCoinsOffer,
                hasPrivateTableOffer = mediator.UserModel.CanSeePrivateTableOffer,
                isPaidUser = mediator.UserModel.paymentInfo.is_paid
            };

            activeTemplate.SetupView(flags, mediator.UserModel.user.chips, mediator.UserModel.user.gems);

            audioManager.PlayMusic("Buy coins music");
        }

        private void OnApplicationQuit()
        {
            isApplicationQuitting = true;    
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();

            logger.I(string.Format("{0} deactivated.", name));

            mediator.lobbyModel.IsBuyCoinsViewActive = false;

            activeTemplate.Close();

            // A purchase started during this opening suppresses the campaign check, so closing
            // after a purchase attempt doesn't dispatch close_buy_coins.
            if (!didStartPurchaseOnLastOpen)
            {
                checkCampaignSignal.Dispatch(Campaign.Type.close_buy_coins);
            }

            // The lobby flag, template close and campaign check above still run while quitting;
            // only the audio below is skipped.
            if (isApplicationQuitting)
            {
                return;
            }

            // An exception from either audio call is recorded to Crashlytics with its stack trace
            // instead of leaving OnDisable; if PlaySfx throws, StopMusic is not reached.
            try
            {
                audioManager.PlaySfx("Popup close");
                audioManager.StopMusic("Buy coins music");
            }
            catch (Exception e)
            {
                Crashlytics.RecordCustomException("PlaySFX", "Failed to play sfx", e.StackTrace);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            this.Unregister(SceneMeta.Type.BUY_COINS);
        }

        public string BuyCoinsViewTriggeredBy()
        {
            return buyCoinsViewTriggeredBy;
        }

        public void Init(BuyCoinsMediator mediator)
        {
            this.mediator = mediator;

            // Templates are resolved once from the serialized objects; a missing interface leaves
            // a null slot and only logs.
            buyCoinTemplates = new IBuyCoinsTemplate[buyCoinsTemplateGameObjects.Length];

            for (int i = 0; i < buyCoinsTemplateGameObjects.Length; i++)
            {
                buyCoinTemplates[i] = buyCoinsTemplateGameObjects[i].GetComponent<IBuyCoinsTemplate>();
                if (buyCoinTemplates[i] == null)
                {
                    Debug.LogError("Buy coin " + i + " is missing the expected interface!");
                }
            }

            // The first template is always the active one; the others are resolved but not used by
            // this class.
            activeTemplate = buyCoinTemplates[0];
        }

        public int BuyCoinsItemCount()
        {
            return activeTemplate.BuyCoinsItems.Count;
        }

        public int BuyGemsItemCount()
        {
            return activeTemplate.BuyGemsItems.Count;
        }

        public void SetProductToBuyCoinsItem(int index, ProxyProduct product)
        {
            // Out-of-range indexes are ignored, so products beyond the template's item count are
            // dropped without notice.
            if (index < 0 || index >= activeTemplate.BuyCoinsItems.Count)
            {
                return;
            }
            activeTemplate.BuyCoinsItems[index].Product = product;
        }

        public void SetProductToBuyGemsItem(int index, ProxyProduct product)
        {
            if (index < 0 || index >= activeTemplate.BuyGemsItems.Count)
            {
                return;
            }
            activeTemplate.BuyGemsItems[index].Product = product;
        }

        public void SetProductToDoubleCoinsItem(ProxyProduct product)
        {
            activeTemplate.SetDoubleCoinsProduct(product);
        }

        public void RefreshView()
        {
            // Only the default-campaign flag is re-read; payment and offer flags stay as OnEnable
            // set them.
            flags.hasDefaultCampaign = mediator.CampaignModel.IsDefaultCampaignActive;
            activeTemplate.SetupView(flags, mediator.UserModel.user.chips, mediator.UserModel.user.gems);
        }

        public static void PresentBuyCoinsView(string trigger, bool didOpenForBuyGem = false)
        {
            GinCamera.AddScene(SceneMeta.Type.BUY_COINS, new Dictionary<string, object> { { TRIGGER, trigger }, {SHOW_BUY_GEM, didOpenForBuyGem}});
        }

        /// <summary>
        /// Finishes immediately without doing anything; HideBuyCoinsView passes it as the
        /// camera-translation callback only when the view was opened from
        /// PlayWithFriendsBalloonView, and null otherwise.
        /// </summary>
        private static IEnumerator BalloonViewCameraTranslation(Camera tCamera, SceneMeta sceneMeta)
        {

            yield break;
        }

        public static void HideBuyCoinsView()
        {
            // Finds the shop by its tag, so it needs no reference to the view; nothing happens
            // when no object carries the tag.
            var buyCoinsView = GameObject.FindWithTag(VIEW_TAG);
            if (buyCoinsView != null)
            {
                // Fades the parent's CanvasGroup to transparent over 0.1 seconds; input is blocked
                // and the top scene unloaded only once the fade completes.
                buyCoinsView.transform.parent.GetComponent<CanvasGroup>().DOFade(0f, 0.1f)
                    .OnComplete(() =>
                    {
                        buyCoinsView.transform.parent.GetComponent<CanvasGroup>().interactable = false;

                        var callback = buyCoinsViewTriggeredBy.Equals("PlayWithFriendsBalloonView") ? (PeakDirector.CameraTranslationDelegate)BalloonViewCameraTranslation : null;

                        GinCamera.UnloadTopScene(null,callback);
                    });
            }
        }

        public void backButtonPressed()
        {
            // The manual-close signal goes out before hiding starts; the tournament signal follows
            // only while a buy-lives process is pending.
            buyCoinsManuallyClosedSignal.Dispatch();
            HideBuyCoinsView();
            if (TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData != null)
            {
                TournamentActivateBuyLivesOnGoingSignal.Dispatch();
            }
        }

        public void BuyButtonPressedFromItem(IBuyCoinsItem item)
        {
            audioManager.PlaySfx(BuyButtonPressSound);
            mediator.StartPurchaseForProduct(item.Product);
            // Set after the purchase request and kept for the rest of this opening, whatever the
            // purchase outcome.
            didStartPurchaseOnLastOpen = true;
            
            var doubleProducts = mediator.productModel.GetDoubleCoinsProducts;
            
            // If the bought item's identifier matches the first double-coins product, the purchase
            // is tagged with a lobby/offer/shop PurchaseModel; other coin items leave
            // userModel.purchaseModel unchanged.
            if (doubleProducts != null && doubleProducts.Length > 0 && doubleProducts[0].Identifier.Equals(item.Product.Identifier))
            {
                userModel.purchaseModel = new PurchaseModel("lobby", "offer", "shop");
            }
        }
        
        public void BuyButtonPressedFromGemItem(IBuyGemsItem item)
        {
            audioManager.PlaySfx(BuyButtonPressSound);
            mediator.StartPurchaseForProduct(item.Product);
            didStartPurchaseOnLastOpen = true;
        }

        public void HandleBackButton()
        {
            backButtonPressed();
        }

        public void SceneLoading(SceneMeta.Type type)
        {
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
            if (type.IsBuyCoins())
            {
                // Tab choice waits for the scene to finish loading and comes from the SHOW_BUY_GEM
                // parameter read in Awake; SceneUnloading undoes the blur.
                activeTemplate.SetSelectedTab(didOpenForBuyGem);
                GinCamera.Blur();
            }
        }

        public void SceneShown(SceneMeta.Type type)
        {
            if (type == SceneMeta.Type.BUY_COINS)
            {
                // If the billing library didn't initialize, an info popup is filled and presented
                // over the shop, which stays open.
                if (!billingLibraryHelper.IsInitializationSuccessful())
                {
                    var ip = popupManager.GetInfoPopup();
                    popupManager.FillBillingNotAvailablePopup(ip);
                    ip.Present();
                }
            }
        }

        public void SceneUnloading(SceneMeta.Type type)
        {
            if (type.IsBuyCoins())
            {
                GinCamera.UnBlur();
            }
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
        }
    }
}
