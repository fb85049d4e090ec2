using System.Collections.Generic;
using System.Text.Json.Nodes;
using BillingUnityLibraries;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.billing.templates;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>The store: purchases through the billing library's store and the payment service.
    /// </summary>
    public class EconomyTests : GameTest
    {
        /// <summary>Logs in as a guest and waits for the post-login steps up to the daily bonus.
        /// </summary>
        internal static void LoginInLobby(GameSession session)
        {
            session.LoginAsGuest();
            Assert.True(session.RunUntil(() => session.Get<LobbyModel>().didReceiveDailyBonusResponse, 10));
        }

        /// <summary>
        /// Opens the store screen as its scene holds it (the view with its classic template and one
        /// coin item) once the store's products are in, and waits until the store has handed back
        /// the purchases left from before, so that only the test's purchase is verified after.
        /// </summary>
        private ClassicItem OpenStoreWithOneCoinItem()
        {
            LoginInLobby(session);
            bool oldPurchasesRetried = false;
            session.Get<StartVerifyPurchasedProductSignal>().AddListener(r => oldPurchasesRetried |= r.retry);
            Assert.True(session.RunUntil(() => oldPurchasesRetried && session.Get<ProductModel>().SortedDefaultCoinProducts.Length > 0, 15));

            BuyCoinsContextView scene = session.AddView<BuyCoinsContextView>();
            GameObject screen = new GameObject("BuyCoinsView");
            screen.SetActive(false);
            screen.transform.SetParent(scene.transform, false);
            BuyCoinsView view = screen.AddComponent<BuyCoinsView>();
            Classic template = session.AddView<Classic>(view);
            ClassicItem item = session.AddView<ClassicItem>(template);
            GameSession.SetField(template, "coinItems", new List<ClassicItem> { item });
            GameSession.SetField(view, "buyCoinsTemplateGameObjects", new[] { template.gameObject });
            screen.SetActive(true);
            session.RunFor(0.2);
            return item;
        }

        /// <summary>Runs until the store has consumed the purchase, which it does once the payment
        /// service has answered.</summary>
        private void RunUntilConsumed()
        {
            bool consumed = false;
            BillingFacade.Instance.OnLog += (message, inProgress) => consumed |= message.Contains("ConsumePurchase");
            Assert.True(session.RunUntil(() => consumed, 10));
        }

        [Fact]
        public void StorePurchaseApprovedByThePaymentServiceAddsTheCoins()
        {
            ClassicItem item = OpenStoreWithOneCoinItem();
            ProxyProduct product = item.Product;
            Assert.Equal(session.Get<ProductModel>().SortedDefaultCoinProducts[0], product);
            // The payment service approves this purchase's store receipt.
            session.Get<StartVerifyPurchasedProductSignal>().AddListener(r => session.Server.ApprovePurchase(r.receipt));
            UserModel user = session.Get<UserModel>();
            long chips = user.user.chips;

            Classic.view.BuyButtonPressedFromItem(item);
            Assert.True(session.RunUntil(() => user.paymentInfo.is_paid, 10));
            Assert.True(session.RunUntil(() => user.user.chips == chips + product.AmountInLong, 5));
        }

        [Fact]
        public void UnpaidStorePurchaseAddsNoCoins()
        {
            ClassicItem item = OpenStoreWithOneCoinItem();
            bool verified = false;
            session.Get<PurchaseVerifiedSignal>().AddListener(() => verified = true);
            UserModel user = session.Get<UserModel>();
            long chips = user.user.chips;

            Classic.view.BuyButtonPressedFromItem(item);
            RunUntilConsumed();
            session.RunFor(0.5);
            Assert.False(verified);
            Assert.False(user.paymentInfo.is_paid);
            Assert.Equal(chips, user.user.chips);
            Assert.Equal(chips, session.ServerAccount().Chips);
        }

        [Fact]
        public void ChatBoughtWithGemsTakesThemOffTheLobbysBalance()
        {
            LobbyScreenView lobby = GameScene.EnterLobby(session);
            UserModel user = session.Get<UserModel>();
            Assert.True(session.RunUntil(() => user.lockedFeatures != null, 10));
            Assert.Equal(20, user.user.gems);
            // The chat unlock slider of the game screen with its button, as the scene holds them;
            // the view binds the button to the server's first offer, ten gems for a week.
            ChatUnlockView chat = session.AddView<ChatUnlockView>(GameScene.Find<GameScreenView>());
            UnlockFeatureButton button = session.AddView<UnlockFeatureButton>(chat);
            GameSession.SetField(chat, "buttons", new[] { button });
            chat.gameObject.SetActive(false);
            chat.gameObject.SetActive(true);
            Assert.Equal("10", button.gemAmountText.text);
            bool bought = false;
            session.Get<LockedFeaturesPurchasedSignal>().AddListener(() => bought = true);

            chat.UnlockButtonPressed(button);

            Assert.True(session.RunUntil(() => bought, 5));
            Assert.True(session.RunUntil(() => user.user.gems == 10, 5));
            Assert.True(session.RunUntil(() => lobby.profile.gemsText.text == "10", 5));
            Assert.Equal(10, session.ServerAccount().Gems);
            Assert.Contains("chat", session.ServerAccount().Features);
        }

        [Fact]
        public void AServerUserUpdateWithNoPlaceIsHandedOnToTheScreens()
        {
            LoginInLobby(session);
            bool handedOn = false;
            session.Get<UserInfoChangeSignal>().AddListener((response, animate) => handedOn |= response.place == null);
            Account me = session.ServerAccount();
            lock (session.Server.World.Sync)
            {
                me.Chips += 300;
                JsonObject message = World.Message(1020, "USER_INFO_CHANGE", 0);
                message["user"] = me.ToUser(-1);
                World.Send(me, message);
            }

            Assert.True(session.RunUntil(() => handedOn, 5));
            Assert.Equal(me.Chips, session.Get<UserModel>().user.chips);
        }
    }
}
