using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BillingUnityLibraries;
using BillingUnityLibraries.helpers;
using net.fendenor.analytics;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// The analytics library (001) and the billing library (003) as the editor runs them: their
    /// facades make the editor proxies, which answer after the delays they fake (run here at ten
    /// times the speed through the engine's time scale).
    /// </summary>
    public class LibraryTests : GameTest
    {
        /// <summary>
        /// A ConcurrentQueue lets the test's Any scan enumerate it while lines are still being
        /// added.
        /// </summary>
        private readonly ConcurrentQueue<string> serverLog = new ConcurrentQueue<string>();

        public LibraryTests()
        {
            // Replaces the world's logger for every test in this class, before any test body runs.
            session.Server.World.Logger = serverLog.Enqueue;
        }

        /// <summary>
        /// The facade's log must hold exactly these four lines in this order. The user id must be
        /// the same on two reads, and the advertising id must come back non-empty.
        /// </summary>
        [Fact]
        public void AnalyticsFacadeRunsItsEditorProxy()
        {
            List<string> log = new List<string>();
            string advertisingId = null;
            AnalyticsFacade analytics = AnalyticsFacade.Instance;
            analytics.OnLog += log.Add;
            analytics.OnAdvertisingIdReceived += id => advertisingId = id;

            analytics.StartPeakAPISession("api-key", PeakAnalyticsMode.Test);
            analytics.SendEvent("level_up", 3);
            Assert.Equal(analytics.GetAnalyticsUserId(), analytics.GetAnalyticsUserId());
            // The time scale is raised before the request, so the proxy's faked delay passes
            // within the five-second wait.
            Time.timeScale = 10;
            analytics.RequestAdvertisingId();
            Assert.True(session.RunUntil(() => advertisingId != null, 5));
            Application.Quit();
            StandInPlayerLoop.Step(0);

            Assert.Equal(new[] { "PeakAPI Session Started.", "Event level_up sent.", "Advertising id requested...", "Session Stopped." }, log);
            Assert.False(string.IsNullOrEmpty(advertisingId));
        }

        [Fact]
        public void BillingHelperInitializesAndQueriesTheStoreAndAnUnpaidPurchaseIsNotVerified()
        {
            session.Start();
            Time.timeScale = 10;
            IBillingLibraryHelper billing = session.Get<IBillingLibraryHelper>();

            bool? initialized = null;
            BillingUnityLibraries.callbacks.InitializeResultCallback onInitialize = (result, error) => initialized = result;
            billing.StartInitialize(new BillingConfig(), onInitialize);
            Assert.True(session.RunUntil(() => initialized != null, 5));
            // FinishInitialize takes the same callback and the result it reported.
            // IsInitializationSuccessful is checked only after that call.
            billing.FinishInitialize(onInitialize, initialized.Value);
            Assert.True(billing.IsInitializationSuccessful());

            BillingProduct[] products = null;
            BillingUnityLibraries.callbacks.QueryInventoryResultCallback onInventory = (result, found) => products = found;
            billing.StartQueryInventory(new[] { "coins_1", "gems_1" }, onInventory);
            Assert.True(session.RunUntil(() => products != null, 5));
            billing.FinishQueryInventory(onInventory);
            Assert.Equal(new[] { "coins_1", "gems_1" }, Array.ConvertAll(products, p => p.Identifier));
            // The first product, coins_1, must be priced at exactly 10 as a float.
            Assert.Equal(10f, products[0].PriceAsFloat());

            // The editor's store hands over a transaction; the game sends it to verification, and
            // the server refuses what was never paid.
            PaymentVerificationRequest verification = null;
            bool verified = false;
            session.Get<StartVerifyPurchasedProductSignal>().AddListener(request => verification = request);
            session.Get<PurchaseVerifiedSignal>().AddListener(() => verified = true);
            billing.StartPurchase(new DeveloperPayload { productId = "coins_1", userId = "-1001" }, (id, product, payload, info, signature, retry) => { }, (code, message, product, retry) => { });
            Assert.True(session.RunUntil(() => verification != null, 5));
            Assert.Equal("coins_1", verification.productId);
            Assert.True(session.RunUntil(() => serverLog.Any(line => line.Contains("purchase not verified")), 5));
            // Once the refusal shows in the log, 0.2 seconds more run, so a late
            // PurchaseVerifiedSignal would still be caught before verified is checked.
            session.RunFor(0.2);
            Assert.False(verified);
        }
    }
}
