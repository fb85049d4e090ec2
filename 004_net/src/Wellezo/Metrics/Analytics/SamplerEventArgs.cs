/*
 * Defines the arguments passed to sampler handlers: a common base holding the settable Tracked
 * decision, and one subclass per analytics event carrying that event's details behind private
 * setters. The sampler creates a fresh instance per decision, seeds Tracked with its default and
 * reads it back after the handlers return. Tracked is therefore the only value a handler can
 * change.
 */
using System;
using System.Collections.Generic;

namespace Wellezo.Metrics.Analytics
{
    public abstract class SamplerBaseEventArgs : EventArgs
    {
        /// <summary>
        /// Protected, so only the event-specific subclasses can be built; the starting Tracked
        /// comes from the sampler's default.
        /// </summary>
        protected SamplerBaseEventArgs(bool tracked)
        {
            Tracked = tracked;
        }

        /// <summary>
        /// The public setter is how handlers answer: the value left here after all handlers run is
        /// what the ShouldTrack method returns, and the last write wins.
        /// </summary>
        public bool Tracked { get; set; }
    }

    /// <summary>
    /// Carries nothing beyond Tracked; the LevelUp, FtueCompleted and PushNotification args are
    /// built the same way.
    /// </summary>
    public class GameLanguageSamplerEventArgs : SamplerBaseEventArgs
    {
        public GameLanguageSamplerEventArgs(bool tracked) : base(tracked)
        {
        }
    }

    public class LevelUpSamplerEventArgs : SamplerBaseEventArgs
    {
        public LevelUpSamplerEventArgs(bool tracked) : base(tracked)
        {
        }
    }

    public class FtueCompletedSamplerEventArgs : SamplerBaseEventArgs
    {
        public FtueCompletedSamplerEventArgs(bool tracked) : base(tracked)
        {
        }
    }

    public class TutorialCompletedSamplerEventArgs : SamplerBaseEventArgs
    {
        public TutorialCompletedSamplerEventArgs(bool tracked, string tutorialName) : base(tracked)
        {
            TutorialName = tutorialName;
        }

        public string TutorialName { get; private set; }
    }

    public class CountSamplerEventArgs : SamplerBaseEventArgs
    {
        /// <summary>
        /// The parameters array is stored without copying and exposed as IEnumerable&lt;string&gt;,
        /// so this type offers enumeration but no indexing.
        /// </summary>
        public CountSamplerEventArgs(bool tracked, string counter, string[] parameters) : base(tracked)
        {
            Counter = counter;
            Parameters = parameters;
        }

        public string Counter { get; private set; }
        public IEnumerable<String> Parameters { get; private set; }
    }

    public class GameActionSamplerEventArgs : SamplerBaseEventArgs
    {
        public GameActionSamplerEventArgs(bool tracked, string gameAction, string[] parameters) : base(tracked)
        {
            GameAction = gameAction;
            Parameters = parameters;
        }

        public string GameAction { get; private set; }
        public IEnumerable<String> Parameters { get; private set; }
    }

    public class LocalNotificationSamplerEventArgs : SamplerBaseEventArgs
    {
        public LocalNotificationSamplerEventArgs(bool tracked, string templateName) : base(tracked)
        {
            TemplateName = templateName;
        }

        public string TemplateName { get; private set; }
    }

    public class PushNotificationSamplerEventArgs : SamplerBaseEventArgs
    {
        public PushNotificationSamplerEventArgs(bool tracked) : base(tracked)
        {
        }
    }

    /// <summary>
    /// Currency and CategoryAndFeaturePath are stored exactly as given, null included.
    /// </summary>
    public class GameEconomyActionSamplerEventArgs : SamplerBaseEventArgs
    {
        public GameEconomyActionSamplerEventArgs(bool tracked, string currency, string categoryAndFeaturePath) : base(tracked)
        {
            Currency = currency;
            CategoryAndFeaturePath = categoryAndFeaturePath;
        }

        public string Currency { get; private set; }
        public string CategoryAndFeaturePath { get; private set; }
    }

    /// <summary>
    /// GamePhase and UserData come straight from ShouldTrackFrameTime;
    /// RecordedEventSamplerEventArgs adds the event name to the same pair.
    /// </summary>
    public class TrackFrameTimeSamplerEventArgs : SamplerBaseEventArgs
    {
        public TrackFrameTimeSamplerEventArgs(bool tracked, GamePhase gamePhase, string userData) : base(tracked)
        {
            GamePhase = gamePhase;
            UserData = userData;
        }

        public GamePhase GamePhase { get; private set; }
        public string UserData { get; private set; }
    }

    public class RecordedEventSamplerEventArgs : SamplerBaseEventArgs
    {
        public RecordedEventSamplerEventArgs(bool tracked, GamePhase gamePhase, string userData, string eventName) : base(tracked)
        {
            GamePhase = gamePhase;
            UserData = userData;
            EventName = eventName;
        }

        public string EventName { get; private set; }
        public GamePhase GamePhase { get; private set; }
        public string UserData { get; private set; }
    }
}
