/*
 * Decides, for each kind of analytics event, whether it should be recorded. Each ShouldTrack
 * method starts from DefaultTrackNonCritical and raises the matching event with an args object
 * carrying that value plus the event's details. It then returns whatever Tracked holds after the
 * handlers ran. With no subscribers the default comes back unchanged, and once disposed the event
 * is skipped and the default is returned directly. The ShouldTrack methods are internal, so
 * outside code can only subscribe and change the default.
 */
using System;
using Wellezo.Core.ErrorHandling;

namespace Wellezo.Metrics.Analytics
{
    public class AnalyticsSampler : AnalyticsSamplerBase
    {
        /// <summary>
        /// default limiter used when no event handler is tied to these events
        /// </summary>
        public override bool DefaultTrackNonCritical { get; set; }

        /// <summary>
        /// Each event is raised once per matching ShouldTrack call. All subscribers share one args
        /// object, so with several handlers the last one to set Tracked decides the result.
        /// </summary>
        public override event EventHandler<GameLanguageSamplerEventArgs> GameLanguage;
        public override event EventHandler<LevelUpSamplerEventArgs> LevelUp;
        public override event EventHandler<FtueCompletedSamplerEventArgs> FtueCompleted;
        public override event EventHandler<TutorialCompletedSamplerEventArgs> TutorialCompleted;
        public override event EventHandler<CountSamplerEventArgs> Count;
        public override event EventHandler<GameActionSamplerEventArgs> GameAction;
        public override event EventHandler<LocalNotificationSamplerEventArgs> LocalNotification;
        public override event EventHandler<PushNotificationSamplerEventArgs> PushNotification;
        public override event EventHandler<GameEconomyActionSamplerEventArgs> GameEconomyAction;
        public override event EventHandler<TrackFrameTimeSamplerEventArgs> TrackFrameTime;
        public override event EventHandler<RecordedEventSamplerEventArgs> RecordedEvent;


        /// <summary>
        /// Only the starting default is set here, and every event begins with no subscribers.
        /// </summary>
        public AnalyticsSampler(bool trackNonCritical)
        {
            DefaultTrackNonCritical = trackNonCritical;
        }

        internal bool ShouldTrackGameLanguage()
        {
            // If the check fails because the sampler is disposed, no handlers are raised and the
            // plain default is returned; every ShouldTrack method below follows this pattern.
            if (!Preconditions.False(mDisposed, "AnalyticsSampler was already disposed when calling ShouldTrackGameLanguage()"))
            {
                return DefaultTrackNonCritical;
            }
            var tracked = DefaultTrackNonCritical;
            if (GameLanguage != null)
            {
                GameLanguageSamplerEventArgs args = new GameLanguageSamplerEventArgs(tracked);
                // Example: with DefaultTrackNonCritical false and one handler that sets
                // args.Tracked to true, tracked becomes true; with no handler it stays false.
                GameLanguage(this, args);
                tracked = args.Tracked;
            }
            return tracked;
        }

        internal bool ShouldTrackLevelUp()
        {
            if (!Preconditions.False(mDisposed, "AnalyticsSampler was already disposed when calling ShouldTrackLevelUp()"))
            {
                return DefaultTrackNonCritical;
            }
            var tracked = DefaultTrackNonCritical;
            if (LevelUp != null)
            {
                LevelUpSamplerEventArgs args = new LevelUpSamplerEventArgs(tracked);
                LevelUp(this, args);
                tracked = args.Tracked;
            }
            return tracked;
        }

