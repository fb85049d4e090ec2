/*
 * Collects two kinds of telemetry: timed events, whose durations are sorted into logarithmic
 * buckets and reported as average, percentile and maximum values, and code flows, whose outcomes
 * are counted per state and info string. Callers pair a Begin call, which stores an in-progress
 * record under a fresh id, with an End call that removes it and folds the result into a per-key
 * aggregate. Heart beats expire records left open too long. Aggregates are flushed to the log
 * facade when it is present, and otherwise to the tracking facade, at intervals that lengthen
 * after every flush and are reset by BeginProcessing. When settings ask for it, the log facade's
 * own calls are timed and tracked through the same paths.
 */
using Wellezo.Core.ErrorHandling;
using Wellezo.Metrics.Analytics.Adapters;
using Wellezo.Core.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Wellezo.Dravalin.Services.Log;
using Wellezo.Core.Tasks;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Default implementation of telemetry calls. Client games may replace this with their own custom
    /// implementation.
    /// </summary>
    public class AnalyticsTelemetry :
        DefaultAnalyticsTelemetryBase
    {
        /// <summary>
        /// Zero is reserved as the invalid id. The counters below start at FirstValidId and skip
        /// back to it on wraparound, so neither ever issues zero.
        /// </summary>
        private const uint InvalidId = 0u;
        private const uint FirstValidId = 1u;

        /// <summary>
        /// Id's start at 1 since 0 is the invalid ID.
        /// </summary>
        private uint mNextEventId = FirstValidId;

        /// <summary>
        /// Id's start at 1 since 0 is the invalid ID.
        /// </summary>
        private uint mNextCodeFlowId = FirstValidId;

        /// <summary>
        /// In-progress recorded events keyed by id. Since ids rise with each begin, ascending key
        /// order follows begin order until the counter wraps, and OnHeartBeat scans from the front
        /// in that order.
        /// </summary>
        private SortedDictionary<RecordedEventId, InitialRecordedEvent> mBegunRecordedEvents =
            new SortedDictionary<RecordedEventId, InitialRecordedEvent>();

        /// <summary>
        /// Send throttling timestamps in wall-clock UTC from the shared state. BeginProcessing sets
        /// both to the current time, and each flush moves the matching one forward.
        /// </summary>
        internal DateTime mLastTimeSentRecordedEventUtc = AnalyticsService.ZeroUtcValue;
        internal DateTime mLastTimeSentCodeFlowUtc = AnalyticsService.ZeroUtcValue;
        /// <summary>
        /// Per-key histograms of finished event durations. Keys are never removed, because a flush
        /// zeroes the histogram in place. The number of distinct keys therefore only grows, and
        /// AddRecordedEvent caps it at TelemetryRecordEventLimit.
        /// </summary>
        private SortedDictionary<RecordedEventKey, RecordedEventSamples> mRecordedEventSamples =
            new SortedDictionary<RecordedEventKey, RecordedEventSamples>();
        /// <summary>
        /// Per-key outcome counts of finished or missing code flows. Unlike the event histograms,
        /// this map is emptied on every flush.
        /// </summary>
        private SortedDictionary<CodeFlowKey, CodeFlowRecords> mCodeFlowCounts =
            new SortedDictionary<CodeFlowKey, CodeFlowRecords>();
        /// <summary>
        /// In-progress code flows keyed by id, ordered the same way as mBegunRecordedEvents.
        /// </summary>
        private SortedDictionary<CodeFlowId, InitialCodeFlow> mBegunCodeFlows =
            new SortedDictionary<CodeFlowId, InitialCodeFlow>();

        /// <summary>
        /// Both are assigned in the constructor. If either argument is null, the constructor
        /// returns early and they stay null.
        /// </summary>
        private readonly SharedState mSharedState;
        private readonly AnalyticsHooks mHooks;
        /// <summary>
        /// Set once by Dispose. After that, every Begin and End call fails its precondition and
        /// returns false.
        /// </summary>
        private bool mDisposed;

        /// <summary>
        /// Create the telemetry.
        /// </summary>
        /// <param name="sharedState">Service shared state</param>
        /// <param name="hooks">Hooks raised for telemetry events</param>
        public AnalyticsTelemetry(SharedState sharedState, AnalyticsHooks hooks)
        {
            // Uses the non-short-circuit | so that both null checks run and Preconditions reports
            // each failure before the early return.
            if (!Preconditions.NotNull(sharedState, "sharedState") |
                !Preconditions.NotNull(hooks, "hooks"))
            {
                // We are not going to raise an exception in a constructor
                return;
            }

            mSharedState = sharedState;
            mHooks = hooks;

            // Subscribes to the log facade only when settings ask for it, and Dispose unsubscribes
            // under the same setting. Both begin events use the same generic handler, so single
            // and batched log calls are timed alike.
            if (sharedState.Settings.LogServiceAnalyticsRequired
                && sharedState.Settings.LogServiceFacade != null)
            {
                sharedState.Settings.LogServiceFacade.BeginLog += BeginLog;
                sharedState.Settings.LogServiceFacade.BeginLogBatch += BeginLog;
            }
        }

        /// <summary>
        /// For unit testing only.
        /// </summary>
        internal bool throwUnitTestException;

        /// <summary>
        /// Begins processing the telemetry. This resets the send limiters.
        /// </summary>
        public override void BeginProcessing()
        {
            // Exceptions are swallowed here so a telemetry failure never reaches the caller. The
            // same pattern wraps each public entry point below.
            try
            {
                // When this flag is set, each guarded entry point throws at its start and runs its
                // catch path: methods returning bool return false, and void methods do nothing.
                if (this.throwUnitTestException)
                {
                    throw new System.Exception("Unit Test Exception");
                }

                // Reads the clock once so both limiters restart from the same instant.
                DateTime utcNow = this.mSharedState.UtcNow;

                // A limiter of 1.0 restores the base send interval. Setting the last-sent time to
                // now makes the first flush wait a full interval: with a
                // SendRecordedEventEveryTimeSpan of 60 s, the earliest event flush comes 60 s
                // after this call.
                this.CurrentSentRecordedEventLimiter = 1.0f;
                this.mLastTimeSentRecordedEventUtc = utcNow;

                this.CurrentSentCodeFlowLimiter = 1.0f;
                this.mLastTimeSentCodeFlowUtc = utcNow;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Monotonic time used for begin times and durations, kept separate from the wall-clock
        /// UtcNow that drives throttling. ElapsedTimeFunction can be assigned to substitute another
        /// clock; otherwise the stopwatch default is installed lazily on the first read.
        /// </summary>
        private TimeSpan ElapsedTime
        {
            get
            {
                if (this.ElapsedTimeFunction == null)
                {
                    this.ElapsedTimeFunction = GetElapsedTimeDefaultFunction;
                }

                return this.ElapsedTimeFunction();
            }
        }

        /// <summary>
        /// Starts the stopwatch on the first read, so elapsed time zero is the first moment any
        /// begin, pause, resume or heart beat asked for the time.
        /// </summary>
        private TimeSpan GetElapsedTimeDefaultFunction()
        {
            if (this.mStopwatch == null)
            {
                this.mStopwatch = Stopwatch.StartNew();
            }

            return this.mStopwatch.Elapsed;
        }

        /// <summary>
        /// Multipliers applied to the base send intervals. Each flush multiplies them by the
        /// settings' limiter multiplier, so intervals grow geometrically: a 60 s base with
        /// multiplier 2 gives waits of 60 s, 120 s and 240 s until BeginProcessing resets them.
        /// </summary>
        internal float CurrentSentRecordedEventLimiter;
        internal float CurrentSentCodeFlowLimiter;

        #region Recorded Events

        /// <summary>
        /// Starts timing an event and returns its id through eventId. It returns false without an
        /// id when the object is disposed or not started, when the name is null or empty, or when
        /// TelemetryRecordEventLimit events are already open.
        /// </summary>
        public override bool BeginRecordedEvent(string eventName, string eventUserData, out RecordedEventId eventId)
        {
            // Set eventId, because C# requires us to set them always - even before we use "out" and return.
            eventId = default(RecordedEventId);
            // All four checks run because of |, so every failing condition is reported, not just
            // the first.
            if (!Preconditions.False(this.mDisposed, "AnalyticsTelemetry was already disposed when calling BeginRecordedEvent()") |
                !Preconditions.True(this.mSharedState.CheckStarted("BeginRecordedEvent")) |
                !Preconditions.False(string.IsNullOrEmpty(eventName), "EventName can't be null or empty.") |
                !Preconditions.True(this.mBegunRecordedEvents.Count < this.mSharedState.Settings.TelemetryRecordEventLimit, "The TelemetryRecordEventLimit of {0} has been reached", this.mSharedState.Settings.TelemetryRecordEventLimit))
            {
                return false;
            }

            try
            {
                if (this.throwUnitTestException)
                {
                    throw new System.Exception("Unit Test Exception");
                }

                // Have an ID that can be used for EndRecordedEvent later on.
                eventId = new RecordedEventId(this.mNextEventId++);
                // The post-increment hands out the old value. If that value was uint.MaxValue, the
                // counter has wrapped to zero, so it is moved back to one to keep zero unissued.
                if (this.mNextEventId == 0)
                {
                    this.mNextEventId = FirstValidId;
                }

                // Captures phase and user data at begin time, so a phase change before
                // EndRecordedEvent does not change how the sample is grouped. Add throws on a
                // duplicate id, which the catch turns into false; that can only happen after
                // wraparound reaches an id that is still open.
                this.mBegunRecordedEvents.Add(eventId, new InitialRecordedEvent(
                    this.mSharedState.CurrentGamePhase,
                    this.mSharedState.CurrentUserData,
                    eventName,
                    eventUserData,
                    this.ElapsedTime));

                return true;
            }
            catch (System.Exception)
            {
                // Clears the id again because it was already assigned before the failing Add.
                eventId = default(RecordedEventId);
                return false;
            }
        }

        /// <summary>
        /// Finishes an event begun by BeginRecordedEvent. It computes the duration without
        /// backgrounded time, folds it into the histogram for its key and raises the recorded-event
        /// hook. An unknown or already-ended id returns false.
        /// </summary>
        public override bool EndRecordedEvent(RecordedEventId eventId)
        {
            if (!Preconditions.False(this.mDisposed, "AnalyticsTelemetry was already disposed when calling EndRecordedEvent()") |
                !Preconditions.True(this.mSharedState.CheckStarted("EndRecordedEvent")))
            {
                return false;
            }

            try
            {
                if (this.throwUnitTestException)
                {
                    throw new System.Exception("Unit Test Exception");
                }

                InitialRecordedEvent initial;
                if (!Preconditions.True(this.mBegunRecordedEvents.TryGetValue(eventId, out initial), "Analytics Telemetry: EndRecordedEvent('unknown')"))
                {
                    return false;
                }

                TimeSpan endTime = this.ElapsedTime;
                // Because the entry is removed here, a second End with the same id fails the
                // lookup above and returns false.
                this.mBegunRecordedEvents.Remove(eventId);

                // Example: an event begun at 10 s, paused at 15 s, resumed at 45 s and ended at 50
                // s spans 40 s with 30 s in the background, so its duration is 10 s.
                TimeSpan duration = initial.GetDuration(endTime);
                // Milliseconds are the histogram unit. The key copies phase, user data, name and
                // event user data from the open record.
                AddRecordedEvent(new RecordedEventKey(initial), duration.TotalMilliseconds);

                this.mHooks.RaiseRecordedEvent(
                    initial.Phase,
                    initial.UserData,
                    initial.EventName,
                    initial.EventUserData,
                    duration);

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This method of event tracking is not recommended.
        ///
        /// Use BeginRecordedEvent / EndRecordedEvent pairs instead.
        /// </summary>
        public override bool OnRecordedEvent(string eventName, string eventUserData, TimeSpan eventDuration)
        {
            // Records a duration the caller measured. The key uses the phase and user data current
            // at this call, and no open record or id is involved, so pause and resume do not
            // affect it. The histogram key limit in AddRecordedEvent still applies.
            if (!Preconditions.False(this.mDisposed, "AnalyticsTelemetry was already disposed when calling OnRecordedEvent()") |
                !Preconditions.True(this.mSharedState.CheckStarted("OnRecordedEvent")))
            {
                return false;
            }

            try
            {
                if (this.throwUnitTestException)
                {
                    throw new System.Exception("Unit Test Exception");
                }

                AddRecordedEvent(
                    new RecordedEventKey(this.mSharedState.CurrentGamePhase, this.mSharedState.CurrentUserData, eventName, eventUserData),
                    eventDuration.TotalMilliseconds);

                this.mHooks.RaiseRecordedEvent(
                    this.mSharedState.CurrentGamePhase,
                    this.mSharedState.CurrentUserData,
                    eventName,
                    eventUserData,
                    eventDuration);

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds one duration, in milliseconds, to the histogram for key. It then flushes all
        /// histograms if the throttled interval has passed.
        /// </summary>
        private void AddRecordedEvent(RecordedEventKey key, double duration)
        {
            // A new key is accepted only while fewer than TelemetryRecordEventLimit keys exist;
            // samples for an existing key are always accepted. Once the limit is reached,
            // durations for new keys are dropped. Since keys are never removed, this lasts for the
            // life of the object.
            if (!Preconditions.True(this.mRecordedEventSamples.ContainsKey(key) || this.mRecordedEventSamples.Count < this.mSharedState.Settings.TelemetryRecordEventLimit, "The TelemetryRecordEventLimit of {0} has been reached", this.mSharedState.Settings.TelemetryRecordEventLimit))
            {
                return;
            }

            RecordedEventSamples samples;
            if (!this.mRecordedEventSamples.TryGetValue(key, out samples))
            {
                // The arrays are sized by RecordedEventBucketSize, with one slot per logarithmic
                // bucket.
                samples = new RecordedEventSamples(this.RecordedEventBucketSize);
                this.mRecordedEventSamples.Add(key, samples);
            }

            // The maximum keeps the raw duration, not the clamped one, and becomes the p100 value
            // at the next flush.
            if (duration > samples.MaxTime)
            {
                samples.MaxTime = (float)duration;
            }

            double sanitizedDuration;
            // The bucket index comes from the duration clamped to between 1 ms and
            // MaxRecordedEventTime, so it always falls within the arrays.
            int bucket = this.GetRecordedEventBucketIndex(duration, out sanitizedDuration);

            ushort bucketValue = samples.Buckets[bucket];
            // A ushort count cannot exceed 65535. Before a full bucket is incremented, every
            // bucket's count and total are halved, which keeps the relative proportions and
            // roughly each bucket's mean. For example, a full bucket becomes 32767, then 32768
            // after the increment below.
            if (bucketValue == ushort.MaxValue)
            {
                // If we ever get full buckets,
                // then all buckets are decreased by half, to keep the counts
                // keep the statistical precision the same.
                for (int i = 0; i < this.RecordedEventBucketSize; i++)
                {
                    samples.Buckets[i] = (ushort)(samples.Buckets[i] >> 1);
                    samples.TotalPerBucket[i] = samples.TotalPerBucket[i] / 2;
                }
            }

            samples.Buckets[bucket]++;
            // The total adds the raw duration, so the per-bucket mean used for percentiles
            // reflects actual values rather than bucket bounds.
            samples.TotalPerBucket[bucket] += (float)duration;

            // The interval is the base setting scaled by the current limiter. For example, a 60 s
            // base with limiter 4 waits 240 s after the last flush.
            var timeSpan = TimeSpan.FromSeconds(this.mSharedState.Settings.SendRecordedEventEveryTimeSpan.TotalSeconds * this.CurrentSentRecordedEventLimiter);
            if (this.mLastTimeSentRecordedEventUtc.Add(timeSpan) <= this.mSharedState.UtcNow)
            {
                // Flushes every key, not only this one, and then lengthens the next interval.
                CalculateRecordedEventsAndSend();

                this.CurrentSentRecordedEventLimiter *= this.mSharedState.Settings.SentRecordedEventLimiterMultiplier;
                this.mLastTimeSentRecordedEventUtc = this.mSharedState.UtcNow;
            }
        }

        /// <summary>
        /// Enumerating the sorted dictionary flushes keys in phase, user data, name and event user
        /// data order.
        /// </summary>
        private void CalculateRecordedEventsAndSend()
        {
            foreach (var pair in this.mRecordedEventSamples)
            {
                CalculateRecordedEventTimesAndSend(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Turns one histogram into average, p50, p90, p95, p99 and max values, sends them and
        /// zeroes the histogram. The percentiles are approximate: each one is the mean duration of
        /// the bucket that holds the sample at that rank.
        /// </summary>
        private void CalculateRecordedEventTimesAndSend(RecordedEventKey key, RecordedEventSamples eventSamples)
        {
            int totalSamples = 0;
            float totalTime = 0;
            for (int i = 0; i < this.RecordedEventBucketSize; i++)
            {
                int samples = eventSamples.Buckets[i];
                totalSamples += samples;
                totalTime += eventSamples.TotalPerBucket[i];
            }

            // Keys with no samples since the last flush send nothing.
            if (totalSamples == 0)
            {
                return;
            }

            // Ranks are zero-based. Take bucket counts 3, 5 and 2: the total of 10 gives rank 5
            // for p50 and rank 9 for p90, p95 and p99. Bucket 0 covers ranks 0 to 2, bucket 1
            // covers ranks 3 to 7 and holds rank 5, and bucket 2 covers ranks 8 and 9 and holds
            // rank 9. So p50 is bucket 1's mean and the other three are bucket 2's mean.
            int p50 = totalSamples / 2;
            int p90 = totalSamples * 9 / 10;
            int p95 = totalSamples * 95 / 100;
            int p99 = totalSamples * 99 / 100;
            // current counts the samples in buckets before the one being examined, and -1 marks a
            // percentile not yet found. Each rank is below totalSamples, so with two or more
            // samples every percentile is found.
            int current = 0;
            double value50 = -1;
            double value90 = -1;
            double value95 = -1;
            double value99 = -1;
            if (totalSamples != 1)
            {
                for (int sampleBucketIt = 0; sampleBucketIt < this.RecordedEventBucketSize; sampleBucketIt++)
                {
                    int samplesInBucket = eventSamples.Buckets[sampleBucketIt];
                    int currentPlusInBucket = current + samplesInBucket;

                    // A rank belongs to this bucket when current <= rank < current plus this
                    // bucket's count. Empty buckets never match because that range is then empty.
                    if (value50 == -1 &&
                        current <= p50 &&
                        p50 < currentPlusInBucket)
                    {
                        // The float total divided by the int count gives the bucket's mean
                        // duration in milliseconds.
                        value50 = eventSamples.TotalPerBucket[sampleBucketIt] / samplesInBucket;
                    }
                    if (value90 == -1 &&
                        current <= p90 &&
                        p90 < currentPlusInBucket)
                    {
                        value90 = eventSamples.TotalPerBucket[sampleBucketIt] / samplesInBucket;
                    }
                    if (value95 == -1 &&
                        current <= p95 &&
                        p95 < currentPlusInBucket)
                    {
                        value95 = eventSamples.TotalPerBucket[sampleBucketIt] / samplesInBucket;
                    }
                    if (value99 == -1 &&
                        current <= p99 &&
                        p99 < currentPlusInBucket)
                    {
                        value99 = eventSamples.TotalPerBucket[sampleBucketIt] / samplesInBucket;
                    }
                    current = currentPlusInBucket;
                }
            }
            else
            {
                // With one sample every rank is zero, so the single non-empty bucket supplies all
                // four percentiles. This matches what the general loop would produce.
                for (int sampleBucketIt = 0; sampleBucketIt < this.RecordedEventBucketSize; ++sampleBucketIt)
                {
                    int samplesInBucket = eventSamples.Buckets[sampleBucketIt];
                    if (samplesInBucket != 0)
                    {
                        double value = eventSamples.TotalPerBucket[sampleBucketIt] / samplesInBucket;
                        value99 = value95 = value90 = value50 = value;
                        break;
                    }
                }
            }

            // The average is truncated to whole milliseconds, and the max below is rounded to the
            // nearest one, so a MaxTime of 12.6 gives 13.
            int average = (int)(totalTime / totalSamples);

            string name = key.EventName;
            string userData = key.EventUserData;
            int max = (int)(eventSamples.MaxTime + 0.5);
            // With the log facade present, the six values go out as performance entries under
            // categories event_<name>_average through event_<name>_p100. Otherwise they go out as
            // counts through the tracking facade.
            if (this.mSharedState.LogServiceFacade != null)
            {
                LogPerformanceBuilder builder = new LogPerformanceBuilder();
                this.mSharedState.FillBuilder(builder);
                // Non-empty event user data is appended to the phase that FillBuilder set, joined
                // by a hyphen.
                if (!string.IsNullOrEmpty(userData))
                {
                    builder.GamePhase = builder.GamePhase + "-" + userData;
                }
                // The same builder is reused and only Category and FrameTime change between the
                // six calls, so all entries share the sample count and phase.
                builder.NumberOfSamples = totalSamples;

                //because TrackingPerformance is now append per call, and we have multiple calls here
                //we give a hint to the TrackingService that logging peformance is a batch
                this.mSharedState.LogServiceFacade.StartBatch();
                builder.Category = "event_" + name + "_average";
                builder.FrameTime = average;
                this.mSharedState.LogServiceFacade.LogPerformance(builder);
                builder.Category = "event_" + name + "_p50";
                builder.FrameTime = value50;
                this.mSharedState.LogServiceFacade.LogPerformance(builder);
                builder.Category = "event_" + name + "_p90";
                builder.FrameTime = value90;
                this.mSharedState.LogServiceFacade.LogPerformance(builder);
                builder.Category = "event_" + name + "_p95";
                builder.FrameTime = value95;
                this.mSharedState.LogServiceFacade.LogPerformance(builder);
                builder.Category = "event_" + name + "_p99";
                builder.FrameTime = value99;
                this.mSharedState.LogServiceFacade.LogPerformance(builder);
                builder.Category = "event_" + name + "_p100";
                builder.FrameTime = max;
                this.mSharedState.LogServiceFacade.LogPerformance(builder);
                this.mSharedState.LogServiceFacade.EndBatch();
            }
            else
            {
                // Count the actual number of samples (totalSamples) to use for counts.
                var count = StringUtil.ToStringInvariant(totalSamples);
                // The phase string combines the phase and user data captured with the key, not the
                // current ones.
                var phase = this.mSharedState.GetCurrentGamePhase(key.Phase, key.UserData);
                // Empty user data is passed to the taxonomy as null.
                if (userData == string.Empty)
                {
                    userData = null;
                }
                // The six taxonomies differ only in the statistic label, and each carries the
                // sample count as an invariant string.
                var average_taxon = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, name, phase, "average", count, userData);
                var p50_taxon = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, name, phase, "p50", count, userData);
                var p90_taxon = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, name, phase, "p90", count, userData);
                var p95_taxon = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, name, phase, "p95", count, userData);
                var p99_taxon = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, name, phase, "p99", count, userData);
                var p100_taxon = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, name, phase, "p100", count, userData);

                this.mSharedState.TrackServiceFacade.LogCount("event", average, average_taxon, this.mSharedState.SessionId);
                // Percentiles are truncated to int here, while the log path keeps them as doubles.
                this.mSharedState.TrackServiceFacade.LogCount("event", (int)value50, p50_taxon, this.mSharedState.SessionId);
                this.mSharedState.TrackServiceFacade.LogCount("event", (int)value90, p90_taxon, this.mSharedState.SessionId);
                this.mSharedState.TrackServiceFacade.LogCount("event", (int)value95, p95_taxon, this.mSharedState.SessionId);
                this.mSharedState.TrackServiceFacade.LogCount("event", (int)value99, p99_taxon, this.mSharedState.SessionId);
                this.mSharedState.TrackServiceFacade.LogCount("event", max, p100_taxon, this.mSharedState.SessionId);
            }

            //reset Sample without changing the object Type to get rid of fragmentation 
            for (int i = 0; i < this.RecordedEventBucketSize; i++)
            {
                // Zeroes the arrays in place and keeps the key, so later samples for this key
                // reuse the arrays. An idle key is then skipped at the next flush by the
                // zero-sample check.
                eventSamples.Buckets[i] = 0;
                eventSamples.TotalPerBucket[i] = 0;
            }

            // Resetting MaxTime makes p100 cover only samples since this flush.
            eventSamples.MaxTime = 0;
        }

        /// <summary>
        /// Object used to buffer counts for recorded events.
        /// </summary>
        private class RecordedEventSamples
        {
            /// <summary>
            /// Buckets[i] is the sample count in bucket i, TotalPerBucket[i] is the sum of their
            /// durations in ms, and MaxTime is the largest raw duration since the last flush.
            /// </summary>
            public readonly ushort[] Buckets;
            public readonly float[] TotalPerBucket;
            public float MaxTime;

            public RecordedEventSamples(int bucketSize)
            {
                this.Buckets = new ushort[bucketSize];
                this.TotalPerBucket = new float[bucketSize];
                this.MaxTime = 0;
            }
        }

        /// <summary>
        /// Clamps number to the range from 1 to MaxRecordedEventTime in ms, returns the clamped
        /// value through sanitizedNumber and returns its bucket. The lower bound of 1 keeps the
        /// logarithm at or above zero, since values below 1 would give negative indexes.
        /// </summary>
        private int GetRecordedEventBucketIndex(double number, out double sanitizedNumber)
        {
            sanitizedNumber = number;
            if (sanitizedNumber > this.mSharedState.Settings.MaxRecordedEventTime.TotalMilliseconds)
            {
                sanitizedNumber = this.mSharedState.Settings.MaxRecordedEventTime.TotalMilliseconds;
            }
            else if (sanitizedNumber < 1)
            {
                sanitizedNumber = 1;
            }

            return GetUnsafeRecordedEventBucketIndex(sanitizedNumber);
        }

        /// <summary>
        /// The index is the truncated logarithm in base RecordedEventTimePowerBase. With base 2, 1
        /// ms gives 0, 150 ms gives 7 (log2 is about 7.2) and 1000 ms gives 9. Without the caller's
        /// clamping, the result could fall outside the arrays.
        /// </summary>
        private int GetUnsafeRecordedEventBucketIndex(double number)
        {
            // The logarithm of the number in the configured base, truncated.
            return (int)Math.Log(number, this.mSharedState.Settings.RecordedEventTimePowerBase);
        }

        /// <summary>
        /// The bucket count is the index of the largest allowed time plus one. With base 2 and a
        /// MaxRecordedEventTime of 10 s, log2(10000) is about 13.3, giving 14 buckets. The count is
        /// computed on first use and cached, so later settings changes do not resize it.
        /// </summary>
        private int RecordedEventBucketSize
        {
            get
            {
                if (this.CachedRecordedEventBucketSize == 0)
                {
                    this.CachedRecordedEventBucketSize =
                        GetUnsafeRecordedEventBucketIndex(this.mSharedState.Settings.MaxRecordedEventTime.TotalMilliseconds) + 1;
                }
                return this.CachedRecordedEventBucketSize;
            }
        }

        /// <summary>
        /// Zero means the size has not been computed yet.
        /// </summary>
        private int CachedRecordedEventBucketSize = 0;

        /// <summary>
        /// Object used to store the In-Progress recorded events.
        /// </summary>
        private class InitialRecordedEvent
        {
            /// <summary>
            /// Null user data strings become empty here, so the key built from this record can hash
            /// and compare them.
            /// </summary>
            public readonly GamePhase Phase;
            public readonly string UserData;
            public readonly string EventName;
            public readonly string EventUserData;
            public readonly TimeSpan BeginTime;
            /// <summary>
            /// backgroundedDuration is the total time spent between pause and resume notifications
            /// and is subtracted from the duration. lastSessionEndTime holds the elapsed time of
            /// the latest pause.
            /// </summary>
            private TimeSpan backgroundedDuration;
            private TimeSpan lastSessionEndTime;

            public InitialRecordedEvent(GamePhase phase, string userData, string eventName, string eventUserData, TimeSpan beginTime)
            {
                this.Phase = phase;
                this.UserData = userData ?? string.Empty;
                this.EventName = eventName;
                this.EventUserData = eventUserData ?? string.Empty;
                this.BeginTime = beginTime;
            }

            /// <summary>
            /// Called for each open event by OnAppPaused. Only the latest pause time is kept.
            /// </summary>
            public void RecordAppPausedTime(TimeSpan now)
            {
                this.lastSessionEndTime = now;
            }

            /// <summary>
            /// Adds the gap since the last recorded pause. Called by OnAppResumed.
            /// </summary>
            public void RecordAppResumedTime(TimeSpan now)
            {
                this.backgroundedDuration += now.Subtract(this.lastSessionEndTime);
            }

            /// <summary>
            /// Returns the elapsed time since begin minus backgrounded time. Used both when the
            /// event ends and by the heart beat's discard check.
            /// </summary>
            public TimeSpan GetDuration(TimeSpan endedTime)
            {
                return endedTime.Subtract(this.BeginTime).Subtract(this.backgroundedDuration);
            }
        }

        /// <summary>
        /// Key used to group recorded event samples.
        /// </summary>
        private struct RecordedEventKey :
            IComparable<RecordedEventKey>, IEquatable<RecordedEventKey>
        {
            /// <summary>
            /// Groups samples by phase, user data, event name and event user data. Two events that
            /// differ in any of these are reported separately.
            /// </summary>
            public readonly GamePhase Phase;
            public readonly string UserData;
            public readonly string EventName;
            public readonly string EventUserData;

            /// <summary>
            /// Null user data becomes empty, so OnRecordedEvent and EndRecordedEvent build matching
            /// keys for the same inputs.
            /// </summary>
            public RecordedEventKey(GamePhase gamePhase, string userData, string eventName, string eventUserData)
            {
                this.Phase = gamePhase;
                this.UserData = userData ?? string.Empty;
                this.EventName = eventName;
                this.EventUserData = eventUserData ?? string.Empty;
            }

            public RecordedEventKey(InitialRecordedEvent recordedEvent)
            {
                this.Phase = recordedEvent.Phase;
                this.UserData = recordedEvent.UserData;
                this.EventName = recordedEvent.EventName;
                this.EventUserData = recordedEvent.EventUserData;
            }

            /// <summary>
            /// Combines the field hashes with XOR. This needs non-null strings, which the
            /// constructors ensure for the two user data fields.
            /// </summary>
            public override int GetHashCode()
            {
                return this.Phase.GetHashCode()
                    ^ this.UserData.GetHashCode()
                    ^ this.EventName.GetHashCode()
                    ^ this.EventUserData.GetHashCode();
            }

            public override bool Equals(object other)
            {
                if (other is RecordedEventKey)
                {
                    var rhs = (RecordedEventKey)other;
                    return this.Phase == rhs.Phase && this.UserData == rhs.UserData && this.EventName == rhs.EventName && this.EventUserData == rhs.EventUserData;
                }
                return false;
            }

            /// <summary>
            /// The sorted dictionaries order and find keys through this method rather than Equals.
            /// It compares phase first, then user data, event name and event user data.
            /// </summary>
            public int CompareTo(RecordedEventKey other)
            {
                int phaseCompare = this.Phase - other.Phase;
                if (phaseCompare != 0)
                {
                    return phaseCompare;
                }

                // String.CompareTo compares using the current culture.
                int userDataCompare = this.UserData.CompareTo(other.UserData);
                if (userDataCompare != 0)
                {
                    return userDataCompare;
                }

                int eventNameCompare = this.EventName.CompareTo(other.EventName);
                if (eventNameCompare != 0)
                {
                    return eventNameCompare;
                }

                int eventUserDataCompare = this.EventUserData.CompareTo(other.EventUserData);
                return eventUserDataCompare;
            }

            /// <summary>
            /// Typed equality compares field by field, using ordinal string equality.
            /// </summary>
            public bool Equals(RecordedEventKey otherKey)
            {
                return this.Phase == otherKey.Phase && this.UserData == otherKey.UserData && this.EventName == otherKey.EventName && this.EventUserData == otherKey.EventUserData;
            }
        }

        #endregion Recorded Events

        #region Code Flow

        /// <summary>
        /// Mirrors BeginRecordedEvent with its own counter, map and TelemetryCodeFlowLimit. The
        /// open flow later ends as a success or failure, or as missing if it stays open past
        /// MissingCodeFlowTimeSpan.
        /// </summary>
        public override bool BeginCodeFlow(string codeFlowName, string codeFlowUserData, out CodeFlowId codeFlowId)
        {
            // Set codeFlowId, because C# requires us to set them always - even before we use "out" and return.
            codeFlowId = default(CodeFlowId);

            // All checks run because of |, so each failure is reported.
            if (!Preconditions.False(this.mDisposed, "AnalyticsTelemetry was already disposed when calling BeginCodeFlow()") |
                !Preconditions.True(this.mSharedState.CheckStarted("BeginCodeFlow")) |
                !Preconditions.False(string.IsNullOrEmpty(codeFlowName), "CodeFlowName can't be null or empty.") |
                !Preconditions.True(this.mBegunCodeFlows.Count < this.mSharedState.Settings.TelemetryCodeFlowLimit, "The TelemetryCodeFlowLimit of {0} has been reached", this.mSharedState.Settings.TelemetryCodeFlowLimit))
            {
                return false;
            }

            try
            {
                if (this.throwUnitTestException)
                {
                    throw new System.Exception("Unit Test Exception");
                }

                // Have an ID that can be used for EndCodeFlowWithSuccess or EndCodeFlowWithFailure later on.
                codeFlowId = new CodeFlowId(this.mNextCodeFlowId++);
                // Uses the same wraparound handling as event ids, so zero is skipped.
                if (this.mNextCodeFlowId == 0)
                {
                    this.mNextCodeFlowId = FirstValidId;
                }

                // The begin time is used only by the heart beat's missing-flow check; code flow
                // results carry no duration.
                this.mBegunCodeFlows.Add(codeFlowId, new InitialCodeFlow(
                    this.mSharedState.CurrentGamePhase,
                    this.mSharedState.CurrentUserData,
                    codeFlowName,
                    codeFlowUserData,
                    this.ElapsedTime));

                return true;
            }
            catch (System.Exception)
            {
                codeFlowId = default(CodeFlowId);
                return false;
            }
        }

        /// <summary>
        /// Ends a flow as a success. codeFlowSuccess may be null or empty, which groups the flow
        /// with other successes that have no info.
        /// </summary>
        public override bool EndCodeFlowWithSuccess(CodeFlowId codeFlowId, string codeFlowSuccess)
        {
            try
            {
                if (this.throwUnitTestException)
                {
                    throw new System.Exception("Unit Test Exception");
                }

                return EndCodeFlow("EndCodeFlowWithSuccess", codeFlowId, CodeFlowState.Success, codeFlowSuccess);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public override bool EndCodeFlowWithFailure(CodeFlowId codeFlowId, string codeFlowError)
        {
            // Failure info must be non-empty, so every failure is counted under some reason
            // string.
            if (!Preconditions.False(string.IsNullOrEmpty(codeFlowError), "CodeFlowError can't be null or empty."))
            {
                return false;
            }

            try
            {
                if (this.throwUnitTestException)
                {
                    throw new System.Exception("Unit Test Exception");
                }

                return EndCodeFlow("EndCodeFlowWithFailure", codeFlowId, CodeFlowState.Failure, codeFlowError);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The shared end path validates state and removes the open flow, so each flow can end only
        /// once. It then counts the outcome and raises the code-flow hook. An unknown or
        /// already-ended id returns false without being reported.
        /// </summary>
        private bool EndCodeFlow(string codeFlowMethod, CodeFlowId codeFlowId, CodeFlowState state, string codeFlowInfo)
        {
            if (!Preconditions.False(this.mDisposed, "AnalyticsTelemetry was already disposed when calling EndCodeFlow()") |
                !Preconditions.True(this.mSharedState.CheckStarted(codeFlowMethod)))
            {
                return false;
            }

            InitialCodeFlow initial;
            if (!this.mBegunCodeFlows.TryGetValue(codeFlowId, out initial))
            {
                return false;
            }

            this.mBegunCodeFlows.Remove(codeFlowId);

            AddCodeFlow(new CodeFlowKey(initial), state, codeFlowInfo);

            this.mHooks.RaiseCodeFlow(
                initial.Phase,
                initial.UserData,
                initial.CodeFlowName,
                initial.CodeFlowUserData,
                state,
                codeFlowInfo);

            return true;
        }

        /// <summary>
        /// Increments the count for state and info under key, and flushes all code flows when the
        /// throttled interval has passed. canSend false lets the caller add without flushing.
        /// </summary>
        private void AddCodeFlow(CodeFlowKey key, CodeFlowState state, string codeFlowInfo, bool canSend = true)
        {
            // At TelemetryCodeFlowLimit distinct keys, a flush is forced if the interval has
            // elapsed, which empties the map and makes room; otherwise the outcome is dropped.
            // Outcomes for existing keys also reach this branch, unlike the event limit, which
            // admits known keys.
            if (!Preconditions.True(this.mCodeFlowCounts.Count < this.mSharedState.Settings.TelemetryCodeFlowLimit, "The TelemetryCodeFlowLimit of {0} has been reached", this.mSharedState.Settings.TelemetryCodeFlowLimit))
            {
                var limitTimeSpan = TimeSpan.FromSeconds(this.mSharedState.Settings.SendCodeFlowEveryTimeSpan.TotalSeconds * this.CurrentSentCodeFlowLimiter);
                if (!canSend || this.mLastTimeSentCodeFlowUtc.Add(limitTimeSpan) > this.mSharedState.UtcNow)
                {
                    return;
                }

                // After this flush the last-sent time is now, so the check at the end of the
                // method does not flush again unless the scaled interval is zero.
                SendCodeFlows();
                this.CurrentSentCodeFlowLimiter *= this.mSharedState.Settings.SentCodeFlowLimiterMultiplier;
                this.mLastTimeSentCodeFlowUtc = this.mSharedState.UtcNow;
            }

            CodeFlowRecords records;
            if (!this.mCodeFlowCounts.TryGetValue(key, out records))
            {
                records = new CodeFlowRecords();
                this.mCodeFlowCounts.Add(key, records);
            }

            CodeFlowRecords.RecordKey recordKey = new CodeFlowRecords.RecordKey(state, codeFlowInfo);
            int current;

            // A missing entry leaves current at 0, so the first occurrence is stored as 1.
            records.Counts.TryGetValue(recordKey, out current);
            current++;
            records.Counts[recordKey] = current;

            // The same throttling as for events, using the code flow interval, limiter and
            // multiplier.
            var timeSpan = TimeSpan.FromSeconds(this.mSharedState.Settings.SendCodeFlowEveryTimeSpan.TotalSeconds * this.CurrentSentCodeFlowLimiter);
            if (canSend && this.mLastTimeSentCodeFlowUtc.Add(timeSpan) <= this.mSharedState.UtcNow)
            {
                SendCodeFlows();

                this.CurrentSentCodeFlowLimiter *= this.mSharedState.Settings.SentCodeFlowLimiterMultiplier;
                this.mLastTimeSentCodeFlowUtc = this.mSharedState.UtcNow;
            }
        }

        /// <summary>
        /// Sends every key and then clears the map, so each flush starts with no keys and the limit
        /// check in AddCodeFlow has full room again.
        /// </summary>
        private void SendCodeFlows()
        {
            foreach (var pair in this.mCodeFlowCounts)
            {
                SendCodeFlow(pair.Key, pair.Value);
            }

            this.mCodeFlowCounts.Clear();
        }

        /// <summary>
        /// Sends one entry per state and info pair with its count, then clears the counts.
        /// totalSamples, the sum over all pairs, is sent with each entry.
        /// </summary>
        private void SendCodeFlow(CodeFlowKey key, CodeFlowRecords records)
        {
            int totalSamples = 0;
            foreach (int current in records.Counts.Values)
            {
                totalSamples += current;
            }

            // Records with no counts send nothing.
            if (totalSamples == 0)
            {
                return;
            }

            string name = key.CodeFlowName;
            string userData = key.CodeFlowUserData;
            if (this.mSharedState.LogServiceFacade != null)
            {
                LogPerformanceBuilder builder = new LogPerformanceBuilder();
                this.mSharedState.FillBuilder(builder);
                if (!string.IsNullOrEmpty(userData))
                {
                    builder.GamePhase = builder.GamePhase + "-" + userData;
                }
                builder.NumberOfSamples = totalSamples;

                //because TrackingPerformance is now append per call, and we have multiple calls here
                //we give a hint to the TrackingService that logging peformance is a batch
                this.mSharedState.LogServiceFacade.StartBatch();
                foreach (var pair in records.Counts)
                {
                    var recordKey = pair.Key;
                    var value = pair.Value;

                    // The category is codeFlow_, the name, the state name wrapped in underscores,
                    // then the info. FrameTime carries the count, not a time.
                    var stateStr = "_" + recordKey.State.ToString() + "_";

                    builder.Category = "codeFlow_" + name + stateStr + recordKey.Info;
                    builder.FrameTime = value;
                    this.mSharedState.LogServiceFacade.LogPerformance(builder);
                }
                this.mSharedState.LogServiceFacade.EndBatch();
            }
            else
            {
                // Count the actual number of samples (totalSamples) to use for counts.
                var count = StringUtil.ToStringInvariant(totalSamples);
                var phase = this.mSharedState.GetCurrentGamePhase(key.Phase, key.UserData);

                if (userData == string.Empty)
                {
                    userData = null;
                }

                foreach (var pair in records.Counts)
                {
                    var recordKey = pair.Key;
                    var value = pair.Value;

                    // The label is the state name, with an underscore and the info appended only
                    // when the info is non-empty. A missing flow, whose info is always empty, is
                    // labelled with the state alone.
                    var stateStr = recordKey.State.ToString();
                    if (!string.IsNullOrEmpty(recordKey.Info))
                    {
                        stateStr += "_" + recordKey.Info;
                    }

                    var current_taxon = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, name, phase, stateStr, count, userData);
                    this.mSharedState.TrackServiceFacade.LogCount("code_flow", value, current_taxon, this.mSharedState.SessionId);
                }
            }
            // Cleared here as well, and SendCodeFlows then removes the whole entry.
            records.Counts.Clear();
        }

        /// <summary>
        /// Object used to buffer counts for code flows.
        /// </summary>
        private class CodeFlowRecords
        {
            /// <summary>
            /// Holds a count per distinct state and info. It is a plain Dictionary, so lookups use
            /// RecordKey's Equals and GetHashCode.
            /// </summary>
            public readonly Dictionary<RecordKey, int> Counts = new Dictionary<RecordKey, int>();

            public struct RecordKey :
                IComparable<RecordKey>, IEquatable<RecordKey>
            {
                public readonly CodeFlowState State;
                public readonly string Info;

                public RecordKey(CodeFlowState state, string info)
                {
                    this.State = state;
                    // Null info becomes empty, so missing flows share one entry, as do successes
                    // without info.
                    this.Info = info ?? string.Empty;
                }

                public override int GetHashCode()
                {
                    return this.State.GetHashCode() ^ this.Info.GetHashCode();
                }

                public override bool Equals(object obj)
                {
                    if (obj is RecordKey)
                    {
                        var rhs = (RecordKey)obj;
                        return this.State == rhs.State && this.Info == rhs.Info;
                    }
                    return false;
                }

                /// <summary>
                /// Orders by state, then by info. The Dictionary that holds these keys does not use
                /// this ordering.
                /// </summary>
                public int CompareTo(RecordKey other)
                {
                    if (this.State != other.State)
                    {
                        return this.State - other.State;
                    }

                    int stateCompare = this.Info.CompareTo(other.Info);
                    return stateCompare;
                }

                public bool Equals(RecordKey otherKey)
                {
                    return this.State == otherKey.State && this.Info == otherKey.Info;
                }
            }
        }

        /// <summary>
        /// Object used to store the In-Progress code flows.
        /// </summary>
        private class InitialCodeFlow
        {
            /// <summary>
            /// Holds what is needed to build the CodeFlowKey at end or expiry, plus BeginTime for
            /// the missing check. Unlike recorded events, background time is not tracked here, so
            /// time spent paused counts toward MissingCodeFlowTimeSpan.
            /// </summary>
            public readonly GamePhase Phase;
            public readonly string UserData;
            public readonly string CodeFlowName;
            public readonly string CodeFlowUserData;
            public readonly TimeSpan BeginTime;

            public InitialCodeFlow(GamePhase phase, string userData, string codeFlowName, string codeFlowUserData, TimeSpan beginTime)
            {
                this.Phase = phase;
                this.UserData = userData ?? string.Empty;
                this.CodeFlowName = codeFlowName;
                this.CodeFlowUserData = codeFlowUserData ?? string.Empty;
                this.BeginTime = beginTime;
            }
        }

        /// <summary>
        /// Groups code flow outcomes by phase, user data, flow name and flow user data. It uses the
        /// same hashing, equality and ordering rules as RecordedEventKey.
        /// </summary>
        private struct CodeFlowKey :
            IComparable<CodeFlowKey>, IEquatable<CodeFlowKey>
        {
            public readonly GamePhase Phase;
            public readonly string UserData;
            public readonly string CodeFlowName;
            public readonly string CodeFlowUserData;

            public CodeFlowKey(InitialCodeFlow codeFlow)
            {
                this.Phase = codeFlow.Phase;
                this.UserData = codeFlow.UserData;
                this.CodeFlowName = codeFlow.CodeFlowName;
                this.CodeFlowUserData = codeFlow.CodeFlowUserData;
            }

            public override int GetHashCode()
            {
                return this.Phase.GetHashCode() ^ this.UserData.GetHashCode() ^ this.CodeFlowName.GetHashCode() ^ this.CodeFlowUserData.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (obj is CodeFlowKey)
                {
                    var rhs = (CodeFlowKey)obj;
                    return this.Phase == rhs.Phase && this.UserData == rhs.UserData && this.CodeFlowName == rhs.CodeFlowName && this.CodeFlowUserData == rhs.CodeFlowUserData;
                }
                return false;
            }

            public int CompareTo(CodeFlowKey other)
            {
                int phaseCompare = this.Phase - other.Phase;
                if (phaseCompare != 0)
                {
                    return phaseCompare;
                }

                int userDataCompare = this.UserData.CompareTo(other.UserData);
                if (userDataCompare != 0)
                {
                    return userDataCompare;
                }

                int eventNameCompare = this.CodeFlowName.CompareTo(other.CodeFlowName);
                if (eventNameCompare != 0)
                {
                    return eventNameCompare;
                }

                int eventUserDataCompare = this.CodeFlowUserData.CompareTo(other.CodeFlowUserData);
                return eventUserDataCompare;
            }

            public bool Equals(CodeFlowKey otherKey)
            {
                return this.Phase == otherKey.Phase && this.UserData == otherKey.UserData && this.CodeFlowName == otherKey.CodeFlowName && this.CodeFlowUserData == otherKey.CodeFlowUserData;
            }
        }

        #endregion Code Flow

        #region Cleanup

        /// <summary>
        /// See <see cref="IDisposable"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The flag is set first, so repeat calls do nothing, and all Begin and End calls fail
            // from here on. Facade cleanup runs only when disposing is true.
            if (!this.mDisposed)
            {
                this.mDisposed = true;
                if (disposing)
                {
                    // Cleanup reads Settings.LogServiceFacade, the same property the constructor
                    // subscribed on. Removing the same handler method undoes both subscriptions.
                    if (this.mSharedState.Settings.LogServiceFacade != null)
                    {
                        this.mSharedState.Settings.LogServiceFacade.ClearTelemetryEvents();
                        if (this.mSharedState.Settings.LogServiceAnalyticsRequired)
                        {
                            this.mSharedState.Settings.LogServiceFacade.BeginLog -= BeginLog;
                            this.mSharedState.Settings.LogServiceFacade.BeginLogBatch -= BeginLog;
                        }
                    }
                }
            }
        }

        #endregion Cleanup

        #region Heart Beat

        /// <summary>
        /// Stamps the pause time on each open recorded event. Open code flows are not affected.
        /// </summary>
        public override void OnAppPaused()
        {
            try
            {
                if (this.throwUnitTestException)
                {
                    throw new System.Exception("Unit Test Exception");
                }

                foreach (var pair in this.mBegunRecordedEvents)
                {
                    // ElapsedTime is read once per event, so the stamps within one pause can
                    // differ slightly.
                    pair.Value.RecordAppPausedTime(this.ElapsedTime);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Adds the paused gap to each open event so that GetDuration excludes it.
        /// </summary>
        public override void OnAppResumed()
        {
            try
            {
                if (this.throwUnitTestException)
                {
                    throw new System.Exception("Unit Test Exception");
                }

                foreach (var pair in this.mBegunRecordedEvents)
                {
                    pair.Value.RecordAppResumedTime(this.ElapsedTime);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Expires open records. Recorded events whose background-adjusted duration has reached
        /// DiscardRecordedEventTimeSpan are dropped with a discard hook and no sample. Code flows
        /// older than MissingCodeFlowTimeSpan are counted as Missing.
        /// </summary>
        public override void OnHeartBeat()
        {
            try
            {
                if (this.throwUnitTestException)
                {
                    throw new System.Exception("Unit Test Exception");
                }

                if (this.mBegunRecordedEvents.Count != 0)
                {
                    // Expired entries are collected first because removing from a SortedDictionary
                    // while enumerating it throws InvalidOperationException.
                    List<KeyValuePair<RecordedEventId, InitialRecordedEvent>> eventsToRemove = null;
                    foreach (var pair in this.mBegunRecordedEvents)
                    {
                        // Scanning stops at the first event still within the limit, so only the
                        // leading run of lowest ids is examined.
                        if (pair.Value.GetDuration(this.ElapsedTime) >= this.mSharedState.Settings.DiscardRecordedEventTimeSpan)
                        {
                            if (eventsToRemove == null)
                            {
                                eventsToRemove = new List<KeyValuePair<RecordedEventId, InitialRecordedEvent>>();
                            }
                            eventsToRemove.Add(pair);
                        }
                        else
                        {
                            // Is sorted, only the end cases are removed.
                            break;
                        }
                    }

                    if (eventsToRemove != null)
                    {
                        foreach (var pair in eventsToRemove)
                        {
                            this.mBegunRecordedEvents.Remove(pair.Key);
                            this.mHooks.RaiseDiscardedRecordedEvent(pair.Value.Phase, pair.Value.UserData, pair.Value.EventName, pair.Value.EventUserData);
                        }
                    }
                }

                if (this.mBegunCodeFlows.Count != 0)
                {
                    List<KeyValuePair<CodeFlowId, InitialCodeFlow>> flowsToRemove = null;
                    foreach (var pair in this.mBegunCodeFlows)
                    {
                        // Uses the same leading-run scan as above, comparing raw BeginTime with no
                        // background adjustment.
                        if (pair.Value.BeginTime.Add(this.mSharedState.Settings.MissingCodeFlowTimeSpan) <= this.ElapsedTime)
                        {
                            if (flowsToRemove == null)
                            {
                                flowsToRemove = new List<KeyValuePair<CodeFlowId, InitialCodeFlow>>();
                            }
                            flowsToRemove.Add(pair);
                        }
                        else
                        {
                            // Is sorted, only the end cases are removed.
                            break;
                        }
                    }

                    if (flowsToRemove != null)
                    {
                        // count tracks the position so that only the last expired flow passes
                        // canSend true, and a batch triggers at most one flush check. With three
                        // flows, positions 0 and 1 pass false and position 2 passes true.
                        int count = 0;
                        foreach (var pair in flowsToRemove)
                        {
                            this.mBegunCodeFlows.Remove(pair.Key);
                            
                            bool lastItem = count >= flowsToRemove.Count - 1;
                            // Missing flows carry null info, which RecordKey stores as empty.
                            AddCodeFlow(new CodeFlowKey(pair.Value), CodeFlowState.Missing, null, lastItem);

                            // The missing hook is raised even when AddCodeFlow dropped the count
                            // at the key limit.
                            this.mHooks.RaiseMissingCodeFlow(pair.Value.Phase, pair.Value.UserData, pair.Value.CodeFlowName, pair.Value.CodeFlowUserData);
                            ++count;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        #endregion Heart Beat

        /// <summary>
        /// True only when the object is not disposed and the shared state reports it has started.
        /// </summary>
        public override bool IsActive { get { return !this.mDisposed && this.mSharedState.HasStarted; } }

        #region tests

        /// <summary>
        /// When this is null, ElapsedTime installs the stopwatch-based default on the first read.
        /// </summary>
        internal Func<TimeSpan> ElapsedTimeFunction;
        private Stopwatch mStopwatch;

        #endregion tests

        #region Facade Data

        /// <summary>
        /// User data attached to each flow and event begun on behalf of the log facade.
        /// </summary>
        public string LogServiceUserData { get; set; }

        /// <summary>
        /// Handles the facade's BeginLog and BeginLogBatch events. It opens a code flow and a
        /// recorded event named after e.MethodName, then passes FinishTelemetry to
        /// e.LogTask.Callback so both are closed with the task's outcome.
        /// </summary>
        internal void BeginLog<T>(object o, LogEventArgs<T> e) where T : Result
        {
            // BEGIN recorded event
            LogServiceTelemetryData taskContainer = BeginTelemetry(e.MethodName);

            // END recorded event
            e.LogTask.Callback(task => FinishTelemetry(task, taskContainer));
        }

        /// <summary>
        /// Holds the two ids opened for one facade call; the struct is carried by value into the
        /// closure.
        /// </summary>
        internal struct LogServiceTelemetryData
        {
            public CodeFlowId CodeFlowId;
            public RecordedEventId RecordedEventId;
        }

        /// <summary>
        /// The begin results are ignored. If either begin fails, its id stays at the default value
        /// and the matching end call in FinishTelemetry returns false.
        /// </summary>
        internal LogServiceTelemetryData BeginTelemetry(string methodId)
        {
            var taskContainer = new LogServiceTelemetryData();
            BeginCodeFlow(methodId, LogServiceUserData, out taskContainer.CodeFlowId);

            BeginRecordedEvent(methodId, LogServiceUserData, out taskContainer.RecordedEventId);
            return taskContainer;
        }

        /// <summary>
        /// Maps the task's final state to a code flow outcome, then ends the recorded event, so its
        /// duration covers the whole facade call.
        /// </summary>
        internal void FinishTelemetry<T>(Task<T> task, LogServiceTelemetryData telemetryData) where T : Result
        {
            var codeFlowId = telemetryData.CodeFlowId;
            // IsCompleted is also true for faulted and canceled tasks, so those cases are checked
            // inside. Result is read only after both are ruled out.
            if (task.IsCompleted)
            {
                if (task.IsFaulted)
                {
                    EndCodeFlowWithFailure(codeFlowId, "TaskFaulted");
                }
                else if (task.IsCanceled)
                {
                    EndCodeFlowWithFailure(codeFlowId, "TaskCanceled");
                }
                else
                {
                    var result = task.Result;
                    if (result.IsSuccessful)
                    {
                        EndCodeFlowWithSuccess(codeFlowId, "success");
                    }
                    else
                    {
                        // An unsuccessful result is counted under its error's string form, or
                        // under "unknown" when there is no error.
                        var error = result.ErrorInfo.Error;
                        EndCodeFlowWithFailure(codeFlowId, error == null ? "unknown" : error.ToString());
                    }
                }
            }
            else
            {
                // A task that has not finished when the callback runs is recorded as a failure
                // with its own reason.
                EndCodeFlowWithFailure(codeFlowId, "TaskNotCompleted");
            }

            // The recorded event is always ended, whatever the code flow outcome.
            EndRecordedEvent(telemetryData.RecordedEventId);
        }
        #endregion Facade Data
    }
}
