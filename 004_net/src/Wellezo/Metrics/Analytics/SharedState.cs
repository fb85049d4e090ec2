/*
 * Holds the analytics context shared across the library: settings, the tracking and preferences
 * services, device values read once at construction, and mutable session values such as the
 * offline flag, session id, started flag, game phase and user data. FillBuilder copies this
 * context into a LogBuilderBase, joining phase and user data into one string. It reads current
 * memory fresh on each call and takes the other device values from the cache. UtcNow routes time
 * through a replaceable function so tests can supply their own clock.
 */
using System;
using Wellezo.Core.ErrorHandling;
using Wellezo.Core.Platform;
using Wellezo.Core.Util;
using Wellezo.Metrics.Analytics.Adapters;
using ClientId = Wellezo.Core.Platform.ClientId;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Shared State.
    /// </summary>
    public class SharedState : IDisposable
    {
        internal readonly AnalyticsSettings Settings;
        internal Func<DateTime> UtcNowFunction;
        internal readonly TrackServiceBase TrackServiceFacade;
        internal readonly PreferencesBase Preferences;
        /// <summary>
        /// Device values are read from DeviceInfo once in the constructor, and FillBuilder reuses
        /// them instead of querying per log entry.
        /// </summary>
        internal readonly string CachedDeviceModel;
        internal readonly ClientId CachedClientId;
        internal readonly double CachedDeviceMemoryMB;
        internal readonly string CachedCarrierName;

        internal bool IsOffline;
        internal string SessionId;
        internal bool HasStarted;
        private GamePhase mCurrentGamePhase;
        /// <summary>
        /// Starts empty rather than null, and the CurrentUserData setter keeps it non-null, so
        /// GetCurrentGamePhase adds no suffix by default.
        /// </summary>
        private string mCurrentUserData = String.Empty;

        // Ability to quickly disable these lines in DEV
        internal bool EnableLoggerError = true;

        private bool mDisposed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedState"/> class.
        /// </summary>
        /// <param name="settings">Settings.</param>
        /// <param name="trackService">Track service.</param>
        /// <param name="preferences">Preferences.</param>
        public SharedState(AnalyticsSettings settings, TrackServiceBase trackService, PreferencesBase preferences)
        {
            // The non-short-circuit | runs all three checks even after one fails. When any reports
            // false, the constructor returns early and every readonly field keeps its default
            // (null or 0).
            if (!Preconditions.NotNull<AnalyticsSettings>(settings, "settings") |
                !Preconditions.NotNull<TrackServiceBase>(trackService, "trackService") |
                !Preconditions.NotNull<PreferencesBase>(preferences, "preferences"))
            {
                return;
            }

            this.Settings = settings;
            this.TrackServiceFacade = trackService;
            this.Preferences = preferences;

            this.CachedDeviceModel = DeviceInfo.DeviceModel;
            this.CachedClientId = DeviceInfo.ClientId;
            this.CachedDeviceMemoryMB = DeviceInfo.DeviceMemoryMB;
            this.CachedCarrierName = DeviceInfo.CarrierName;
        }

        /// <summary>
        /// Releases the resources.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only sets the flag, so a second call does nothing further.
            if (!this.mDisposed)
            {
                this.mDisposed = true;
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// Dispose the specified disposing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the current game phase.
        /// </summary>
        /// <value>The current state of the game.</value>
        internal GamePhase CurrentGamePhase
        {
            get { return this.mCurrentGamePhase; }
            set { this.mCurrentGamePhase = value; }
        }

        internal string CurrentUserData
        {
            get { return this.mCurrentUserData; }
            // A null assignment is stored as an empty string, so readers never see null.
            set { this.mCurrentUserData = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets the UTC now.
        /// Can be modified to configure unit test different "time" for the DateTime.UtcNow
        /// alert used in the library.
        /// </summary>
        /// <value>The UTC now.</value>
        internal DateTime UtcNow
        {
            get
            {
                // Lazily installs the real clock when no function was assigned; setting
                // UtcNowFunction to null later restores the default on the next read.
                if (this.UtcNowFunction == null)
                {
                    this.UtcNowFunction = GetUtcNowDefaultFunction;
                }
                return this.UtcNowFunction();
            }
        }

        private static DateTime GetUtcNowDefaultFunction()
        {
            return DateTime.UtcNow;
        }

        /// <summary>
        /// Gets the log service facade.
        /// </summary>
        /// <value>The log service facade.</value>
        internal LogServiceBase LogServiceFacade
        {
            get { return this.Settings.LogServiceFacade; }
        }

        #endregion


        #region Internal Method

        internal bool CheckStarted(string methodName)
        {
            if (this.HasStarted)
            {
                return true;
            }

            if (this.EnableLoggerError)
            {
            }
            return false;
        }

        internal void LogError(string errorText)
        {
            if (this.EnableLoggerError)
            {
            }
        }

        internal void LogError(string errorText, params object[] parameters)
        {
            if (this.EnableLoggerError)
            {
            }
        }

        /// <summary>
        /// The phase is rendered with StringUtil.ToStringInvariant; if it renders as P, userData
        /// "x" yields "P-x", while null or empty userData yields just "P".
        /// </summary>
        internal string GetCurrentGamePhase(GamePhase phase, string userData)
        {
            var currentGamePhase = StringUtil.ToStringInvariant(phase);
            if (string.IsNullOrEmpty(userData) == false)
            {
                currentGamePhase += "-" + userData;
            }

            return currentGamePhase;
        }

        /// <summary>
        /// Uses the stored phase and user data; the overload below lets a caller log under another
        /// phase without changing the shared state.
        /// </summary>
        internal void FillBuilder(LogBuilderBase builder)
        {
            this.FillBuilder(builder, this.mCurrentGamePhase, this.mCurrentUserData);
        }

        internal void FillBuilder(LogBuilderBase builder, GamePhase gamePhase, string userData)
        {
            builder.GamePhase = this.GetCurrentGamePhase(gamePhase, userData);
            builder.AppVersion = this.Settings.AppVersion;
            // Memory in use is read live on every call, unlike the device values cached at
            // construction.
            builder.MemoryUsageMB = DeviceInfo.CurrentMemoryMB;
            builder.SessionId = this.SessionId;

            builder.DeviceModel = this.CachedDeviceModel;
            builder.ClientId = this.CachedClientId;
            builder.DeviceMemoryMB = this.CachedDeviceMemoryMB;
            builder.CarrierName = this.CachedCarrierName;
        }
        #endregion
    }
}
