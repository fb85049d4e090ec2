/*
 * Data shapes for locked features that can be unlocked with gems: a list of unlock offers per
 * feature, plus the reply to a purchase.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class LockedFeatures
    {
        public LockedFeaturesData data;
    }

    [Serializable]
    public class LockedFeaturesData
    {
        public FeatureUnlock[] private_table;
        public FeatureUnlock[] chat;
        public FeatureUnlock[] auto_card_sort;
        public FeatureUnlock[] private_message;
    }

    [Serializable]
    public class FeatureUnlock
    {
        public long gems;
        public long expire_time;
        public string id;

        public int durationInDays 
        {
            // Whole days, rounded up from expire_time seconds: 86400 gives 1, 86401 gives 2, 0
            // gives 0.
            get { return (int)Math.Ceiling(expire_time / 86400f); }
        }
    }

    [Serializable]
    public class LockedFeatureBuyResponse
    {
        public string error;
        public LockedFeatureBuyResponseData data;
    }

    [Serializable]
    public class LockedFeatureBuyResponseData
    {
        public string feature_name;
        public int gems;
        public long expire_time;
        public string id;
    }
}
