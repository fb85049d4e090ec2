// Stand-in for the MoPub ads SDK for Unity (MoPubManager's events, MoPubAndroid, MoPubBase): no
// ad network is reached. Initializing reports the SDK initialized; a rewarded video request
// fails with no fill, unless a test's own call to StandInFill makes ads available. A shown ad
// then plays at once: the reward event (if the test asked for one) and the closed event follow;
// the custom data of a rewarded video is kept for the test, which plays the network's reward
// callback to the game's server.
using System;
using System.Collections.Generic;

public class MoPubBase
{
    public enum RewardedNetwork
    {
        Unity,
        Facebook,
        IronSource,
        AdMob,
        Tapjoy
    }

    public class SdkConfiguration
    {
        public string AdUnitId;
        public RewardedNetwork[] NetworksToInit;
    }
}

public class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;

    public static event Action<string> OnRewardedVideoLoadedEvent;

    public static event Action<string, string> OnRewardedVideoFailedEvent;

    public static event Action<string> OnRewardedVideoExpiredEvent;

    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;

    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;

    public static event Action<string> OnRewardedVideoClosedEvent;

    // For tests only: a new run of the app has no listeners from the run before.
    internal static void StandInReset()
    {
        OnSdkInitializedEvent = null;
        OnRewardedVideoLoadedEvent = null;
        OnRewardedVideoFailedEvent = null;
        OnRewardedVideoExpiredEvent = null;
        OnRewardedVideoFailedToPlayEvent = null;
        OnRewardedVideoReceivedRewardEvent = null;
        OnRewardedVideoClosedEvent = null;
    }

    internal static void SdkInitialized(string adUnitId)
    {
        if (OnSdkInitializedEvent != null)
        {
            OnSdkInitializedEvent(adUnitId);
        }
    }

    internal static void RewardedVideoLoaded(string adUnitId)
    {
        if (OnRewardedVideoLoadedEvent != null)
        {
            OnRewardedVideoLoadedEvent(adUnitId);
        }
    }

    internal static void RewardedVideoFailed(string adUnitId, string error)
    {
        if (OnRewardedVideoFailedEvent != null)
        {
            OnRewardedVideoFailedEvent(adUnitId, error);
        }
    }

    internal static void RewardedVideoFailedToPlay(string adUnitId, string error)
    {
        if (OnRewardedVideoFailedToPlayEvent != null)
        {
            OnRewardedVideoFailedToPlayEvent(adUnitId, error);
        }
    }

    internal static void RewardedVideoReceivedReward(string adUnitId, string label, float amount)
    {
        if (OnRewardedVideoReceivedRewardEvent != null)
        {
            OnRewardedVideoReceivedRewardEvent(adUnitId, label, amount);
        }
    }

    internal static void RewardedVideoClosed(string adUnitId)
    {
        if (OnRewardedVideoClosedEvent != null)
        {
            OnRewardedVideoClosedEvent(adUnitId);
        }
    }
}

public class MoPubAndroid : MoPubBase
{
    private static bool fill;
    private static bool rewardOnShow;
    private static readonly HashSet<string> loaded = new HashSet<string>();

    public static bool IsSdkInitialized { get; private set; }

    // For tests only: the custom data of each video shown with its reward.
    public static readonly List<string> StandInRewardedCustomData = new List<string>();

    // For tests only: whether ad requests are filled, and whether a shown ad grants its reward;
    // a call starts afresh (no ad loaded, no custom data kept).
    public static void StandInFill(bool fillRequests, bool grantReward)
    {
        fill = fillRequests;
        rewardOnShow = grantReward;
        loaded.Clear();
        StandInRewardedCustomData.Clear();
    }

    // For tests only: the ad SDK as a new run of the app finds it (not initialized, no fill).
    public static void StandInReset()
    {
        IsSdkInitialized = false;
        StandInFill(false, false);
        MoPubManager.StandInReset();
    }

    public static void InitializeSdk(SdkConfiguration sdkConfiguration)
    {
        IsSdkInitialized = true;
        MoPubManager.SdkInitialized(sdkConfiguration.AdUnitId);
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
    }

    public static void RequestRewardedVideo(string adUnitId, List<object> mediationSettings = null, string keywords = null, string userDataKeywords = null,
        double latitude = 99999, double longitude = 99999, string customerId = null)
    {
        if (fill)
        {
            loaded.Add(adUnitId);
            MoPubManager.RewardedVideoLoaded(adUnitId);
        }
        else
        {
            MoPubManager.RewardedVideoFailed(adUnitId, "No ad available.");
        }
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return loaded.Contains(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId, string customData = null)
    {
        if (!loaded.Remove(adUnitId))
        {
            MoPubManager.RewardedVideoFailedToPlay(adUnitId, "No ad loaded.");
            return;
        }
        if (rewardOnShow)
        {
            StandInRewardedCustomData.Add(customData);
            MoPubManager.RewardedVideoReceivedReward(adUnitId, "reward", 1f);
        }
        MoPubManager.RewardedVideoClosed(adUnitId);
    }
}
