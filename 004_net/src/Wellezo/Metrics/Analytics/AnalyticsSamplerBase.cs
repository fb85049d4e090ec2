/*
 * Declares the public face of the sampler: a settable default for non-critical tracking, one event
 * per analytics kind through which subscribers allow or drop an event, and the dispose pattern
 * routing to an overridable Dispose(bool).
 */
using System;

namespace Wellezo.Metrics.Analytics
{
    public abstract class AnalyticsSamplerBase : IDisposable
    {
        /// <summary>
        /// default limited used when no event handler is tied to these events
        /// </summary>
        public abstract bool DefaultTrackNonCritical { get; set; }

        /// <summary>
        /// Kept only as an alias: reads and writes go straight to DefaultTrackNonCritical, so both
        /// names always agree.
        /// </summary>
        [Obsolete("Use DefaultTrackNonCritical instead.")]
        public virtual bool DefaultTrackAll
        {
            get { return DefaultTrackNonCritical; }
            set { DefaultTrackNonCritical = value; }
        }


        /// <summary>
        /// Each event's args type carries the settable Tracked flag plus that event's own details.
        /// </summary>
        public abstract event EventHandler<GameLanguageSamplerEventArgs> GameLanguage;
        public abstract event EventHandler<LevelUpSamplerEventArgs> LevelUp;
        public abstract event EventHandler<FtueCompletedSamplerEventArgs> FtueCompleted;
        public abstract event EventHandler<TutorialCompletedSamplerEventArgs> TutorialCompleted;
        public abstract event EventHandler<CountSamplerEventArgs> Count;
        public abstract event EventHandler<GameActionSamplerEventArgs> GameAction;
        public abstract event EventHandler<LocalNotificationSamplerEventArgs> LocalNotification;
        public abstract event EventHandler<PushNotificationSamplerEventArgs> PushNotification;
        public abstract event EventHandler<GameEconomyActionSamplerEventArgs> GameEconomyAction;
        public abstract event EventHandler<TrackFrameTimeSamplerEventArgs> TrackFrameTime;
        public abstract event EventHandler<RecordedEventSamplerEventArgs> RecordedEvent;

        /// <summary>
        /// Calls Dispose(true) and suppresses finalization; the subclass's Dispose(bool) does the
        /// actual cleanup.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);
    }
}
