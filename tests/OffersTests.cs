using System;
using System.Linq;
using System.Reflection;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>Offers and bonuses: campaigns, the lobby's web popup, locked features, the daily
    /// and time bonuses and rewarded videos.</summary>
    public class OffersTests : GameTest
    {
        /// <summary>Logs in as a guest with the game scene held, and waits for the lobby.</summary>
        private LobbyScreenView EnterLobby()
        {
            GameScene.Hold();
            if (session.Root == null)
            {
                session.Start();
            }
            session.LoginAsGuest();
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.LOBBY, 5));
            // The game screen's profile view lies below the depth that the engine stand-in fills
            // with blank placeholders; its coin animation gets the balance texts the scene gives.
            foreach (CoinAnimationText text in UnityEngine.Object.FindObjectsOfType<CoinAnimationText>())
            {
                foreach (string field in new[] { "coinTarget", "gemTarget" })
                {
                    FieldInfo target = typeof(CoinAnimationText).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
                    if (target.GetValue(text) == null)
                    {
                        target.SetValue(text, session.AddView<TextMeshProUGUI>(text.transform.parent));
                    }
                }
            }
            return GameScene.Find<LobbyScreenView>();
        }

        /// <summary>Closes the popups shown before the one that carries T (the welcome, and the
        /// error that the scene's private-table balloon shows when it wakes before the locked
        /// features came in), as the player's taps on their buttons do, and returns T once its
        /// popup is shown.</summary>
        private T PopupOnTop<T>() where T : Component
        {
            IPopupManager popups = session.Get<IPopupManager>();
            T wanted = null;
            Assert.True(session.RunUntil(() =>
            {
                wanted = popups.GetActivePopup<T>();
                Popup other = popups.GetActivePopup<Popup>();
                if (wanted == null && other != null && !(other is T))
                {
                    other.Dismiss();
                }
                return wanted != null;
            }, 10));
            return wanted;
        }

        /// <summary>The server runs a birthday offer: 25,000 chips for 0.99.</summary>
        private void BirthdayOffer()
        {
            lock (session.Server.World.Sync)
            {
                session.Server.World.Offers["birthday"] = new GinRummy.GameServer.SpecialOffer
                {
                    Name = "birthday", PopupUrl = session.Server.WebAddress + "/static/offer/birthday",
                    Header = "HAPPY BIRTHDAY", Chips = 25000
                };
            }
        }

        /// <summary>The page in the offer's popup follows one of its links.</summary>
        private static void FollowLink(UniWebView page, string query)
        {
            page.url = page.url.Split('#')[0] + query;
            page.Load();
        }

        /// <summary>The offer's popup on top of the lobby.</summary>
        private UniWebView OfferPopupInLobby()
        {
            EnterLobby();
            UniWebView page = PopupOnTop<UniWebView>();
            Assert.StartsWith(session.Server.WebAddress + "/static/offer/birthday#", page.url);
            Assert.True(page.StandInVisible);
            return page;
        }

        [Fact]
        public void BirthdayOfferShownInTheLobbyIsBought()
        {
            BirthdayOffer();
            bool oldPurchasesRetried = false;
            session.Start();
            session.Get<StartVerifyPurchasedProductSignal>().AddListener(r => oldPurchasesRetried |= r.retry);
            UniWebView page = OfferPopupInLobby();
            // The store has handed back the purchases left from before (not approved); the
            // payment service approves the offer's purchase.
            Assert.True(session.RunUntil(() => oldPurchasesRetried, 10));
            session.RunFor(0.5);
            session.Get<StartVerifyPurchasedProductSignal>().AddListener(r =>
            {
                if (r.payload.productId == "offer_birthday")
                {
                    session.Server.ApprovePurchase(r.receipt);
                }
            });
            long chips = session.ServerAccount().Chips;

            FollowLink(page, "?buyItem=offer_birthday");

            Assert.True(session.RunUntil(() => session.ServerAccount().Chips == chips + 25000, 10));
            Assert.True(session.RunUntil(() => session.Get<UserModel>().user.chips == chips + 25000, 5));
            Assert.Equal(1, session.ServerAccount().OfferUses["birthday"]);
            Assert.Empty(session.ServerAccount().ActiveOffers);
            Assert.Null(session.Get<CampaignModel>().GetCampaignByType(Campaign.Type.birthday));
            Assert.DoesNotContain(session.Get<ExclusiveOfferManager>().offers, o => o.campaignType == Campaign.Type.birthday);
        }

        [Fact]
        public void BirthdayOfferClosedIsKeptAmongTheExclusiveOffers()
        {
            BirthdayOffer();
            UniWebView page = OfferPopupInLobby();
            Campaign.Type dismissed = Campaign.Type.none;
            session.Get<CampaignPopupDismissedSignal>().AddListener(type => dismissed = type);
            bool purchase = false;
            session.Get<StartPurchaseProductSignal>().AddListener(payload => purchase = true);

            FollowLink(page, "?closePopup");

            Assert.Equal(Campaign.Type.birthday, dismissed);
            Assert.True(session.RunUntil(() => !page.StandInVisible, 5));
            Assert.False(purchase);
            ExclusiveOfferData kept = session.Get<ExclusiveOfferManager>().offers.Single(o => o.campaignType == Campaign.Type.birthday);
            Assert.Equal("HAPPY BIRTHDAY", kept.header);
            Assert.Equal("offer_birthday", kept.proxyProduct.Identifier);
            Assert.False(session.ServerAccount().OfferUses.ContainsKey("birthday"));
            Assert.True(session.ServerAccount().ActiveOffers.ContainsKey("birthday"));
        }

        [Fact]
        public void TheServersLobbyWebPopupIsShownOnceAfterLogin()
        {
            string url = session.Server.WebAddress + "/static/popup/survey";
            session.Server.World.LobbyPopupUrl = url;
            EnterLobby();

            UniWebView page = PopupOnTop<UniWebView>();
            Assert.Equal(url, page.url);
            Assert.True(page.StandInVisible);
            Assert.True(session.Get<LobbyModel>().customWebPopupResponse.shownOnLobby);
            Assert.False(GameScene.Find<LobbyScreenView>().GetComponent<LobbyScreenMediator>().CheckCustomWebPopup());
        }

        [Fact]
        public void OfferRefusedByTheServerIsNotAskedForAgain()
        {
            int triggers = 0;
            session.Server.World.Logger = line => triggers += line.Contains("offer/event_complete") ? 1 : 0;
            lock (session.Server.World.Sync)
            {
                // An offer for players short of chips, which the client triggers at login for all.
                session.Server.World.Offers["first_time_purchase"] = new GinRummy.GameServer.SpecialOffer
                {
                    Name = "first_time_purchase", PopupUrl = session.Server.WebAddress + "/static/offer/first", Chips = 5000, Threshold = 1000
                };
            }
            int failed = 0;
            EnterLobby();
            session.Get<CampaignCheckFailedSignal>().AddListener(type => failed++);
            CampaignModel campaigns = session.Get<CampaignModel>();
            Assert.True(session.RunUntil(() => campaigns.specialOffers != null && !campaigns.specialOffers.GetSpecialOffer(Campaign.Type.first_time_purchase).IsValid, 10));
            Assert.Equal(1, triggers);

            // Back in the lobby, the check runs again and fails without asking the server.
            session.Get<CheckCampaignSignal>().Dispatch(Campaign.Type.first_time_purchase);
            session.RunFor(0.5);
            Assert.True(failed >= 1);
            Assert.Equal(1, triggers);
            Assert.False(campaigns.IsThereAnyCampaign);
            Assert.Empty(session.ServerAccount().ActiveOffers);
        }

        /// <summary>The daily bonus popup on top of the lobby, once the bonus that the lobby fetched
        /// has reached the player's chips.</summary>
        private DailyBonusPopup DailyBonusPopupInLobby()
        {
            EnterLobby();
            DailyBonusPopup popup = PopupOnTop<DailyBonusPopup>();
            Assert.True(session.RunUntil(() => session.Get<UserModel>().user.chips == session.ServerAccount().Chips, 5));
            return popup;
        }

        [Fact]
        public void DailyBonusPopupShowsAndCollectsTheServersBonus()
        {
            DailyBonusPopup popup = DailyBonusPopupInLobby();
            // A new player's first day at level 1 with no friends: 500 for the day, 100 for the
            // level, credited when the lobby fetched it.
            Assert.Equal(600u, session.Get<AppModel>().lastConsumedTotalDailyBonus);
            Assert.Equal(50600, session.ServerAccount().Chips);
            long shown = 0;
            session.Get<UpdateProfileViewSignal>().AddListener((amount, coins) => shown += coins ? amount : 0);

            popup.CollectButtonPressed();

            Assert.True(session.RunUntil(() => session.Get<IPopupManager>().GetActivePopup<DailyBonusPopup>() == null, 5));
            Assert.Equal(600, shown);
            Assert.Equal(50600, session.ServerAccount().Chips);
        }

        [Fact]
        public void DailyBonusVideoAddsTheServersShareOfTheBonus()
        {
            MoPubAndroid.StandInFill(true, true);
            DailyBonusPopup popup = DailyBonusPopupInLobby();
            string completed = null;
            session.Get<RewardedAdCompletedSignal>().AddListener(placement => completed = placement);
            long shown = 0;
            session.Get<UpdateProfileViewSignal>().AddListener((amount, coins) => shown += coins ? amount : 0);

            popup.CollectAndShareButtonPressed();

            Assert.True(session.RunUntil(() => session.Get<IPopupManager>().GetActivePopup<DailyBonusPopup>() == null, 5));
            Assert.Equal("daily_bonus", completed);
            Assert.Equal(1200, shown);
            // The ad network tells the game's server that the video was watched; the server adds
            // the bonus again (100 percent) and tells the client.
            string claimed = null;
            session.Get<RewardedAdChipsClaimed>().AddListener(place => claimed = place);
            Assert.True(session.Server.RewardVideo(MoPubAndroid.StandInRewardedCustomData.Single()));
            Assert.True(session.RunUntil(() => claimed != null, 5));
            Assert.Equal("REWARDED_AD", claimed);
            Assert.Equal(51200, session.ServerAccount().Chips);
            Assert.Equal(51200, session.Get<UserModel>().user.chips);
        }

        [Fact]
        public void DailyBonusVideoWithNoAdCollectsTheBonusAndKeepsAVideoOffer()
        {
            DailyBonusPopup popup = DailyBonusPopupInLobby();
            long shown = 0;
            session.Get<UpdateProfileViewSignal>().AddListener((amount, coins) => shown += coins ? amount : 0);

            popup.CollectAndShareButtonPressed();

            Assert.True(session.RunUntil(() => session.Get<IPopupManager>().GetActivePopup<DailyBonusPopup>() == null, 5));
            Assert.Equal(600, shown);
            Assert.Contains(session.Get<ExclusiveOfferManager>().offers, o => o.campaignType == Campaign.Type.rewarded_ad_video);
            Assert.Empty(MoPubAndroid.StandInRewardedCustomData);
            Assert.Equal(50600, session.ServerAccount().Chips);
        }

        /// <summary>A returning player on this device who has lost his chips down to this many and
        /// has had today's daily bonus.</summary>
        private void ReturningPlayerWithChips(long chips)
        {
            lock (session.Server.World.Sync)
            {
                Account account = session.Server.World.CreateAccount(Wellezo.Core.Platform.DeviceInfo.AndroidId, null);
                account.Chips = chips;
                account.LastDailyBonus = DateTime.UtcNow;
            }
        }

        /// <summary>The store closed without a purchase and no offer to show instead: the lobby
        /// offers a video for a free game to a player short of chips.</summary>
        private RewardedAdPopup StoreClosedWithoutPurchase()
        {
            EnterLobby();
            Assert.True(session.RunUntil(() => session.Get<CampaignModel>().specialOffers != null, 10));
            session.Get<CheckCampaignSignal>().Dispatch(Campaign.Type.close_buy_coins);
            return PopupOnTop<RewardedAdPopup>();
        }

        [Fact]
        public void LostChipsVideoPaysTheBonusAndStartsAGame()
        {
            MoPubAndroid.StandInFill(true, true);
            ReturningPlayerWithChips(500);
            RewardedAdPopup popup = StoreClosedWithoutPurchase();
            string completed = null;
            session.Get<RewardedAdCompletedSignal>().AddListener(placement => completed = placement);
            int playNowRoom = 0;
            session.Get<LobbyPlayNowRequestSignal>().AddListener(room => playNowRoom = room);

            popup.WatchButtonPressed();

            Assert.True(session.RunUntil(() => completed != null, 5));
            Assert.Equal("insufficient_chips", completed);
            // The ad network tells the game's server; the server pays the bonus, and the lobby,
            // told of it, takes the player to a game in the first room.
            Assert.True(session.Server.RewardVideo(MoPubAndroid.StandInRewardedCustomData.Single()));
            Assert.True(session.RunUntil(() => playNowRoom != 0, 5));
            Assert.Equal(1500, session.ServerAccount().Chips);
            Assert.Equal(1500, session.Get<UserModel>().user.chips);
            Assert.Equal(GameScene.Find<LobbyScreenView>().carousel.rooms[0].Model.roomId, playNowRoom);
        }

        [Fact]
        public void LostChipsVideoClosedBeforeItsEndPaysNothing()
        {
            MoPubAndroid.StandInFill(true, false);
            ReturningPlayerWithChips(500);
            RewardedAdPopup popup = StoreClosedWithoutPurchase();
            string closed = null;
            bool completed = false;
            session.Get<RewardedAdClosedSignal>().AddListener(placement => closed = placement);
            session.Get<RewardedAdCompletedSignal>().AddListener(placement => completed = true);

            popup.WatchButtonPressed();

            Assert.True(session.RunUntil(() => closed != null, 5));
            Assert.Equal("insufficient_chips", closed);
            Assert.False(completed);
            Assert.Empty(MoPubAndroid.StandInRewardedCustomData);
            session.RunFor(0.5);
            Assert.Equal(500, session.ServerAccount().Chips);
            Assert.Equal(500, session.Get<UserModel>().user.chips);
            Assert.Equal(1, session.Get<VideoAdModel>().data.lobby_after_lost_chips.watch_count);
        }

        /// <summary>The auto sort unlock slider of the game screen with a button for each of the
        /// server's offers (the scene holds the buttons; the view binds them to the offers).
        /// </summary>
        private UnlockFeatureButton[] AutoSortUnlockButtons(AutoSortUnlockView view)
        {
            Assert.True(session.RunUntil(() => session.Get<UserModel>().lockedFeatures != null, 10));
            UnlockFeatureButton[] buttons = { session.AddView<UnlockFeatureButton>(view), session.AddView<UnlockFeatureButton>(view) };
            GameSession.SetField(view, "buttons", buttons);
            view.gameObject.SetActive(false);
            view.gameObject.SetActive(true);
            return buttons;
        }

        [Fact]
        public void AutoSortUnlockedWithGems()
        {
            EnterLobby();
            AutoSortUnlockView view = GameScene.Find<AutoSortUnlockView>();
            UnlockFeatureButton[] buttons = AutoSortUnlockButtons(view);
            Assert.Equal("FOR 7 DAYS", buttons[0].buttonText.text);
            Assert.Equal("10", buttons[0].gemAmountText.text);
            bool unlocked = false;
            session.Get<AutoSortUnlockedSignal>().AddListener(() => unlocked = true);
            UserModel user = session.Get<UserModel>();
            Assert.False(user.features.auto_card_sort.ActiveNow);

            view.UnlockButtonPressed(buttons[0]);

            Assert.True(session.RunUntil(() => unlocked, 5));
            Assert.True(user.features.auto_card_sort.ActiveNow);
            Assert.Equal(10, session.ServerAccount().Gems);
            Assert.Contains("auto_card_sort", session.ServerAccount().Features);
        }

        [Fact]
        public void AutoSortUnlockWithTooFewGemsOpensTheGemShopAndBuysNothing()
        {
            EnterLobby();
            AutoSortUnlockView view = GameScene.Find<AutoSortUnlockView>();
            UnlockFeatureButton[] buttons = AutoSortUnlockButtons(view);
            Assert.Equal("30", buttons[1].gemAmountText.text);
            FeatureUnlock pending = null;
            session.Get<FeatureUnlockProcessStartedSignal>().AddListener(unlock => pending = unlock);
            bool bought = false;
            session.Get<LockedFeaturesPurchasedSignal>().AddListener(() => bought = true);
            session.Get<LockedFeaturesPurchaseFailedSignal>().AddListener(() => bought = true);

            view.UnlockButtonPressed(buttons[1]);

            Assert.Same(buttons[1].featureUnlock, pending);
            session.RunFor(1);
            Assert.False(bought);
            Assert.False(session.Get<UserModel>().features.auto_card_sort.ActiveNow);
            Assert.Equal(20, session.ServerAccount().Gems);
            Assert.DoesNotContain("auto_card_sort", session.ServerAccount().Features);
        }

        [Fact]
        public void AutoSortTrialStartsFromTheLockedSwitch()
        {
            EnterLobby();
            DeadwoodPanel panel = GameScene.Find<DeadwoodPanel>();
            // The countdown that the scene's timer text carries.
            TextMeshProUGUI timer = (TextMeshProUGUI)GameSession.GetField(panel, "timerText");
            GameSession.SetField(panel, "countdown", timer.gameObject.AddComponent<Countdown>());
            UserModel user = session.Get<UserModel>();
            Assert.True(session.RunUntil(() => user.features != null && user.features.auto_card_sort.trigger, 5));
            bool unlocked = false;
            session.Get<AutoSortUnlockedSignal>().AddListener(() => unlocked = true);
            // The table's tutorial offers the trial (after a lost game, as HowToPlayManager
            // decides); the player taps the locked switch.
            session.Get<DisplayAutoSortTutorialSignal>().Dispatch("TRY NOW!");
            SwitchSlider locked = (SwitchSlider)GameSession.GetField(panel, "autoSortSwitch");

            locked.OnPointerClick();

            Assert.True(session.RunUntil(() => unlocked, 5));
            AutoSortFeature autoSort = user.features.auto_card_sort;
            Assert.True(autoSort.ActiveNow);
            Assert.True(autoSort.is_trial);
            Assert.False(autoSort.IsLifetime);
            Assert.False(autoSort.trigger);
            Assert.Equal(2, session.ServerAccount().AutoSortTrials);
            Assert.DoesNotContain("auto_card_sort", session.ServerAccount().Features);

            // The next table's panel starts its own countdown with under a second of the trial
            // left: it ends at once and hides the timer.
            GameObject timerBackground = (GameObject)GameSession.GetField(panel, "timerBackground");
            Assert.True(timerBackground.activeSelf);
            GameSession.SetField(panel, "countdown", session.AddView<TextMeshProUGUI>(panel).gameObject.AddComponent<Countdown>());
            autoSort.timestamp = DateTime.Now.AddSeconds(0.5 - autoSort.countdown);
            session.Get<UserFeaturesUpdatedSignal>().Dispatch();
            Assert.False(timerBackground.activeSelf);
        }

        [Fact]
        public void TimeBonusDueAtTheTableIsCollectedFromTheGameScreen()
        {
            session.Server.World.BotJoinSeconds = 600;
            LobbyScreenView lobby = EnterLobby();
            lock (session.Server.World.Sync)
            {
                // The first stage's wait has passed on the server's clock.
                session.ServerAccount().LastTimeBonus = DateTime.UtcNow.AddSeconds(-World.TimeBonusStageSeconds[0]);
            }
            ITimeBonusManager timeBonus = session.Get<ITimeBonusManager>();
            Assert.False(timeBonus.CanClaimBonus);
            bool joined = false;
            session.Get<JoinTableSignal>().AddListener(() => joined = true);
            lobby.PlayNow(lobby.carousel.rooms[0]);
            Assert.True(session.RunUntil(() => joined));
            Assert.True(timeBonus.CanClaimBonus);
            TimeBonusResponse collected = null;
            session.Get<TimeBonusSignal>().AddListener(r => collected = r);
            long chips = session.ServerAccount().Chips;

            // The button that the view finds among its children in the scene.
            TimeBonusView view = GameScene.Find<GameScreenHUD>().timeBonusView;
            GameSession.SetField(view, "collectButton", session.AddView<Button>(view));
            GameScene.Find<GameScreenView>().TimeBonusButtonPressed();

            Assert.True(session.RunUntil(() => collected != null, 5));
            Assert.Equal(100u, collected.addedChips);
            Assert.Equal(chips + 100, session.ServerAccount().Chips);
            Assert.True(session.RunUntil(() => session.Get<UserModel>().user.chips == chips + 100, 5));
            // Both sides are at the second stage: 250 chips after ten minutes.
            Assert.Equal(1, session.ServerAccount().TimeBonusStage);
            Assert.Equal(250u, timeBonus.CurrentBonusValue);
            Assert.Equal(600u, timeBonus.CurrentBonusTime);
            Assert.False(timeBonus.CanClaimBonus);
        }

        [Fact]
        public void TheLastTimeBonusStageIsCollectedAndThenAllAreClaimed()
        {
            session.Server.World.BotJoinSeconds = 600;
            LobbyScreenView lobby = EnterLobby();
            int last = World.TimeBonusStageSeconds.Length - 1;
            lock (session.Server.World.Sync)
            {
                session.ServerAccount().TimeBonusStage = last;
                session.ServerAccount().LastTimeBonus = DateTime.UtcNow.AddSeconds(-World.TimeBonusStageSeconds[last]);
            }
            ITimeBonusManager timeBonus = session.Get<ITimeBonusManager>();
            bool joined = false;
            session.Get<JoinTableSignal>().AddListener(() => joined = true);
            lobby.PlayNow(lobby.carousel.rooms[0]);
            Assert.True(session.RunUntil(() => joined));
            Assert.False(timeBonus.AllBonusClaimed());
            TimeBonusResponse collected = null;
            session.Get<TimeBonusSignal>().AddListener(r => collected = r);

            TimeBonusView view = GameScene.Find<GameScreenHUD>().timeBonusView;
            GameSession.SetField(view, "collectButton", session.AddView<Button>(view));
            GameScene.Find<GameScreenView>().TimeBonusButtonPressed();

            Assert.True(session.RunUntil(() => collected != null, 5));
            Assert.Equal(World.TimeBonusStageChips[last], collected.addedChips);
            Assert.True(timeBonus.AllBonusClaimed());
        }
    }
}
