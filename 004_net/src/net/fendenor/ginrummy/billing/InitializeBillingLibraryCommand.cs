/*
 * Starts the billing library with a config chosen by device: Google with its public key on Android
 * phones, Amazon on Amazon devices, and defaults elsewhere. The command is retained and timed so
 * it waits for the async result. The result callback and the timeout both end in
 * OnInitializeResult, which logs, fails on error, finishes initialization and releases the
 * command.
 */
using System;
using BillingUnityLibraries.callbacks;
using BillingUnityLibraries.helpers;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.command;

namespace net.fendenor.ginrummy.billing
{
    public class InitializeBillingLibraryCommand : AttributedCommand
    {
        [Inject]
        public IBillingLibraryHelper billingHelper { get; set; }

        private const string GOOGLE_PLAY_STORE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_STORE_PUBLIC_KEY";

        public override void Execute()
        {
            // Retain keeps the command alive after Execute returns, until Release runs in
            // OnInitializeResult.
            this.Retain();
            StartTimer(30);

            BillingConfig config = new BillingConfig();
            // On other platforms the market type keeps BillingConfig's default.
            if (BuildInfo.isAndroid()) {
                if (BuildInfo.DeviceType == DeviceType.Android) { 
                    config.GooglePlayStorePublicKey = GOOGLE_PLAY_STORE_PUBLIC_KEY;
                    config.MarketType = BillingConfig.Market.Google;
                } else if (BuildInfo.DeviceType == DeviceType.Amazon) {
                    config.MarketType = BillingConfig.Market.Amazon;
                }
            }
            logger.I("Initialize billing library. " + config.MarketType);

            billingHelper.StartInitialize(config, new InitializeResultCallback(OnInitializeResult));
        }

        public override void CommandTimeouted()
        {
            // A timeout goes through the same handler as a real failure, with result false.
            OnInitializeResult(false, "Timeouted");
        }

        void OnInitializeResult(bool result, String errorMessage)
        {
            if (result) {
                logger.I("BillingLibrary initializated successfully.");
            }
            else {
                logger.E(string.Format("BillingLibrary initialization failed: {0}",
                            errorMessage));
                // Fail marks the command as failed, but the handler still finishes initialization
                // and releases, so the helper learns the result either way.
                Fail();
            }

            billingHelper.FinishInitialize(new InitializeResultCallback(OnInitializeResult), result);

            StopTimer();
            Release();
        }
    }
}
