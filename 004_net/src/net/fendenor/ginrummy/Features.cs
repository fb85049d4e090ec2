/*
 * Describes which client features the server has switched on, with each Feature subclass adding
 * its own rules to a shared active flag and countdown. A timed feature counts its countdown in
 * seconds from timestamp, so ActiveNow, RemainingTimeSpan and GetRemainingDays all compare
 * timestamp plus countdown with the current clock. The sort button and inbox message entries do
 * not derive from Feature and carry no timing.
 */
using System;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class Features
    {
        public SearchTableFeature search_table;
        public PrivateTableFeature private_table;
        public DoubleCoinsFeature double_coins;
        public DoubleDailyBonus double_daily_bonus;
        public Feature chat;
        public AutoSortFeature auto_card_sort;
        public SortButtonFeature card_sort;
        public InboxMessageFeature private_message;
    }

    [Serializable]
    public class FeaturesHttpWrapper
    {
        public Features features;
    }

    [Serializable]
    public class Feature
    {
        public bool active;
        public long countdown;
        /// <summary>
        /// Defaults to the moment the object is constructed, so the countdown runs from then unless
        /// timestamp is assigned later.
        /// </summary>
        public DateTime timestamp = DateTime.Now;

        public bool ActiveNow
        {
            // A countdown of 0 means no expiry; otherwise the feature stops being active countdown
            // seconds after timestamp.
            get { return this.active && (this.countdown == 0 || this.timestamp.AddSeconds(this.countdown) > DateTime.Now); }
        }      

        public TimeSpan RemainingTimeSpan
        {
            // Goes negative once the feature has expired, and also for a lifetime feature, where
            // countdown is 0.
            get { return this.timestamp.AddSeconds(this.countdown) - DateTime.Now; }
        }

        public bool IsLifetime
        {
            get { return this.countdown == 0; }
        }

        public double GetRemainingDays()
        {
            // Rounds up, so 1.2 days left reports 2.
            return Math.Ceiling(this.RemainingTimeSpan.TotalDays);
        }
    }

    [Serializable]
    public class SearchTableFeature : Feature
    {
        public Rule rules;

        [Serializable]
        public struct Rule
        {
            public long minimum_amount;
        }
    }

    [Serializable]
    public class PrivateTableFeature : Feature
    {
        public Trial trial;
        public Rule rules;

        [Serializable]
        public struct Rule
        {
            public long minimum_level;
            public long minimum_package_amount;
        }

        [Serializable]
        public struct Trial
        {
            public bool active;
            public long countdown;
            public long trial_time;
        }
    }

    [Serializable]
    public class DoubleCoinsFeature : Feature
    {
        public int order;
        public Rule rules;

        [Serializable]
        public struct Rule
        {
            public int min_level;
            public int max_level;
        }
    }

    [Serializable]
    public class DoubleDailyBonus : Feature
    {
        public int remaining_time;
    }

    [Serializable]
    public class AutoSortFeature : Feature
    {
        public bool is_trial;
        public bool trigger;
        public int trial_count;
    }

    [Serializable]
    public class SortButtonFeature
    {
        public int type;

        public bool FunctionalityLimited
        {
            // Only type 1 counts as limited; any other value does not.
            get { return this.type == 1; }
        }
    }

    [Serializable]
    public class InboxMessageFeature
    {
        public bool active;
    }
}