        internal bool ShouldTrackFtueCompleted()
        {
            if (!Preconditions.False(mDisposed, "AnalyticsSampler was already disposed when calling ShouldTrackFtueCompleted()"))
            {
                return DefaultTrackNonCritical;
            }
            var tracked = DefaultTrackNonCritical;
            if (FtueCompleted != null)
            {
                FtueCompletedSamplerEventArgs args = new FtueCompletedSamplerEventArgs(tracked);
                FtueCompleted(this, args);
                tracked = args.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// tutorialName reaches handlers unchanged, so they can decide per tutorial, and a null
        /// name is not checked here.
        /// </summary>
        internal bool ShouldTrackTutorialCompleted(string tutorialName)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsSampler was already disposed when calling ShouldTrackTutorialCompleted()"))
            {
                return DefaultTrackNonCritical;
            }
            var tracked = DefaultTrackNonCritical;
            if (TutorialCompleted != null)
            {
                TutorialCompletedSamplerEventArgs args = new TutorialCompletedSamplerEventArgs(tracked, tutorialName);
                TutorialCompleted(this, args);
                tracked = args.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// parameters is handed to the args as is, without copying, so handlers see the caller's
        /// own array through an IEnumerable.
        /// </summary>
        internal bool ShouldTrackCount(string counter, string[] parameters)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsSampler was already disposed when calling ShouldTrackCount()"))
            {
                return DefaultTrackNonCritical;
            }
            var tracked = DefaultTrackNonCritical;
            if (Count != null)
            {
                CountSamplerEventArgs args = new CountSamplerEventArgs(tracked, counter, parameters);
                Count(this, args);
                tracked = args.Tracked;
            }
            return tracked;
        }

        internal bool ShouldTrackGameAction(string gameAction, string[] parameters)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsSampler was already disposed when calling ShouldTrackGameAction()"))
            {
                return DefaultTrackNonCritical;
            }
            var tracked = DefaultTrackNonCritical;
            if (GameAction != null)
            {
                GameActionSamplerEventArgs args = new GameActionSamplerEventArgs(tracked, gameAction, parameters);
                GameAction(this, args);
                tracked = args.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// templateName lets handlers decide per notification template.
        /// </summary>
        internal bool ShouldTrackLocalNotification(string templateName)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsSampler was already disposed when calling ShouldTrackLocalNotification()"))
            {
                return DefaultTrackNonCritical;
            }
            var tracked = DefaultTrackNonCritical;
            if (LocalNotification != null)
            {
                LocalNotificationSamplerEventArgs args = new LocalNotificationSamplerEventArgs(tracked, templateName);
                LocalNotification(this, args);
                tracked = args.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Like GameLanguage, LevelUp and FtueCompleted, this passes only the default to handlers,
        /// so they can change Tracked but receive no event details.
        /// </summary>
        internal bool ShouldTrackPushNotification()
        {
            if (!Preconditions.False(mDisposed, "AnalyticsSampler was already disposed when calling ShouldTrackPushNotification()"))
            {
                return DefaultTrackNonCritical;
            }
            var tracked = DefaultTrackNonCritical;
            if (PushNotification != null)
            {
                PushNotificationSamplerEventArgs args = new PushNotificationSamplerEventArgs(tracked);
                PushNotification(this, args);
                tracked = args.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Both strings reach handlers unchanged, so a handler can decide per currency or per path.
        /// </summary>
        internal bool ShouldTrackGameEconomyAction(string currency, string categoryAndFeaturePath)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsSampler was already disposed when calling ShouldTrackGameEconomyAction()"))
            {
                return DefaultTrackNonCritical;
            }
            var tracked = DefaultTrackNonCritical;
            if (GameEconomyAction != null)
            {
                GameEconomyActionSamplerEventArgs args = new GameEconomyActionSamplerEventArgs(tracked, currency, categoryAndFeaturePath);
                GameEconomyAction(this, args);
                tracked = args.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// The GamePhase argument lets handlers keep frame-time samples for some phases and drop
        /// others.
        /// </summary>
        internal bool ShouldTrackFrameTime(GamePhase gamePhase, string userData)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsSampler was already disposed when calling ShouldTrackFrameTime()"))
            {
                return DefaultTrackNonCritical;
            }
            var tracked = DefaultTrackNonCritical;
            if (TrackFrameTime != null)
            {
                TrackFrameTimeSamplerEventArgs args = new TrackFrameTimeSamplerEventArgs(tracked, gamePhase, userData);
                TrackFrameTime(this, args);
                tracked = args.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Works like ShouldTrackFrameTime, but also passes the recorded event's name.
        /// </summary>
        internal bool ShouldTrackRecordedEvent(GamePhase gamePhase, string userData, string eventName)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsSampler was already disposed when calling ShouldTrackRecordedEvent()"))
            {
                return DefaultTrackNonCritical;
            }
            var tracked = DefaultTrackNonCritical;
            if (RecordedEvent != null)
            {
                RecordedEventSamplerEventArgs args = new RecordedEventSamplerEventArgs(tracked, gamePhase, userData, eventName);
                RecordedEvent(this, args);
                tracked = args.Tracked;
            }
            return tracked;
        }

        /// <summary>
        /// Only the flag changes, and disposing is ignored. Subscribed handlers stay attached, but
        /// the ShouldTrack methods stop raising events once the flag is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                mDisposed = true;
            }
        }


        /// <summary>
        /// Set once by Dispose and never cleared; it is checked first in every ShouldTrack method.
        /// </summary>
        private bool mDisposed;
    }
}
