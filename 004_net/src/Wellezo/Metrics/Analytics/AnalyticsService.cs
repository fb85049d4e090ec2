/*
 * Turns app lifecycle calls and game events into analytics records, sent through the shared
 * state's track facade or, when one is set, its log service facade. Public entry points check that
 * the service is not disposed and that OnAppStarted has run. They then log the event unless the
 * sampler declines, raise the matching hook, and call InternalHeartBeat. Session start, active and
 * potential-end times plus the session id are written to preferences, so the next OnAppStarted can
 * either resume that session or close it as backgrounded. Frame times are counted into per-phase
 * millisecond histograms, and their average and percentiles are sent at intervals that keep
 * growing. Load time is measured from cold boot, resume or stop-interactive until the next
 * OnStartInteractive.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.ErrorHandling;
using Wellezo.Core.Platform;
using Wellezo.Core.Util;
using Wellezo.Metrics.Analytics;
using Wellezo.Metrics.Analytics.Adapters;
namespace Wellezo.Metrics.Analytics
{
  /// <summary>
  /// Keeps all session, load-time and frame-time state in instance fields, and persists only what
  /// must survive a restart, through mSharedState.Preferences. Nearly every public method returns
  /// false on a failed check or a caught exception instead of throwing.
  /// </summary>
  public class AnalyticsService : AnalyticsServiceBase
  {
    /// <summary>
    /// The same literal is passed as the second taxonomy cell in LogDeviceIdentifier.
    /// </summary>
    public const string ClientVersion = "0.9.20";
    /// <summary>
    /// Tick-zero UTC value that stands for "not set". DateTimeToTimestampUtc turns it into 0, and
    /// TimestampToDateTimeUtc turns 0 back into it, so an unset time survives a round trip through
    /// preferences.
    /// </summary>
    internal static readonly DateTime ZeroUtcValue = new DateTime(0L, DateTimeKind.Utc);
    private static readonly char[] AtArray = new char[1] { '@' };
    /// <summary>
    /// Separator between category levels in RetrieveCategories.
    /// </summary>
    private static readonly char[] SlashArray = new char[1] { '/' };
    /// <summary>
    /// Shared empty array used when Count or OnGameAction receive a null params array, so the
    /// sampler and hooks never get null.
    /// </summary>
    private static readonly string[] NoParameters = new string[0];
    /// <summary>
    /// When set, each guarded method throws inside its try block and reaches its catch, which
    /// returns false.
    /// </summary>
    internal bool throwUnitTestException;
    /// <summary>
    /// Start of the current foreground stretch, set at app start and on resume. Pause subtracts it
    /// from mSubSessionEnd to get the seconds logged as "backgrounded".
    /// </summary>
    private DateTime mSubSessionStart;
    private DateTime mSubSessionEnd;
    /// <summary>
    /// Moment the current load timer was (re)started. Pause and OnStartInteractive add the time
    /// elapsed since then to mLoadTimeAccumulatedInSeconds.
    /// </summary>
    private DateTime mLastStartLoadTimeUtc;
    /// <summary>
    /// Set only through ChangeState. OnStartInteractive reads it to allow a second start after a
    /// resume.
    /// </summary>
    private AnalyticsService.GameState mLastState;
    private bool mAppPaused;
    private bool mAfterStartInteractive;
    private bool mIsAppInteractive;
    /// <summary>
    /// Sample count and frame-time sum since the last send. Their quotient picks which send
    /// interval applies, and CalculateFrameTimesAndSend resets both.
    /// </summary>
    private int mNumberOfPerfSamples;
    private double mAccumulatedFrameTime;
    /// <summary>
    /// Multiplies the frame-time send interval. It is reset to 1 on app start and multiplied by
    /// FrameRateLimiterMultiplier after every send. For example, with a multiplier of 2 and a 60 s
    /// interval, sends happen after 60 s, then 120 s, then 240 s.
    /// </summary>
    private float CurrentFrameRateLimiter;
    /// <summary>
    /// Frame durations in milliseconds for 60, 30, 20, 15 and 10 frames per second (1000 / fps, so
    /// 16.67 ms for 60).
    /// </summary>
    private const float FrameTime60 = 16.666666f;
    private const float FrameTime30 = 33.333332f;
    private const float FrameTime20 = 50f;
    private const float FrameTime15 = 66.666664f;
    private const float FrameTime10 = 100f;
    /// <summary>
    /// Built lazily by CheckCurrency on its first call with a non-empty code, then reused.
    /// </summary>
    private HashSet<string> IsoCurrencies;
    private AutoTrack mAutoTrack;
    /// <summary>
    /// Set by OnUserAuthenticated. Having a value makes a later authentication roll the session,
    /// and OnRenewSession requires it.
    /// </summary>
    private Snid? mAuthenticatedSnid;
    /// <summary>
    /// Set after the first "sku" count so that unforced LogSku calls do nothing.
    /// </summary>
    private bool mSkuLogged;
    private bool mDisposed;
    /// <summary>
    /// Caches for the preference keys built by GetPrefsKey. Each is filled on first access by its
    /// matching property.
    /// </summary>
    private string mCachedPrefsPreviousStartUtcTimestampKey;
    private string mCachedPrefsPreviousActiveUtcTimestampKey;
    private string mCachedPrefsPreviousEndUtcTimestampKey;
    private string mCachedPrefsPreviousSessionIdKey;
    private string mCachedPrefsInstallKey;
    private string mCachedPrefsInstallTimeKey;
    private string mCachedPrefsLanguageKey;
    private string mCachedPrefsDemographicKey;
    private string mCachedPrefsNotificationKey;
    /// <summary>
    /// Holds the clock (UtcNow), preferences, facades, settings, session id and started flag used
    /// by every method here.
    /// </summary>
    private readonly SharedState mSharedState;
    private readonly AnalyticsHooks mHooks;
    private readonly AnalyticsSampler mSampler;
    private readonly DefaultAnalyticsTelemetryBase mTelemetry;
    private readonly UserAcquisitionAdapterBase mUserAcquisitionAdapter;
    /// <summary>
    /// -1 while no load is being timed. OnAppStarted seeds it with Settings.ColdStartLoadTime.
    /// Resume or stop-interactive set it to 0 when they start a new timing.
    /// </summary>
    private double mLoadTimeAccumulatedInSeconds = -1.0;
    /// <summary>
    /// Kind of load now being timed, or None when no load is in progress. It decides the category
    /// reported by OnStartInteractive.
    /// </summary>
    private AnalyticsService.LoadType mLoadType = AnalyticsService.LoadType.ColdBoot;
    /// <summary>
    /// Time of the last ChangeState. Resume compares it with the inactivity span to decide whether
    /// the old session has expired.
    /// </summary>
    private DateTime mLastStateTimeUtc = AnalyticsService.ZeroUtcValue;
    /// <summary>
    /// Time of the last frame-time send, and also the base for the next send interval.
    /// </summary>
    private DateTime mLastTimeSentFpsUtc = AnalyticsService.ZeroUtcValue;
    /// <summary>
    /// Rounded-up bucket indexes of the 60, 30 and 15 fps boundaries: 17, 34 and 67.
    /// InternalDoTrackFrameTime uses them to move frames just under a boundary into the bucket
    /// below.
    /// </summary>
    private readonly int FrameTime60C = (int) Math.Ceiling(FrameTime60);
    private readonly int FrameTime30C = (int) Math.Ceiling(FrameTime30);
    private readonly int FrameTime15C = (int) Math.Ceiling(FrameTime15);
    /// <summary>
    /// One histogram per (phase, userData). A SortedDictionary, so CalculateFrameTimesAndSend
    /// visits keys ordered by FrameKey.CompareTo.
    /// </summary>
    private SortedDictionary<AnalyticsService.FrameKey, AnalyticsService.FrameData> TotalFrameTimes = new SortedDictionary<AnalyticsService.FrameKey, AnalyticsService.FrameData>();
    /// <summary>
    /// Start of the current session. OnCrash only computes a session duration when this is not
    /// ZeroUtcValue.
    /// </summary>
    private DateTime mStartSessionUtc = AnalyticsService.ZeroUtcValue;
    /// <summary>
    /// First interactive moment of the session. It stays ZeroUtcValue if the session never went
    /// interactive, and TrackSessionEnd then sends no active time.
    /// </summary>
    private DateTime mActiveSessionUtc = AnalyticsService.ZeroUtcValue;
    /// <summary>
    /// Last time written as the session's possible end, both here and in preferences.
    /// </summary>
    private DateTime mPotentialEndSessionUtc = AnalyticsService.ZeroUtcValue;
    /// <summary>
    /// Time of the last visit log. It starts at ZeroUtcValue, so the first unforced LogVisit always
    /// logs.
    /// </summary>
    private DateTime mLastDAUTimeUtc = AnalyticsService.ZeroUtcValue;

    /// <summary>
    /// Stores the collaborators and binds the optional user-acquisition adapter to the hooks and
    /// telemetry. Dispose unbinds it. The settings argument is not read here; settings come from
    /// sharedState.
    /// </summary>
    public AnalyticsService(SharedState sharedState, AnalyticsHooks hooks, AnalyticsSampler sampler, DefaultAnalyticsTelemetryBase telemetry, AnalyticsSettings settings = null)
    {
      // The non-short-circuit & evaluates every null check even after one fails. On failure the
      // constructor returns early and leaves every readonly collaborator unset.
      if (!(Preconditions.NotNull((object) sharedState, "sharedState", new object[0]) & Preconditions.NotNull<AnalyticsHooks>(hooks, "hooks", new object[0]) & Preconditions.NotNull<AnalyticsSampler>(sampler, "sampler", new object[0]) & Preconditions.NotNull<DefaultAnalyticsTelemetryBase>(telemetry, "telemetry", new object[0])))
        return;
      this.mSharedState = sharedState;
      this.mHooks = hooks;
      this.mSampler = sampler;
      this.mTelemetry = telemetry;
      if (this.mSharedState.Settings.UserAcquisitionAdapter != null)
      {
        this.mUserAcquisitionAdapter = this.mSharedState.Settings.UserAcquisitionAdapter;
        this.mUserAcquisitionAdapter.Bind(this.mHooks, this.mTelemetry);
      }
      // For apps marked as already installed, the install flag is written at once, so LogInstalled
      // never sends an install event.
      if (this.mSharedState.Settings.WasAlreadyInstalled)
        this.MarkInstallLogged();
    }

    /// <summary>
    /// The getter reads mSharedState.LogServiceFacade, while the setter writes
    /// Settings.ObsoleteLogServiceFacade.
    /// </summary>
    [Obsolete("Set the LogServiceFacade in Settings instead.")]
    public override Wellezo.Metrics.Analytics.Adapters.LogServiceBase LogServiceWrapper
    {
      get
      {
        if (!Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when getting LogServiceWrapper", new object[0]))
          return (Wellezo.Metrics.Analytics.Adapters.LogServiceBase) null;
        return this.mSharedState.LogServiceFacade;
      }
      set
      {
        if (!Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when setting LogServiceWrapper", new object[0]))
          return;
        this.mSharedState.Settings.ObsoleteLogServiceFacade = value;
      }
    }

    public SharedState SharedState
    {
      get
      {
        return this.mSharedState;
      }
    }

    /// <summary>
    /// Starts tracking. It either resumes the session stored in preferences or closes it and opens
    /// a new one, then records a potential end, starts the cold-boot load timer and creates
    /// AutoTrack. A second call while HasStarted is set returns false, and OnAppShutdown clears
    /// that flag.
    /// </summary>
    public override bool OnAppStarted()
    {
      // Fails if the service is disposed or has already started.
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnAppStarted()", new object[0]) & Preconditions.False(this.mSharedState.HasStarted, "OnAppStarted() has been called twice.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        // HasStarted is set only after this, so a failure inside the try block leaves the service
        // unstarted and lets the caller retry.
        this.ChangeState(AnalyticsService.GameState.StartedApp);
        this.mSharedState.HasStarted = true;
        DateTime utcNow = this.mSharedState.UtcNow;
        this.mSubSessionStart = utcNow;
        int installTime = this.mSharedState.Preferences.GetInt(this.PrefsInstallTimeKey);
        // The first launch stores the install time. LogInstalled later uses it as the install date
        // instead of the authentication time.
        if (installTime == 0)
        {
          this.mSharedState.Preferences.SetInt(this.PrefsInstallTimeKey, AnalyticsService.DateTimeToTimestampUtc(utcNow));
          this.mSharedState.Preferences.Save();
        }
        bool startNewSession = true;
        // A stored end time of 0 means nothing was recorded, either because this is the first run
        // or because OnAppShutdown deleted the keys after a normal close.
        int previousEnd = this.mSharedState.Preferences.GetInt(this.PrefsPreviousEndUtcTimestampKey);
        if (previousEnd != 0)
        {
          int previousStart = this.mSharedState.Preferences.GetInt(this.PrefsPreviousStartUtcTimestampKey);
          int previousActive = this.mSharedState.Preferences.GetInt(this.PrefsPreviousActiveUtcTimestampKey);
          string previousSessionId = this.mSharedState.Preferences.GetString(this.PrefsPreviousSessionIdKey);
          // A stored end with no session id cannot be reported, so only the keys are deleted
          // below.
          if (!string.IsNullOrEmpty(previousSessionId))
          {
            DateTime previousStartUtc = AnalyticsService.TimestampToDateTimeUtc(previousStart);
            DateTime previousActiveUtc = AnalyticsService.TimestampToDateTimeUtc(previousActive);
            DateTime previousEndUtc = AnalyticsService.TimestampToDateTimeUtc(previousEnd);
            bool missingStart = previousStart == 0;
            bool missingTimes = missingStart | previousEnd == 0;
            bool invalidTimes = missingTimes | previousStart >= previousEnd;
            // Expired or broken stored sessions are closed as "background" with their stored
            // times. For example, with a 30-minute inactivity span, an end at 10:00 and a start at
            // 10:20 resumes the session, while a start at 10:40 closes it and opens a new one.
            if (invalidTimes || previousEndUtc.Add(this.mSharedState.Settings.NewSessionAfterInactivityTimeSpan) <= utcNow)
            {
              this.TrackSessionEnd(false, previousStartUtc, previousActiveUtc, previousEndUtc, previousSessionId);
            }
            else
            {
              // Restores the old session's start, active time and id. startNewSession stays false,
              // so no new session is logged.
              this.mStartSessionUtc = previousStartUtc;
              this.mActiveSessionUtc = previousActiveUtc;
              this.mSharedState.SessionId = previousSessionId;
              startNewSession = false;
            }
          }
          // Saving is skipped here because RecordPotentialEndOfSession(true) below rewrites the
          // same keys and saves.
          this.RemovePotentialEndOfSesssion(false);
        }
        if (startNewSession)
        {
          this.mStartSessionUtc = this.mSharedState.UtcNow;
          // A new session gets a fresh GUID id inside TrackSessionStart and is logged as
          // "cold_start".
          this.TrackSessionStart(true, this.mStartSessionUtc);
        }
        this.RecordPotentialEndOfSession(true);
        // Load time starts from the configured cold-start value, and mLastStartLoadTimeUtc below
        // marks when timing in this process began.
        this.mLoadTimeAccumulatedInSeconds = this.mSharedState.Settings.ColdStartLoadTime;
        // Starts the frame-time send interval at its base length.
        this.CurrentFrameRateLimiter = 1f;
        this.mTelemetry.BeginProcessing();
        this.mLastTimeSentFpsUtc = (this.mLastStartLoadTimeUtc = utcNow);
        this.mLoadType = AnalyticsService.LoadType.ColdBoot;
        this.mAutoTrack = AutoTrack.Create((AnalyticsServiceBase) this);
        this.mHooks.RaiseAppStarted();
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Ends the current session as a normal close. It deletes the stored potential end so the next
    /// OnAppStarted opens a fresh session, then clears HasStarted and the session id.
    /// </summary>
    public override bool OnAppShutdown()
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnAppShutdown()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnAppShutdown"), (string) null, new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        // Runs before HasStarted is cleared, because InternalHeartBeat fails when the service has
        // not started.
        this.InternalHeartBeat(false);
        this.ChangeState(AnalyticsService.GameState.ShutDownApp);
        this.mPotentialEndSessionUtc = this.mSharedState.UtcNow;
        this.TrackSessionEnd(true, this.mStartSessionUtc, this.mActiveSessionUtc, this.mPotentialEndSessionUtc, this.mSharedState.SessionId);
        // Saved immediately so a kill after shutdown cannot leave a stored session that the next
        // start would resume.
        this.RemovePotentialEndOfSesssion(true);
        this.mSharedState.HasStarted = false;
        this.mSharedState.SessionId = null;
        this.DisposeAutoTrack();
        this.mHooks.RaiseAppShutdown();
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Safe to call repeatedly. After the first call, mAutoTrack is null and the method returns.
    /// </summary>
    private void DisposeAutoTrack()
    {
      if (this.mAutoTrack == null)
        return;
      this.mAutoTrack.Dispose();
      this.mAutoTrack = null;
    }

    /// <summary>
    /// Records a move to the background. It banks elapsed load time, writes and saves a potential
    /// end, logs how long the app was in the foreground, and flushes queued tracking at once. It
    /// returns false without effect when the app is not started or is already paused.
    /// </summary>
    internal bool InternalOnAppPaused()
    {
      if (!Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling InternalOnAppPaused()", new object[0]))
        return false;
      try
      {
        if (!this.mSharedState.HasStarted)
          return false;
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        // A repeated pause would otherwise overwrite mSubSessionEnd and double-count load time.
        if (this.mAppPaused)
          return false;
        DateTime utcNow = this.mSharedState.UtcNow;
        // Time spent in the background is excluded from load time. Elapsed time is banked here,
        // and resume restarts the timer.
        if (this.mLoadType != AnalyticsService.LoadType.None)
          this.mLoadTimeAccumulatedInSeconds += utcNow.Subtract(this.mLastStartLoadTimeUtc).TotalSeconds;
        this.mTelemetry.OnAppPaused();
        this.ChangeState(AnalyticsService.GameState.PausedApp);
        this.mAppPaused = true;
        // Saved now because the process may be killed while in the background. The next
        // OnAppStarted then finds this end time.
        this.RecordPotentialEndOfSession(true);
        this.mSubSessionEnd = utcNow;
        // Foreground seconds, truncated. For example, 10:00:00 to 10:02:05.9 gives 125.
        int subSessionDurationInSeconds = (int) (this.mSubSessionEnd - this.mSubSessionStart).TotalSeconds;
        this.TrackAppPaused(subSessionDurationInSeconds);
        this.mHooks.RaiseAppPaused();
        // Flushes before the app is suspended.
        this.mSharedState.TrackServiceFacade.SendImmediately();
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Logs the foreground duration as a "session" count with the "backgrounded" taxonomy.
    /// </summary>
    private void TrackAppPaused(int subSessionDurationInSeconds)
    {
      Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "backgrounded", "background", (string) null, (string) null, (string) null);
      this.mSharedState.TrackServiceFacade.LogCount("session", subSessionDurationInSeconds, taxonomy, this.mSharedState.SessionId, (Action) null);
    }

    /// <summary>
    /// Logs the background duration as a "session" count with the "foregrounded"/"warm_start"
    /// taxonomy.
    /// </summary>
    private void TrackAppResumed(int backgroundDurationInSeconds)
    {
      Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "foregrounded", "warm_start", (string) null, (string) null, (string) null);
      this.mSharedState.TrackServiceFacade.LogCount("session", backgroundDurationInSeconds, taxonomy, this.mSharedState.SessionId, (Action) null);
    }

    /// <summary>
    /// Writes the session start, active time, a new potential end (now) and the session id to
    /// preferences. Save controls whether Preferences.Save is called. The heartbeat path passes
    /// false and leaves the write unsaved.
    /// </summary>
    private void RecordPotentialEndOfSession(bool save)
    {
      this.mPotentialEndSessionUtc = this.mSharedState.UtcNow;
      this.mSharedState.Preferences.SetInt(this.PrefsPreviousStartUtcTimestampKey, AnalyticsService.DateTimeToTimestampUtc(this.mStartSessionUtc));
      this.mSharedState.Preferences.SetInt(this.PrefsPreviousActiveUtcTimestampKey, AnalyticsService.DateTimeToTimestampUtc(this.mActiveSessionUtc));
      this.mSharedState.Preferences.SetInt(this.PrefsPreviousEndUtcTimestampKey, AnalyticsService.DateTimeToTimestampUtc(this.mPotentialEndSessionUtc));
      // A null SessionId is stored as is. OnAppStarted treats a null or empty stored id as no
      // resumable session.
      this.mSharedState.Preferences.SetString(this.PrefsPreviousSessionIdKey, this.mSharedState.SessionId);
      if (!save)
        return;
      this.mSharedState.Preferences.Save();
    }

    /// <summary>
    /// Deletes all four stored session keys, so the next OnAppStarted sees a stored end of 0.
    /// </summary>
    private void RemovePotentialEndOfSesssion(bool save)
    {
      this.mSharedState.Preferences.DeleteKey(this.PrefsPreviousStartUtcTimestampKey);
      this.mSharedState.Preferences.DeleteKey(this.PrefsPreviousActiveUtcTimestampKey);
      this.mSharedState.Preferences.DeleteKey(this.PrefsPreviousEndUtcTimestampKey);
      this.mSharedState.Preferences.DeleteKey(this.PrefsPreviousSessionIdKey);
      if (!save)
        return;
      this.mSharedState.Preferences.Save();
    }

    /// <summary>
    /// Key format is the prefix, the sub-key, an underscore and Settings.AppId, so different app
    /// ids keep separate values.
    /// </summary>
    private string GetPrefsKey(string subKey)
    {
      return "Wellezo_Metrics_Analytics_" + subKey + "_" + this.mSharedState.Settings.AppId;
    }

    /// <summary>
    /// Lazily built and cached. The same pattern repeats for each preference key below.
    /// </summary>
    private string PrefsPreviousStartUtcTimestampKey
    {
      get
      {
        if (this.mCachedPrefsPreviousStartUtcTimestampKey == null)
          this.mCachedPrefsPreviousStartUtcTimestampKey = this.GetPrefsKey("previous_start_utc_timestamp");
        return this.mCachedPrefsPreviousStartUtcTimestampKey;
      }
    }

    private string PrefsPreviousActiveUtcTimestampKey
    {
      get
      {
        if (this.mCachedPrefsPreviousActiveUtcTimestampKey == null)
          this.mCachedPrefsPreviousActiveUtcTimestampKey = this.GetPrefsKey("previous_active_utc_timestamp");
        return this.mCachedPrefsPreviousActiveUtcTimestampKey;
      }
    }

    private string PrefsPreviousEndUtcTimestampKey
    {
      get
      {
        if (this.mCachedPrefsPreviousEndUtcTimestampKey == null)
          this.mCachedPrefsPreviousEndUtcTimestampKey = this.GetPrefsKey("previous_end_utc_timestamp");
        return this.mCachedPrefsPreviousEndUtcTimestampKey;
      }
    }

    private string PrefsPreviousSessionIdKey
    {
      get
      {
        if (this.mCachedPrefsPreviousSessionIdKey == null)
          this.mCachedPrefsPreviousSessionIdKey = this.GetPrefsKey("previous_session_id");
        return this.mCachedPrefsPreviousSessionIdKey;
      }
    }

    private string PrefsInstallKey
    {
      get
      {
        if (this.mCachedPrefsInstallKey == null)
          this.mCachedPrefsInstallKey = this.GetPrefsKey("installed");
        return this.mCachedPrefsInstallKey;
      }
    }

    private string PrefsInstallTimeKey
    {
      get
      {
        if (this.mCachedPrefsInstallTimeKey == null)
          this.mCachedPrefsInstallTimeKey = this.GetPrefsKey("installed_utc_timestamp");
        return this.mCachedPrefsInstallTimeKey;
      }
    }

    private string PrefsLanguageKey
    {
      get
      {
        if (this.mCachedPrefsLanguageKey == null)
          this.mCachedPrefsLanguageKey = this.GetPrefsKey("language_utc_timestamp");
        return this.mCachedPrefsLanguageKey;
      }
    }

    private string PrefsDemographicKey
    {
      get
      {
        if (this.mCachedPrefsDemographicKey == null)
          this.mCachedPrefsDemographicKey = this.GetPrefsKey("demographic");
        return this.mCachedPrefsDemographicKey;
      }
    }

    private string PrefsNotificationKey
    {
      get
      {
        if (this.mCachedPrefsNotificationKey == null)
          this.mCachedPrefsNotificationKey = this.GetPrefsKey("notification");
        return this.mCachedPrefsNotificationKey;
      }
    }

    /// <summary>
    /// Returns from the background. It logs the background duration, restarts or begins load
    /// timing, and rolls the session if the pause outlasted the inactivity span. It then records a
    /// new potential end and logs a visit. It returns false without effect when the app is not
    /// paused.
    /// </summary>
    internal bool InternalOnAppResumed()
    {
      if (!Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling InternalOnAppResumed()", new object[0]))
        return false;
      try
      {
        if (!this.mSharedState.HasStarted)
          return false;
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        if (!this.mAppPaused)
          return false;
        // The session is alive again, so the stored end is cleared.
        // RecordPotentialEndOfSession(true) below writes and saves a fresh one.
        this.RemovePotentialEndOfSesssion(false);
        DateTime utcNow = this.mSharedState.UtcNow;
        this.mSubSessionStart = utcNow;
        // Seconds since pause. For example, pausing at 12:00:00 and resuming at 12:03:30 logs 210.
        int backgroundDurationInSeconds = (int) (utcNow - this.mSubSessionEnd).TotalSeconds;
        this.TrackAppResumed(backgroundDurationInSeconds);
        // A load that was interrupted by the pause continues from now. Otherwise a new
        // "after_resume" load starts at zero.
        if (this.mLoadType != AnalyticsService.LoadType.None)
        {
          this.mLastStartLoadTimeUtc = utcNow;
        }
        else
        {
          this.mLoadTimeAccumulatedInSeconds = 0.0;
          this.mLastStartLoadTimeUtc = utcNow;
          this.mLoadType = AnalyticsService.LoadType.AfterResume;
        }
        this.mTelemetry.OnAppResumed();
        // mLastStateTimeUtc still holds the pause time, because ChangeState(ResumedApp) runs only
        // afterwards. The expired session is therefore closed with the pause time as its end.
        if (this.mLastStateTimeUtc.Add(this.mSharedState.Settings.NewSessionAfterInactivityTimeSpan) <= utcNow)
        {
          this.TrackSessionEnd(false, this.mStartSessionUtc, this.mActiveSessionUtc, this.mLastStateTimeUtc, this.mSharedState.SessionId);
          this.mStartSessionUtc = this.mSharedState.UtcNow;
          this.TrackSessionStart(false, this.mStartSessionUtc);
          // The new session is marked active right away, because the app was interactive before
          // the pause.
          this.mActiveSessionUtc = this.mStartSessionUtc;
        }
        this.RecordPotentialEndOfSession(true);
        // After this, OnStartInteractive accepts a call even while mIsAppInteractive is still
        // true.
        this.ChangeState(AnalyticsService.GameState.ResumedApp);
        this.mAppPaused = false;
        // The unforced visit logs only if BetweenVisitLogTimeSpan has passed since the last one.
        string buildNumber = net.fendenor.gaminglib.build.BuildInfo.BuildNumber;
        this.LogVisit(false, buildNumber);
        this.mHooks.RaiseAppResumed();
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Marks the user as authenticated. If one was already authenticated, it first ends the current
    /// session (cold_close) and starts a new online session. It then sends the install event once,
    /// plus forced visit, OS language, demographic, SKU, notification and device records.
    /// </summary>
    public override bool OnUserAuthenticated(Snid snid)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnUserAuthenticated()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnUserAuthenticated"), (string) null, new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        // Re-authentication marks a user change, so the session is split and the new session is
        // marked online.
        if (this.mAuthenticatedSnid.HasValue)
        {
          DateTime utcNow = this.mSharedState.UtcNow;
          this.mPotentialEndSessionUtc = utcNow;
          this.TrackSessionEnd(true, this.mStartSessionUtc, this.mActiveSessionUtc, this.mPotentialEndSessionUtc, this.mSharedState.SessionId);
          this.mStartSessionUtc = utcNow;
          this.mSharedState.IsOffline = false;
          this.TrackSessionStart(false, this.mStartSessionUtc);
          this.mActiveSessionUtc = this.mStartSessionUtc;
          this.RecordPotentialEndOfSession(true);
        }
        this.mAuthenticatedSnid = new Snid?(snid);
        // One timestamp is shared by the throttled loggers below. Each stores it when its log
        // callback runs.
        int timestampUtc = AnalyticsService.DateTimeToTimestampUtc(this.mSharedState.UtcNow);
        // Takes the new snid.
        this.LogInstalled(snid);
        string buildNumber = net.fendenor.gaminglib.build.BuildInfo.BuildNumber;
        this.LogVisit(true, buildNumber);
        this.LogOSLanguage(timestampUtc, true);
        this.LogDemographic(timestampUtc, true);
        this.LogSku(true);
        this.LogNotifications(timestampUtc, true);
        this.LogAssociate();
        this.mHooks.RaiseUserAuthenticated(snid);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Writes the flag without saving. The next Preferences.Save persists it.
    /// </summary>
    private void MarkInstallLogged()
    {
      this.mSharedState.Preferences.SetInt(this.PrefsInstallKey, 1);
    }

    /// <summary>
    /// Sends the install event unless the install flag is set. The flag is set only when the facade
    /// invokes the callback, so if the callback never runs, the next authentication tries again.
    /// </summary>
    private void LogInstalled(Snid snid)
    {
      int installLogged = this.mSharedState.Preferences.GetInt(this.PrefsInstallKey);
      if (installLogged != 0)
        return;
      int installTime = this.mSharedState.Preferences.GetInt(this.PrefsInstallTimeKey);
      Action cb = (Action) (() => this.MarkInstallLogged());
      // A stored install time of 0 means none was recorded, so the overload without a date is
      // used.
      if (installTime == 0)
      {
        this.mSharedState.TrackServiceFacade.LogInstall(snid.ToString(), cb);
      }
      else
      {
        DateTime utcDateTime = AnalyticsService.TimestampToDateTimeUtc(installTime);
        this.mSharedState.TrackServiceFacade.LogInstall(snid.ToString(), utcDateTime, cb);
      }
    }

    /// <summary>
    /// Logs the OS locale at most once per BetweenLanguageLogTimeSpan unless forced. For example,
    /// if it was last logged at timestamp 1000 with a one-day span of 86400 s, the next unforced
    /// log happens at 87400 or later.
    /// </summary>
    private void LogOSLanguage(int nowTimeStamp, bool force = false)
    {
      int lastLogged = this.mSharedState.Preferences.GetInt(this.PrefsLanguageKey);
      // The non-short-circuit | evaluates both sides, and force overrides the throttle. A missing
      // key reads as 0, so the first check passes.
      if (lastLogged + (int) this.mSharedState.Settings.BetweenLanguageLogTimeSpan.TotalSeconds <= nowTimeStamp | force)
      {
        Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "os_locale", (string) null, (string) null, (string) null, (string) null);
        this.mSharedState.TrackServiceFacade.LogLanguage(this.GetOSLocale(), false, taxonomy, (Action) (() => this.mSharedState.Preferences.SetInt(this.PrefsLanguageKey, nowTimeStamp)));
      }
    }

    /// <summary>
    /// Same throttle as LogOSLanguage, using the demographic key and span. The timestamp is stored
    /// only from the completion callback.
    /// </summary>
    private void LogDemographic(int nowTimeStamp, bool force = false)
    {
      Demographic demographic = this.mSharedState.Settings.Demographic;
      int lastLogged = this.mSharedState.Preferences.GetInt(this.PrefsDemographicKey);
      if (lastLogged + (int) this.mSharedState.Settings.BetweenDemographicLogTimeSpan.TotalSeconds <= nowTimeStamp | force)
        this.mSharedState.TrackServiceFacade.LogDemographic(demographic, (Action) (() => this.mSharedState.Preferences.SetInt(this.PrefsDemographicKey, nowTimeStamp)));
    }

    /// <summary>
    /// Logs whether remote notifications are enabled and whether notifications are displayed, at
    /// most once per BetweenNotificationLogTimeSpan unless forced.
    /// </summary>
    private void LogNotifications(int nowTimeStamp, bool force = false)
    {
      int lastLogged = this.mSharedState.Preferences.GetInt(this.PrefsNotificationKey);
      if (lastLogged + (int) this.mSharedState.Settings.BetweenNotificationLogTimeSpan.TotalSeconds > nowTimeStamp && !force)
        return;
      TriState areRemoteNotificationsEnabled = Wellezo.Core.Platform.DeviceInfo.AreRemoteNotificationsEnabled;
      TriState notificationsDisplayed = Wellezo.Core.Platform.DeviceInfo.AreNotificationsDisplayed;
      string origin = "unknown";
      // Any TriState value other than True or False keeps "unknown".
      switch (areRemoteNotificationsEnabled)
      {
        case TriState.True:
          origin = "enabled";
          break;
        case TriState.False:
          origin = "disabled";
          break;
      }
      string disposition = "unknown";
      // Maps in the opposite order to origin: False gives "hidden" and True gives "displayed".
      switch (notificationsDisplayed)
      {
        case TriState.False:
          disposition = "hidden";
          break;
        case TriState.True:
          disposition = "displayed";
          break;
      }
      Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "game", "push_notif", "all", origin, disposition);
      this.mSharedState.TrackServiceFacade.LogCount("notification", 1, taxonomy, this.mSharedState.SessionId, (Action) (() => this.mSharedState.Preferences.SetInt(this.PrefsNotificationKey, nowTimeStamp)));
    }

    /// <summary>
    /// Throttled in memory rather than in preferences, so each new process logs on its first call.
    /// It reports whether interactive mode has ever started.
    /// </summary>
    private void LogVisit(bool force = false, string appVersion = "")
    {
      DateTime utcNow = this.mSharedState.UtcNow;
      // Force overrides the interval. Because of the non-short-circuit |, the time check is still
      // evaluated.
      if (!(this.mLastDAUTimeUtc.Add(this.mSharedState.Settings.BetweenVisitLogTimeSpan) <= utcNow | force))
        return;
      this.mSharedState.TrackServiceFacade.LogVisit(string.Empty, this.mAfterStartInteractive, (Action) null, new DateTime?(), appVersion);
      this.mLastDAUTimeUtc = utcNow;
    }

    /// <summary>
    /// Logs app version, OS, device model, carrier and connection type as one "sku" count. Unforced
    /// calls do nothing once it has been logged.
    /// </summary>
    private void LogSku(bool force = false)
    {
      if (this.mSkuLogged && !force)
        return;
      string appVersion = this.mSharedState.Settings.AppVersion;
      string operatingSystem = Wellezo.Core.Platform.DeviceInfo.OperatingSystem;
      string cachedDeviceModel = this.mSharedState.CachedDeviceModel;
      string cachedCarrierName = this.mSharedState.CachedCarrierName;
      string connectionType = Wellezo.Core.Platform.DeviceInfo.ConnectionType;
      Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, appVersion, operatingSystem, cachedDeviceModel, cachedCarrierName, connectionType);
      this.mSharedState.TrackServiceFacade.LogCount("sku", 1, taxonomy, this.mSharedState.SessionId, (Action) null);
      this.mSkuLogged = true;
    }

    /// <summary>
    /// Sends device identifiers, the screen size and dpi, and the device name.
    /// </summary>
    private void LogAssociate()
    {
      this.LogDeviceIdentifiers(this.mSharedState.Settings.Environment.ToString());
      int screenWidth = Wellezo.Core.Platform.DeviceInfo.ScreenWidth;
      int screenHeight = Wellezo.Core.Platform.DeviceInfo.ScreenHeight;
      int dpi = (int) Wellezo.Core.Platform.DeviceInfo.ScreenDpi;
      string dpiText = dpi.ToString();
      // Width and height are joined with '*'. For example, 1080 and 1920 give "1080*1920".
      string resolution = screenWidth.ToString() + "*" + screenHeight.ToString();
      Taxonomy taxonomy1 = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, (string) null, (string) null, resolution, dpiText, (string) null);
      this.mSharedState.TrackServiceFacade.LogAssociate("screen_details", string.Empty, taxonomy1, (Action) null);
      string deviceName = Wellezo.Core.Platform.DeviceInfo.DeviceName;
      Taxonomy taxonomy2 = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, (string) null, (string) null, (string) null, (string) null, deviceName);
      this.mSharedState.TrackServiceFacade.LogCount("device_name", 1, taxonomy2, this.mSharedState.SessionId, (Action) null);
    }

    /// <summary>
    /// Both identifiers carry the same ad-tracking flag and environment name.
    /// </summary>
    private void LogDeviceIdentifiers(string environment)
    {
      string limitAdTracking = this.IsAdTrackingLimited();
      string androidId = Wellezo.Core.Platform.DeviceInfo.AndroidId;
      this.LogDeviceIdentifier("Android_id", androidId, limitAdTracking, environment);
      string googleAdvertisingId = Wellezo.Core.Platform.DeviceInfo.GoogleAdvertisingId;
      this.LogDeviceIdentifier("Google_aid", googleAdvertisingId, limitAdTracking, environment);
    }

    /// <summary>
    /// Inverts the platform flag into a "limited" answer: tracking enabled gives "false", disabled
    /// gives "true", and any other value gives "unknown".
    /// </summary>
    private string IsAdTrackingLimited()
    {
      string str = "unknown";
      switch (Wellezo.Core.Platform.DeviceInfo.IsAdTrackingEnabled)
      {
        case TriState.True:
          str = "false";
          break;
        case TriState.False:
          str = "true";
          break;
      }
      return str;
    }

    /// <summary>
    /// Sends one device identifier as a "unique_device_identifier" associate record. The taxonomy
    /// holds the ad-tracking flag, the client version, the environment, the identifier category and
    /// "Client".
    /// </summary>
    private void LogDeviceIdentifier(string deviceIdCategory, string deviceId, string limitAdTracking, string environment)
    {
      string connection = "Client";
      Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, limitAdTracking, "0.9.20", environment, deviceIdCategory, connection);
      this.mSharedState.TrackServiceFacade.LogAssociate("unique_device_identifier", deviceId, taxonomy, (Action) null);
    }

    private string GetOSLocale()
    {
      return Wellezo.Core.Platform.DeviceInfo.LocaleCode;
    }

    /// <summary>
    /// Accepts a two- or three-letter language, a dash and a two-letter region, optionally followed
    /// by a dash and a 3 to 8 character suffix. For example, "en-US" and "es-419-x" style lengths
    /// pass, while "english" fails.
    /// </summary>
    private bool CheckLocale(string locale)
    {
      // A string with no dash fails.
      int dashIndex = locale.IndexOf('-');
      if (dashIndex < 0)
        return false;
      if (dashIndex != 2 && dashIndex != 3)
        return false;
      // Index just past the two region characters. For "en-US" this is 5, which equals the length,
      // so the string is accepted.
      int regionEnd = dashIndex + 3;
      if (locale.Length == regionEnd)
        return true;
      // A suffix must be a dash plus 3 to 8 characters. For "en-US-POSIX" the length is 11, which
      // lies within 9 to 14, and index 5 is '-'.
      if (locale.Length < regionEnd + 1 + 3 || locale.Length > regionEnd + 1 + 8)
        return false;
      return locale[regionEnd] == '-';
    }

    /// <summary>
    /// Logs the in-game language when the sampler allows it. The hook and heartbeat still run when
    /// sampling skips the log.
    /// </summary>
    public override bool OnSetGameLanguage(string inGameLocale)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnSetGameLanguage()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnSetGameLanguage"), (string) null, new object[0]) & Preconditions.False(string.IsNullOrEmpty(inGameLocale), "OnSetGameLanguage() has been called with an empty or null inGameLocale.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        if (this.mSampler.ShouldTrackGameLanguage())
        {
          Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "game_locale", (string) null, (string) null, (string) null, (string) null);
          this.mSharedState.TrackServiceFacade.LogLanguage(inGameLocale, true, taxonomy, (Action) null);
        }
        this.mHooks.RaiseSetGameLanguage(inGameLocale);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Enters interactive mode. If a load was being timed, it reports the accumulated load time
    /// under its category and stops timing, then marks the session active on the first ever
    /// interactive start.
    /// </summary>
    public override bool OnStartInteractive(string userData)
    {
      // A repeated start while already interactive is refused unless the last state change was a
      // resume.
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnStartInteractive()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnStartInteractive"), (string) null, new object[0])) || this.mIsAppInteractive && this.mLastState != AnalyticsService.GameState.ResumedApp)
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        this.mSharedState.CurrentUserData = userData;
        // Example: a cold boot seeded with 2.0 s plus 3.4 s measured gives 5.4 s. The log facade
        // receives 5.4, and the count path rounds it to 5.
        if (this.mLoadType != AnalyticsService.LoadType.None)
        {
          this.mLoadTimeAccumulatedInSeconds += this.mSharedState.UtcNow.Subtract(this.mLastStartLoadTimeUtc).TotalSeconds;
          string category = string.Empty;
          switch (this.mLoadType)
          {
            case AnalyticsService.LoadType.ColdBoot:
              category = "cold_boot";
              break;
            case AnalyticsService.LoadType.AfterResume:
              category = "after_resume";
              break;
            case AnalyticsService.LoadType.AfterStopInteractive:
              category = "phase_transition";
              break;
          }
          // When a log service facade is present it takes the exact double. Otherwise the value
          // goes out as a rounded "performance" count tagged with the category and app version.
          if (this.mSharedState.LogServiceFacade != null)
          {
            double loadTimeAccumulatedInSeconds = this.mLoadTimeAccumulatedInSeconds;
            LogLoadTimeBuilder logLoadTimeBuilder = new LogLoadTimeBuilder();
            this.mSharedState.FillBuilder((LogBuilderBase) logLoadTimeBuilder);
            logLoadTimeBuilder.Category = category;
            logLoadTimeBuilder.LoadTime = loadTimeAccumulatedInSeconds;
            this.mSharedState.LogServiceFacade.LogLoadTime(logLoadTimeBuilder);
          }
          else
          {
            string appVersion = this.mSharedState.Settings.AppVersion;
            int loadTimeInSeconds = (int) Math.Round(this.mLoadTimeAccumulatedInSeconds);
            Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "load_time", "load_screen", "total_time", category, appVersion);
            this.mSharedState.TrackServiceFacade.LogCount("performance", loadTimeInSeconds, taxonomy, userData, (Action) null);
          }
          // Returns load tracking to its idle state. Pause and stop-interactive check None before
          // they start a new timing.
          this.mLoadTimeAccumulatedInSeconds = -1.0;
          this.mLoadType = AnalyticsService.LoadType.None;
        }
        this.ChangeState(AnalyticsService.GameState.StartedInteractive);
        // mAfterStartInteractive is never cleared, so this active time is set only on the first
        // interactive start for the life of this instance. Session rolls set mActiveSessionUtc
        // themselves.
        if (!this.mAfterStartInteractive)
          this.mActiveSessionUtc = this.mSharedState.UtcNow;
        this.mAfterStartInteractive = true;
        this.mIsAppInteractive = true;
        string buildNumber = net.fendenor.gaminglib.build.BuildInfo.BuildNumber;
        this.LogVisit(false, buildNumber);
        this.mHooks.RaiseStartInteractive(this.mSharedState.CurrentUserData);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Leaves interactive mode and starts a "phase_transition" load timer if none is running. It
    /// requires a matching OnStartInteractive.
    /// </summary>
    public override bool OnStopInteractive()
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnStopInteractive()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnStopInteractive"), (string) null, new object[0]) & Preconditions.True(this.mIsAppInteractive, "OnStopInteractive() has been called, but OnStartInteractive() was not called.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        // A running load, such as a cold boot that never reached interactive, keeps its type and
        // accumulated time.
        if (this.mLoadType == AnalyticsService.LoadType.None)
        {
          this.mLoadTimeAccumulatedInSeconds = 0.0;
          this.mLastStartLoadTimeUtc = this.mSharedState.UtcNow;
          this.mLoadType = AnalyticsService.LoadType.AfterStopInteractive;
        }
        this.ChangeState(AnalyticsService.GameState.StoppedInteractive);
        this.mIsAppInteractive = false;
        this.mHooks.RaiseStopInteractive();
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// The stored time feeds the inactivity check in InternalOnAppResumed.
    /// </summary>
    private void ChangeState(AnalyticsService.GameState state)
    {
      this.mLastState = state;
      this.mLastStateTimeUtc = this.mSharedState.UtcNow;
    }

    /// <summary>
    /// Runs after nearly every event. If the stored potential end is older than
    /// AutoSaveEndSessionAfterTimeSpan, it rewrites it without saving, then lets telemetry tick.
    /// Only the public OnHeartBeat passes true to raise the hook.
    /// </summary>
    internal bool InternalHeartBeat(bool raiseEvent)
    {
      if (!Preconditions.True(this.mSharedState.HasStarted, "mSharedState.HasStarted", new object[0]))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        int previousEnd = this.mSharedState.Preferences.GetInt(this.PrefsPreviousEndUtcTimestampKey);
        DateTime utcNow = this.mSharedState.UtcNow;
        // Compares in whole Unix seconds. For example, with a stored end of 5000 and a 60 s span,
        // the end is rewritten once now reaches 5060.
        if ((double) previousEnd + this.mSharedState.Settings.AutoSaveEndSessionAfterTimeSpan.TotalSeconds <= (double) AnalyticsService.DateTimeToTimestampUtc(utcNow))
          this.RecordPotentialEndOfSession(false);
        this.mTelemetry.OnHeartBeat();
        if (raiseEvent)
          this.mHooks.RaiseHeartBeat();
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Adds one frame time to the histogram for (phase, userData). Once the current interval has
    /// elapsed, it sends statistics for all histograms and lengthens the next interval.
    /// </summary>
    internal bool InternalDoTrackFrameTime(GamePhase phase, string userData, double frameTimeInMs)
    {
      // MaxFrameTimeStored sets the number of 1 ms buckets. Negative values and negative frame
      // times are rejected.
      if (!(Preconditions.True(this.mSharedState.HasStarted, "mSharedState.HasStarted", new object[0]) & Preconditions.False(this.mSharedState.Settings.MaxFrameTimeStored < 0, "mSharedState.Settings.MaxFrameTimeStored", new object[0]) & Preconditions.False(frameTimeInMs < 0.0, "Passed frame time is negative.", new object[0])))
        return false;
      // Zero disables frame tracking. The call still returns true, but no hook or heartbeat runs.
      if (this.mSharedState.Settings.MaxFrameTimeStored == 0)
        return true;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        this.mSharedState.CurrentUserData = userData;
        // Sampling skips only the recording. The hook and heartbeat below still run.
        if (this.mSampler.ShouldTrackFrameTime(phase, this.mSharedState.CurrentUserData))
        {
          AnalyticsService.FrameKey key = new AnalyticsService.FrameKey(phase, userData);
          AnalyticsService.FrameData frameData;
          if (!this.TotalFrameTimes.TryGetValue(key, out frameData))
          {
            frameData = new AnalyticsService.FrameData(this.mSharedState.Settings.MaxFrameTimeStored);
            this.TotalFrameTimes.Add(key, frameData);
          }
          // Bucket index is the frame time rounded up, so 20.2 ms goes to bucket 21.
          int index = (int) Math.Ceiling(frameTimeInMs);
          // Frames just under a target rate go in the bucket below. For example, 16.5 ms rounds up
          // to 17, which equals FrameTime60C, and 16.5 < 16.67, so it lands in bucket 16. A frame
          // of 16.8 ms stays in 17. The same applies at 34 and 67.
          if (index == this.FrameTime60C && frameTimeInMs < FrameTime60)
            --index;
          else if (index == this.FrameTime30C && frameTimeInMs < FrameTime30)
            --index;
          else if (index == this.FrameTime15C && frameTimeInMs < FrameTime15)
            --index;
          // Frames longer than the array go in the last bucket, so that bucket means "this long or
          // more".
          if (index >= frameData.Buckets.Length)
            index = frameData.Buckets.Length - 1;
          // A bucket that is about to overflow triggers a halving of every bucket, which keeps the
          // proportions roughly unchanged. For example, counts of 65535 and 1000 become 32767 and
          // 500 before the increment.
          if ((int) frameData.Buckets[index] == (int) ushort.MaxValue)
          {
            for (int index2 = 0; index2 < frameData.Buckets.Length; ++index2)
              frameData.Buckets[index2] >>= 1;
          }
          ++frameData.Buckets[index];
          // MaxFrameTime keeps the exact peak, even when the frame was clamped into the last
          // bucket.
          if (frameTimeInMs > (double) frameData.MaxFrameTime)
            frameData.MaxFrameTime = (float) frameTimeInMs;
          // The running average covers every recorded frame across all keys since the last send.
          ++this.mNumberOfPerfSamples;
          this.mAccumulatedFrameTime += frameTimeInMs;
          double averageFrameTime = this.mAccumulatedFrameTime / (double) this.mNumberOfPerfSamples;
          // An average at or above LowFrameRateInMs, which means a slow frame rate, selects the
          // low-frame-rate interval. Otherwise the high-frame-rate interval is used.
          TimeSpan ts = averageFrameTime >= (double) this.mSharedState.Settings.LowFrameRateInMs ? this.mSharedState.Settings.SendFpsToBackendForLowFrameRatesTimeSpan : this.mSharedState.Settings.SendFpsToBackendForHighFrameRatesTimeSpan;
          // Interval is the base span times the limiter. For example, a 30 s span with a limiter
          // of 4 waits 120 s.
          TimeSpan timeSpan = TimeSpan.FromTicks((long) ((float) ts.Ticks * this.CurrentFrameRateLimiter));
          if (this.mLastTimeSentFpsUtc.Add(timeSpan) <= this.mSharedState.UtcNow)
          {
            this.CalculateFrameTimesAndSend();
            // Each send lengthens the next interval. OnAppStarted resets the limiter to 1.
            this.CurrentFrameRateLimiter *= this.mSharedState.Settings.FrameRateLimiterMultiplier;
            this.mLastTimeSentFpsUtc = this.mSharedState.UtcNow;
          }
        }
        this.mHooks.RaiseTrackFrameTime(phase, this.mSharedState.CurrentUserData, frameTimeInMs);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Uses the phase and user data currently held in shared state.
    /// </summary>
    internal bool InternalDoTrackFrameTime(double frameTimeInMs)
    {
      return this.InternalDoTrackFrameTime(this.mSharedState.CurrentGamePhase, this.mSharedState.CurrentUserData, frameTimeInMs);
    }

    /// <summary>
    /// Sends and clears every histogram. Keys stay in TotalFrameTimes, so empty ones are skipped on
    /// later sends.
    /// </summary>
    private void CalculateFrameTimesAndSend()
    {
      foreach (KeyValuePair<AnalyticsService.FrameKey, AnalyticsService.FrameData> totalFrameTime in this.TotalFrameTimes)
        this.CalculateFrameTimesAndSend(totalFrameTime.Key, totalFrameTime.Value);
      // Restarts the running average that chooses the send interval.
      this.mNumberOfPerfSamples = 0;
      this.mAccumulatedFrameTime = 0.0;
    }

    /// <summary>
    /// Derives the average, p50, p90, p95 and p99 bucket indexes and the rounded peak from one
    /// histogram, sends six records, then zeroes the histogram.
    /// </summary>
    private void CalculateFrameTimesAndSend(AnalyticsService.FrameKey frameKey, AnalyticsService.FrameData frameData)
    {
      int totalSamples = 0;
      int weightedSum = 0;
      for (int index = 0; index < frameData.Buckets.Length; ++index)
      {
        int bucketCount = (int) frameData.Buckets[index];
        totalSamples += bucketCount;
        weightedSum += index * bucketCount;
      }
      // An empty histogram sends nothing and is not reset.
      if (totalSamples == 0)
        return;
      // Thresholds are 1-based ranks with integer division. For 10 samples: p50=5, and p90, p95
      // and p99 are all 9.
      int p50Threshold = totalSamples / 2;
      int p90Threshold = totalSamples * 9 / 10;
      int p95Threshold = totalSamples * 95 / 100;
      int p99Threshold = totalSamples * 99 / 100;
      // Cumulative starts at 1, so a bucket matches when the rank falls in the range it covers.
      // Example: buckets 16:5, 17:3, 33:2 (10 samples). Bucket 16 covers ranks 1 to 5, so p50 is
      // 16. Bucket 33 covers 9 to 10, so p90, p95 and p99 are 33.
      int cumulative = 1;
      int p50 = -1;
      int p90 = -1;
      int p95 = -1;
      int p99 = -1;
      // With one sample every threshold is 0, which is below the starting cumulative of 1. The
      // single non-empty bucket is therefore found directly.
      if (totalSamples != 1)
      {
        for (int index = 0; index < frameData.Buckets.Length; ++index)
        {
          int nextCumulative = cumulative + (int) frameData.Buckets[index];
          if (p50 == -1 && (cumulative <= p50Threshold && p50Threshold < nextCumulative))
            p50 = index;
          if (p90 == -1 && (cumulative <= p90Threshold && p90Threshold < nextCumulative))
            p90 = index;
          if (p95 == -1 && (cumulative <= p95Threshold && p95Threshold < nextCumulative))
            p95 = index;
          if (p99 == -1 && (cumulative <= p99Threshold && p99Threshold < nextCumulative))
            p99 = index;
          cumulative = nextCumulative;
        }
      }
      else
      {
        for (int index = 0; index < frameData.Buckets.Length; ++index)
        {
          if ((int) frameData.Buckets[index] != 0)
          {
            p99 = p95 = p90 = p50 = index;
            break;
          }
        }
      }
      // Integer mean of the bucket indexes. In the example above, (16·5 + 17·3 + 33·2) / 10 = 197
      // / 10 = 19.
      int average = weightedSum / totalSamples;
      GamePhase phase = frameKey.Phase;
      string userData = frameKey.UserData;
      // Peak rounded half up. For example, 33.6 ms becomes 34.
      int maxFrameTime = (int) ((double) frameData.MaxFrameTime + 0.5);
      // With a log service facade, one builder is reused for the six records inside a batch.
      // Otherwise six "performance" counts are sent, each carrying the sample count as text.
      if (this.mSharedState.LogServiceFacade != null)
      {
        LogPerformanceBuilder performanceBuilder = new LogPerformanceBuilder();
        this.mSharedState.FillBuilder((LogBuilderBase) performanceBuilder, phase, userData);
        performanceBuilder.NumberOfSamples = totalSamples;
        this.mSharedState.LogServiceFacade.StartBatch();
        performanceBuilder.Category = "fps_average";
        performanceBuilder.FrameTime = average;
        this.mSharedState.LogServiceFacade.LogPerformance(performanceBuilder);
        performanceBuilder.Category = "fps_p50";
        performanceBuilder.FrameTime = p50;
        this.mSharedState.LogServiceFacade.LogPerformance(performanceBuilder);
        performanceBuilder.Category = "fps_p90";
        performanceBuilder.FrameTime = p90;
        this.mSharedState.LogServiceFacade.LogPerformance(performanceBuilder);
        performanceBuilder.Category = "fps_p95";
        performanceBuilder.FrameTime = p95;
        this.mSharedState.LogServiceFacade.LogPerformance(performanceBuilder);
        performanceBuilder.Category = "fps_p99";
        performanceBuilder.FrameTime = p99;
        this.mSharedState.LogServiceFacade.LogPerformance(performanceBuilder);
        performanceBuilder.Category = "fps_p100";
        performanceBuilder.FrameTime = maxFrameTime;
        this.mSharedState.LogServiceFacade.LogPerformance(performanceBuilder);
        this.mSharedState.LogServiceFacade.EndBatch();
      }
      else
      {
        string taxFiveCell = StringUtil.ToStringInvariant((object) totalSamples);
        string gamePhase = this.mSharedState.GetCurrentGamePhase(phase, userData);
        Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "fps", gamePhase, "average", taxFiveCell, (string) null);
        this.mSharedState.TrackServiceFacade.LogCount("performance", average, taxonomy, this.mSharedState.SessionId, (Action) null);
        taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "fps_p50", gamePhase, "p50", taxFiveCell, (string) null);
        this.mSharedState.TrackServiceFacade.LogCount("performance", p50, taxonomy, this.mSharedState.SessionId, (Action) null);
        taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "fps_p90", gamePhase, "p90", taxFiveCell, (string) null);
        this.mSharedState.TrackServiceFacade.LogCount("performance", p90, taxonomy, this.mSharedState.SessionId, (Action) null);
        taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "fps_p95", gamePhase, "p95", taxFiveCell, (string) null);
        this.mSharedState.TrackServiceFacade.LogCount("performance", p95, taxonomy, this.mSharedState.SessionId, (Action) null);
        taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "fps_p99", gamePhase, "p99", taxFiveCell, (string) null);
        this.mSharedState.TrackServiceFacade.LogCount("performance", p99, taxonomy, this.mSharedState.SessionId, (Action) null);
        taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "fps_p100", gamePhase, "p100", taxFiveCell, (string) null);
        this.mSharedState.TrackServiceFacade.LogCount("performance", maxFrameTime, taxonomy, this.mSharedState.SessionId, (Action) null);
      }
      // Reset after sending, so each send covers only frames recorded since the previous one.
      for (int index = 0; index < frameData.Buckets.Length; ++index)
        frameData.Buckets[index] = (ushort) 0;
      frameData.MaxFrameTime = 0.0f;
    }

    /// <summary>
    /// Checks a currency code against a fixed set. Empty input fails without building the set.
    /// </summary>
    private bool CheckCurrency(string currency)
    {
      if (string.IsNullOrEmpty(currency))
        return false;
      if (this.IsoCurrencies != null)
        return this.IsoCurrencies.Contains(currency);
      // Three-letter codes, each followed by one space. The loop below relies on that 4-character
      // stride and the trailing space.
      string str = "AED AFN ALL AMD ANG AOA ARS AUD AWG AZN BAM BBD BDT BGN BHD BIF BMD BND BOB BOV BRL BSD BTN BWP BYR BZD CAD CDF CHE CHF CHW CLF CLP CNY COP COU CRC CUC CUP CVE CZK DJF DKK DOP DZD EGP ERN ETB EUR FJD FKP GBP GEL GHS GIP GMD GNF GTQ GYD HKD HNL HRK HTG HUF IDR ILS INR IQD IRR ISK JMD JOD JPY KES KGS KHR KMF KPW KRW KWD KYD KZT LAK LBP LKR LRD LSL LYD MAD MDL MGA MKD MMK MNT MOP MRO MUR MVR MWK MXN MXV MYR MZN NAD NGN NIO NOK NPR NZD OMR PAB PEN PGK PHP PKR PLN PYG QAR RON RSD RUB RWF SAR SBD SCR SDG SEK SGD SHP SLL SOS SRD SSP STD SYP SZL THB TJS TMT TND TOP TRY TTD TWD TZS UAH UGX USD USN USS UYI UYU UZS VEF VND VUV WST XAF XAG XAU XBA XBB XBC XBD XCD XDR XFU XOF XPD XPF XPT XSU XTS XUA XXX YER ZAR ZMW CNH CNT GGP JEP IMP KID SLS PRB TVD BTC XBT ";
      this.IsoCurrencies = new HashSet<string>();
      int length = str.Length;
      System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(3);
      // Takes three characters at every fourth position. For example, start 0 gives the first code
      // and start 4 gives the second.
      for (int startIndex = 0; startIndex < length; startIndex += 4)
      {
        stringBuilder.Length = 0;
        stringBuilder.Append(str, startIndex, 3);
        this.IsoCurrencies.Add(stringBuilder.ToString());
      }
      return this.IsoCurrencies.Contains(currency);
    }

    /// <summary>
    /// Passes the local price as the USD price.
    /// </summary>
    [Obsolete("Please use the overload that takes the priceInUSD. You can get this value from SuccessfulPurchaseEventArgs.PriceInUSD")]
    public override bool OnSuccessfulPurchase(TransactionInfo transactionInfo, string localCurrency, double priceInLocalCurrency, string gameCurrency, double amountOfGameCurrencyPurchased)
    {
      return this.OnSuccessfulPurchase(transactionInfo, localCurrency, priceInLocalCurrency, gameCurrency, amountOfGameCurrencyPurchased, priceInLocalCurrency);
    }

    /// <summary>
    /// Validates the purchase, then logs a payment. priceInUSD is checked and forwarded only to the
    /// hook, while LogPayment receives the transaction id, game currency and amount, and the local
    /// currency and price.
    /// </summary>
    public override bool OnSuccessfulPurchase(TransactionInfo transactionInfo, string localCurrency, double priceInLocalCurrency, string gameCurrency, double amountOfGameCurrencyPurchased, double priceInUSD)
    {
      // The non-short-circuit & chain evaluates every check, including CheckCurrency, so the
      // currency set is built even when an earlier check fails.
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnSuccessfulPurchase()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnSuccessfulPurchase"), (string) null, new object[0]) & Preconditions.False(transactionInfo == null || string.IsNullOrEmpty(transactionInfo.TransactionId), "Transaction info or transaction Id has not been set during OnSuccessfulPurchase() call.", new object[0]) & Preconditions.True(this.CheckCurrency(localCurrency), "Currency '{0}' is not correct during OnSuccessfulPurchase() call.", new object[1]
      {
        (object) localCurrency
      }) & Preconditions.False(priceInLocalCurrency <= 0.0, "Local currency price '{0}' must be strictly positive.", new object[1]
      {
        (object) priceInLocalCurrency
      }) & Preconditions.False(string.IsNullOrEmpty(gameCurrency), "Game currency has not been set during OnSuccessfulPurchase() call.", new object[0]) & Preconditions.False(amountOfGameCurrencyPurchased <= 0.0, "Amount of game currency '{0}' must be strictly positive.", new object[1]
      {
        (object) amountOfGameCurrencyPurchased
      }) & Preconditions.False(priceInUSD <= 0.0, "Product price '{0}' must be strictly positive.", new object[1]
      {
        (object) priceInUSD
      })))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        this.mSharedState.TrackServiceFacade.LogPayment(transactionInfo.TransactionId, gameCurrency, amountOfGameCurrencyPurchased, localCurrency, priceInLocalCurrency, (Action) null);
        this.mHooks.RaiseSuccessfulPurchase(transactionInfo, localCurrency, priceInLocalCurrency, gameCurrency, amountOfGameCurrencyPurchased, priceInUSD);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Closes the current session (cold_close) and opens a new one with the given offline flag. It
    /// requires a prior OnUserAuthenticated.
    /// </summary>
    public override bool OnRenewSession(bool isOffline)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnRenewSession()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnRenewSession"), (string) null, new object[0]) & Preconditions.False(!this.mAuthenticatedSnid.HasValue, "OnRenewSession() has been called without calling OnUserAuthenticated() first.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        DateTime utcNow = this.mSharedState.UtcNow;
        this.mPotentialEndSessionUtc = utcNow;
        this.TrackSessionEnd(true, this.mStartSessionUtc, this.mActiveSessionUtc, this.mPotentialEndSessionUtc, this.mSharedState.SessionId);
        this.mStartSessionUtc = utcNow;
        // Set between the two logs, so the closing session is reported with the old online flag
        // and the new session with the new one.
        this.mSharedState.IsOffline = isOffline;
        this.TrackSessionStart(false, this.mStartSessionUtc);
        this.mActiveSessionUtc = this.mStartSessionUtc;
        this.RecordPotentialEndOfSession(true);
        this.mHooks.RaiseRenewSession(isOffline);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Reports a crash with the seconds since session start. It does not require OnAppStarted, and
    /// the duration is 0 when no session start is known.
    /// </summary>
    public override bool OnCrash(string crashInfo)
    {
      if (!Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnCrash()", new object[0]))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        // Empty crash info is replaced by "None", and the replaced value also reaches the hook.
        if (string.IsNullOrEmpty(crashInfo))
          crashInfo = "None";
        DateTime startSessionUtc = this.mStartSessionUtc;
        DateTime utcNow = this.mSharedState.UtcNow;
        double sessionDuration = 0.0;
        if (startSessionUtc != AnalyticsService.ZeroUtcValue)
          sessionDuration = utcNow.Subtract(startSessionUtc).TotalSeconds;
        if (this.mSharedState.LogServiceFacade != null)
        {
          LogCrashBuilder logCrashBuilder = new LogCrashBuilder();
          this.mSharedState.FillBuilder((LogBuilderBase) logCrashBuilder);
          logCrashBuilder.Category = "crash";
          logCrashBuilder.CrashInfo = crashInfo;
          logCrashBuilder.SessionDuration = sessionDuration;
          this.mSharedState.LogServiceFacade.LogCrash(logCrashBuilder);
        }
        else
        {
          string appVersion = this.mSharedState.Settings.AppVersion;
          Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "error", (string) null, (string) null, (string) null, appVersion);
          this.mSharedState.TrackServiceFacade.LogCount("crash", (int) sessionDuration, taxonomy, crashInfo, (Action) null);
        }
        // Saves a potential end so the next OnAppStarted can close this session with its stored
        // times.
        this.RecordPotentialEndOfSession(true);
        this.mHooks.RaiseCrash(crashInfo);
        // InternalHeartBeat fails when the service has not started, so it is only called once
        // started.
        if (this.mSharedState.HasStarted)
          this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Logs a level reached when the sampler allows. A null or empty level is rejected.
    /// </summary>
    public override bool OnLevelUp(string level)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnLevelUp()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnLevelUp"), (string) null, new object[0]) & Preconditions.False(string.IsNullOrEmpty(level), "OnLevelUp() has been called with an empty or null level.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        if (this.mSampler.ShouldTrackLevelUp())
          this.mSharedState.TrackServiceFacade.LogLevel(level, (Action) null);
        this.mHooks.RaiseLevelUp(level);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    public override bool OnFtueCompleted()
    {
      // Uses short-circuit &&, so CheckStarted is evaluated only when the service is not disposed.
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnFtueCompleted()", new object[0]) && Preconditions.True(this.mSharedState.CheckStarted("OnFtueCompleted"), (string) null, new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        if (this.mSampler.ShouldTrackFtueCompleted())
          this.mSharedState.TrackServiceFacade.LogCount("game_actions", 1, (Taxonomy) null, "FTUEComplete", (Action) null);
        this.mHooks.RaiseFtueCompleted();
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// A null tutorialName is accepted and passed to the sampler and the taxonomy as is.
    /// </summary>
    public override bool OnTutorialCompleted(string tutorialName)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnTutorialCompleted()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnTutorialCompleted"), (string) null, new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        if (this.mSampler.ShouldTrackTutorialCompleted(tutorialName))
        {
          Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, tutorialName, (string) null, (string) null, (string) null, (string) null);
          this.mSharedState.TrackServiceFacade.LogCount("game_actions", 1, taxonomy, "TutorialComplete", (Action) null);
        }
        this.mHooks.RaiseTutorialCompleted(tutorialName);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Logs a "Registration" game action with the snid text as the first taxonomy cell. Sampling
    /// does not apply here.
    /// </summary>
    public override bool OnUserRegistered(Snid snid)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnUserRegistered()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnUserRegistered"), (string) null, new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, snid.ToString(), (string) null, (string) null, (string) null, (string) null);
        this.mSharedState.TrackServiceFacade.LogCount("game_actions", 1, taxonomy, "Registration", (Action) null);
        this.mHooks.RaiseUserRegistered(snid);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Logs a named counter. The first five parameters become taxonomy cells after trimming, and
    /// blank ones become null. Any extra parameters reach only the sampler and the hook.
    /// </summary>
    public override bool Count(string counter, int value, params string[] parameters)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling Count()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("Count"), (string) null, new object[0]) & Preconditions.False(string.IsNullOrEmpty(counter), "Count() has been called with an empty or null counter.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        if (parameters == null)
          parameters = AnalyticsService.NoParameters;
        // Sampling skips only the log. The hook still receives the full parameter array.
        if (this.mSampler.ShouldTrackCount(counter, parameters))
        {
          string safeParameter1 = this.GetSafeParameter(parameters, 0);
          string safeParameter2 = this.GetSafeParameter(parameters, 1);
          string safeParameter3 = this.GetSafeParameter(parameters, 2);
          string safeParameter4 = this.GetSafeParameter(parameters, 3);
          string safeParameter5 = this.GetSafeParameter(parameters, 4);
          Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, safeParameter1, safeParameter2, safeParameter3, safeParameter4, safeParameter5);
          this.mSharedState.TrackServiceFacade.LogCount(counter, value, taxonomy, this.mSharedState.SessionId, (Action) null);
        }
        this.mHooks.RaiseCountPerformed(counter, value, parameters);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Logs a "game_actions" count with the action name in the first cell and the first four
    /// parameters after it. Any further parameters reach only the sampler and the hook.
    /// </summary>
    public override bool OnGameAction(string gameAction, int value, params string[] parameters)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnGameAction()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnGameAction"), (string) null, new object[0]) & Preconditions.False(string.IsNullOrEmpty(gameAction), "OnGameAction() has been called with an empty or null gameAction.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        if (parameters == null)
          parameters = AnalyticsService.NoParameters;
        if (this.mSampler.ShouldTrackGameAction(gameAction, parameters))
        {
          string taxFiveCell = gameAction;
          string safeParameter1 = this.GetSafeParameter(parameters, 0);
          string safeParameter2 = this.GetSafeParameter(parameters, 1);
          string safeParameter3 = this.GetSafeParameter(parameters, 2);
          string safeParameter4 = this.GetSafeParameter(parameters, 3);
          Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, taxFiveCell, safeParameter1, safeParameter2, safeParameter3, safeParameter4);
          this.mSharedState.TrackServiceFacade.LogCount("game_actions", value, taxonomy, this.mSharedState.SessionId, (Action) null);
        }
        this.mHooks.RaiseGameAction(gameAction, value, parameters);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Returns the trimmed element at index, or null when the array is null, the index is past its
    /// end, or the element is null or only whitespace.
    /// </summary>
    private string GetSafeParameter(string[] parameters, int index)
    {
      if (parameters != null && index < parameters.Length)
      {
        string str = parameters[index];
        if (str != null)
        {
          string trimmed = str.Trim();
          if (trimmed != string.Empty)
            return trimmed;
        }
      }
      return (string) null;
    }

    /// <summary>
    /// Splits a '/' path into up to four trimmed levels and ignores any deeper ones. The first
    /// level is required. For example, "shop/gems/bundle" gives kingdom shop, phylum gems, clazz
    /// bundle and family null.
    /// </summary>
    private bool RetrieveCategories(string categoryPath, out string kingdom, out string phylum, out string clazz, out string family)
    {
      kingdom = null;
      phylum = null;
      clazz = null;
      family = null;
      // Backslashes are rejected outright rather than treated as separators.
      if (!Preconditions.False(string.IsNullOrEmpty(categoryPath), "Non empty category should be provided.", new object[0]) || !Preconditions.False(categoryPath.IndexOf('\\') >= 0, "Category should be using '/' and not '\\'."))
        return false;
      string[] strArray = categoryPath.Split(AnalyticsService.SlashArray);
      kingdom = this.GetSafeParameter(strArray, 0);
      // A path such as " /gems" splits into a blank first segment, which becomes null and fails
      // here.
      if (!Preconditions.False(kingdom == null, "Non empty top category should be provided.", new object[0]))
        return false;
      phylum = this.GetSafeParameter(strArray, 1);
      clazz = this.GetSafeParameter(strArray, 2);
      family = this.GetSafeParameter(strArray, 3);
      return true;
    }

    /// <summary>
    /// Joins template and id with '|' in the fourth cell. For example, "daily" and "42" give
    /// "daily|42".
    /// </summary>
    private Taxonomy GetLocalNotificationTaxonomy(string templateName, string notificationId)
    {
      string taxFiveCell = templateName + "|" + notificationId;
      Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "game_client", (string) null, (string) null, taxFiveCell, (string) null);
      return taxonomy;
    }

    /// <summary>
    /// Logs a scheduled local notification with its delivery time, which must be UTC and later than
    /// now.
    /// </summary>
    public override bool OnLocalNotificationScheduled(string templateName, string notificationId, DateTime utcDeliveryTime)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnLocalNotificationScheduled()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnLocalNotificationScheduled"), (string) null, new object[0]) & Preconditions.False(string.IsNullOrEmpty(templateName) || string.IsNullOrEmpty(notificationId), "OnLocalNotificationScheduled() has been called with an empty or null templateName or notificationId.", new object[0]) & Preconditions.False(utcDeliveryTime <= this.mSharedState.UtcNow || utcDeliveryTime.Kind != DateTimeKind.Utc, "OnLocalNotificationScheduled() has been called with a deliveryTime not in the future or not UTC.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        if (this.mSampler.ShouldTrackLocalNotification(templateName))
        {
          Taxonomy notificationTaxonomy = this.GetLocalNotificationTaxonomy(templateName, notificationId);
          this.mSharedState.TrackServiceFacade.LogMessage("local_notif", "c:scheduled", new DateTime?(utcDeliveryTime), notificationTaxonomy, (Action) null);
        }
        this.mHooks.RaiseLocalNotificationScheduled(templateName, notificationId, utcDeliveryTime);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Logs a canceled local notification without a delivery time.
    /// </summary>
    public override bool OnLocalNotificationCanceled(string templateName, string notificationId)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnLocalNotificationCanceled()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnLocalNotificationCanceled"), (string) null, new object[0]) & Preconditions.False(string.IsNullOrEmpty(templateName) || string.IsNullOrEmpty(notificationId), "OnLocalNotificationCanceled() has been called with an empty or null templateName or notificationId.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        if (this.mSampler.ShouldTrackLocalNotification(templateName))
        {
          Taxonomy notificationTaxonomy = this.GetLocalNotificationTaxonomy(templateName, notificationId);
          this.mSharedState.TrackServiceFacade.LogMessage("local_notif", "d:canceled", new DateTime?(), notificationTaxonomy, (Action) null);
        }
        this.mHooks.RaiseLocalNotificationCanceled(templateName, notificationId);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Logs a click on a local notification through LogMessageClick.
    /// </summary>
    public override bool OnLocalNotificationClicked(string templateName, string notificationId)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnLocalNotificationClicked()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnLocalNotificationClicked"), (string) null, new object[0]) & Preconditions.False(string.IsNullOrEmpty(templateName) || string.IsNullOrEmpty(notificationId), "OnLocalNotificationClicked() has been called with an empty or null templateName or notificationId.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        if (this.mSampler.ShouldTrackLocalNotification(templateName))
        {
          Taxonomy notificationTaxonomy = this.GetLocalNotificationTaxonomy(templateName, notificationId);
          this.mSharedState.TrackServiceFacade.LogMessageClick("local_notif", "click", notificationTaxonomy, (Action) null);
        }
        this.mHooks.RaiseLocalNotificationClicked(templateName, notificationId);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Logs a push-notification click by its send key.
    /// </summary>
    public override bool OnPushNotificationClicked(string sendKey)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnPushNotificationClicked()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnPushNotificationClicked"), (string) null, new object[0]) & Preconditions.False(string.IsNullOrEmpty(sendKey), "OnPushNotificationClicked() has been called with an empty or null sendKey.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        if (this.mSampler.ShouldTrackPushNotification())
          this.mSharedState.TrackServiceFacade.LogMessageClickSendKey(sendKey, "click", (Action) null);
        this.mHooks.RaisePushNotificationClicked(sendKey);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Logs a currency credit or spend. The path "a/b/c/d@feature" gives four category cells plus
    /// the feature. The sign of amount picks credit or spend, and mixed spends split into paid and
    /// free parts.
    /// </summary>
    public override bool OnGameEconomyAction(string currency, string categoryAndFeaturePath, GameEconomy gameEconomy, double amount, double balanceAfter, double? paidAmountIfMixedSpend)
    {
      // A negative balance after the action is rejected.
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnGameEconomyAction()", new object[0]) & Preconditions.True(balanceAfter >= 0.0, "balanceAfter >= 0", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("OnGameEconomyAction"), (string) null, new object[0]) & Preconditions.False(string.IsNullOrEmpty(currency), "Currency can't be null or empty.", new object[0]) & Preconditions.False(string.IsNullOrEmpty(categoryAndFeaturePath), "Category can't be null or empty.", new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        // The trimmed path is also the one given to the sampler and the hook.
        categoryAndFeaturePath = categoryAndFeaturePath.Trim();
        // A path made only of a feature, such as "@spring", has no category and is rejected.
        if (!Preconditions.False(categoryAndFeaturePath.StartsWith("@"), "Category should be set, even if there is an @feature name.", new object[0]))
          return false;
        // For example, "shop/gems@spring" gives ["shop/gems", "spring"], so featureName is
        // "@spring". Two '@' signs give three parts and the path is rejected.
        string[] strArray = categoryAndFeaturePath.Split(AnalyticsService.AtArray);
        int length = strArray.Length;
        if (!Preconditions.False(length > 2, "Category can contain only at most one '@featureName'."))
          return false;
        string featureName = length == 2 ? "@" + strArray[1] : (string) null;
        string categoryPath = strArray[0];
        string kingdom;
        string phylum;
        string clazz;
        string family;
        // Fails when the category part is empty, contains a backslash or has a blank first level.
        if (!Preconditions.True(this.RetrieveCategories(categoryPath, out kingdom, out phylum, out clazz, out family), (string) null, new object[0]))
          return false;
        string taxFiveCell = featureName;
        string gameCurrency = string.Empty;
        double amountOfPaidCurrency = 0.0;
        double amountOfFreeCurrency = 0.0;
        // Example of a mixed spend: amount -100 with paid -30 gives a paid part of -30 and a free
        // part of -100 - (-30) = -70. The gameCurrency is "mixed_spend" whatever the sign.
        switch (gameEconomy)
        {
          case GameEconomy.Free:
            if (!Preconditions.False(paidAmountIfMixedSpend.HasValue, "paidAmountIfMixed can only be set for GameEconomy.MixedSpend.", new object[0]))
              return false;
            // Zero counts as a credit.
            gameCurrency = amount >= 0.0 ? "free_credit" : "free_spend";
            amountOfFreeCurrency = amount;
            break;
          case GameEconomy.Paid:
            if (!Preconditions.False(paidAmountIfMixedSpend.HasValue, "paidAmountIfMixed can only be set for GameEconomy.MixedSpend.", new object[0]))
              return false;
            gameCurrency = amount >= 0.0 ? "paid_credit" : "paid_spend";
            amountOfPaidCurrency = amount;
            break;
          case GameEconomy.MixedSpend:
            if (!Preconditions.True(paidAmountIfMixedSpend.HasValue, "paidAmountIfMixed should be set for GameEconomy.MixedSpend.", new object[0]))
              return false;
            gameCurrency = "mixed_spend";
            amountOfPaidCurrency = paidAmountIfMixedSpend.Value;
            amountOfFreeCurrency = amount - paidAmountIfMixedSpend.Value;
            break;
        }
        if (this.mSampler.ShouldTrackGameEconomyAction(currency, categoryAndFeaturePath))
        {
          Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, kingdom, phylum, clazz, family, taxFiveCell);
          this.mSharedState.TrackServiceFacade.LogEconomy(amount, currency, gameCurrency, balanceAfter, amountOfPaidCurrency, amountOfFreeCurrency, taxonomy, (Action) null);
        }
        // The hook runs after all checks pass, even when the sampler skips the log.
        this.mHooks.RaiseGameEconomyAction(currency, categoryAndFeaturePath, gameEconomy, amount, balanceAfter, paidAmountIfMixedSpend);
        this.InternalHeartBeat(false);
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Only stores the flag. TrackSessionEnd reads it to tag the session as online or offline.
    /// </summary>
    public override bool SetOfflineStatus(bool isOffline)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling SetOfflineStatus()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("SetOfflineStatus"), (string) null, new object[0])))
        return false;
      try
      {
        if (this.throwUnitTestException)
          throw new Exception("Unit Test Exception");
        this.mSharedState.IsOffline = isOffline;
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// These three obsolete methods forward directly to telemetry, without the disposed and started
    /// checks the other methods make.
    /// </summary>
    [Obsolete("Use AnalyticsTelemetry.BeginRecordedEvent() instead.")]
    public override bool BeginRecordedEvent(string eventName, string eventUserData, out RecordedEventId eventId)
    {
      return this.mTelemetry.BeginRecordedEvent(eventName, eventUserData, out eventId);
    }

    [Obsolete("Use AnalyticsTelemetry.EndRecordedEvent() instead.")]
    public override bool EndRecordedEvent(RecordedEventId eventId)
    {
      return this.mTelemetry.EndRecordedEvent(eventId);
    }

    [Obsolete("Use AnalyticsTelemetry.OnRecordedEvent() instead.")]
    public override bool OnRecordedEvent(string eventName, string eventUserData, TimeSpan eventDuration)
    {
      return this.mTelemetry.OnRecordedEvent(eventName, eventUserData, eventDuration);
    }

    /// <summary>
    /// Marks the service disposed before anything else, so later calls and repeat disposals return
    /// early. Only with disposing true does it unbind the adapter and dispose AutoTrack. No session
    /// end is logged here.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (this.mDisposed)
        return;
      this.mDisposed = true;
      if (!disposing)
        return;
      if (this.mUserAcquisitionAdapter != null)
        this.mUserAcquisitionAdapter.Unbind(this.mHooks);
      this.DisposeAutoTrack();
    }

    /// <summary>
    /// Gives the shared state a fresh GUID session id and logs a "session"/"started" count for it,
    /// tagged cold_start or warm_start.
    /// </summary>
    private void TrackSessionStart(bool coldStart, DateTime startSessionUtc)
    {
      this.mSharedState.SessionId = StringUtil.ToStringInvariant((object) Guid.NewGuid());
      Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "started", coldStart ? "cold_start" : "warm_start", (string) null, (string) null, (string) null);
      this.mSharedState.TrackServiceFacade.LogCount("session", 1, taxonomy, this.mSharedState.SessionId, (Action) null);
    }

    /// <summary>
    /// Logs the session's duration in seconds as a "session"/"ended" count stamped with its end
    /// time. It then logs the session span with an online/offline tag and the active time, if any.
    /// Out-of-order or unset times skip both logs.
    /// </summary>
    private void TrackSessionEnd(bool normalClose, DateTime startSessionUtc, DateTime activeSessionUtc, DateTime endSessionUtc, string sessionId)
    {
      // Start and end must both be set, and start and active time must not be later than end.
      if (!(Preconditions.True(startSessionUtc != AnalyticsService.ZeroUtcValue, "startSessionUtc != ZeroUtcValue", new object[0]) & Preconditions.True(endSessionUtc != AnalyticsService.ZeroUtcValue, "endSessionUtc != ZeroUtcValue", new object[0]) & Preconditions.True(startSessionUtc <= endSessionUtc, "startSessionUtc <= endSessionUtc", new object[0]) & Preconditions.True(activeSessionUtc <= endSessionUtc, "activeSessionUtc <= endSessionUtc", new object[0])))
        return;
      bool isOffline = this.mSharedState.IsOffline;
      Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, "ended", normalClose ? "cold_close" : "background", (string) null, (string) null, (string) null);
      // Truncated to whole seconds. For example, 10:00:00 to 10:05:30.8 gives 330.
      int sessionDuration = (int) endSessionUtc.Subtract(startSessionUtc).TotalSeconds;
      this.mSharedState.TrackServiceFacade.LogCount("session", sessionDuration, taxonomy, endSessionUtc, sessionId, (Action) null);
      string connection = isOffline ? "offline" : "online";
      taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, connection, (string) null, (string) null, (string) null, (string) null);
      DateTime? nullable = new DateTime?(activeSessionUtc);
      // A session that never went interactive sends a null active time instead of the tick-zero
      // value.
      if (activeSessionUtc.Equals(AnalyticsService.ZeroUtcValue))
        nullable = new DateTime?();
      this.mSharedState.TrackServiceFacade.LogSession(startSessionUtc, endSessionUtc, nullable, taxonomy, sessionId, (Action) null);
    }

    /// <summary>
    /// Converts a UTC time to an int timestamp for preferences. Non-UTC input and ZeroUtcValue both
    /// give 0, which the callers read as "not stored".
    /// </summary>
    internal static int DateTimeToTimestampUtc(DateTime dateTimeUtc)
    {
      if (!Preconditions.True(DateTimeKind.Utc == dateTimeUtc.Kind, "DateTimeKind.Utc == dateTimeUtc.Kind"))
        return 0;
      if (dateTimeUtc == AnalyticsService.ZeroUtcValue)
        return 0;
      return (int) Wellezo.Core.Util.TimeUtil.DateTimeToTimestamp(dateTimeUtc);
    }

    /// <summary>
    /// Inverse of DateTimeToTimestampUtc, with 0 mapped back to ZeroUtcValue.
    /// </summary>
    internal static DateTime TimestampToDateTimeUtc(int timestamp)
    {
      if (timestamp == 0)
        return AnalyticsService.ZeroUtcValue;
      return Wellezo.Core.Util.TimeUtil.TimestampToDateTime((long) timestamp);
    }

    /// <summary>
    /// Returns null once the service is disposed and an empty string if an exception is caught.
    /// Otherwise it returns the shared session id, which is null before start and after shutdown.
    /// </summary>
    public override string SessionId
    {
      get
      {
        try
        {
          if (!Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when getting SessionId", new object[0]))
            return (string) null;
          if (this.throwUnitTestException)
            throw new Exception("Unit Test Exception");
          return this.mSharedState.SessionId;
        }
        catch (Exception ex)
        {
          return string.Empty;
        }
      }
    }

    /// <summary>
    /// True from the first successful OnUserAuthenticated. It is not reset by shutdown.
    /// </summary>
    public bool IsAuthenticated
    {
      get
      {
        return this.mAuthenticatedSnid.HasValue;
      }
    }

    /// <summary>
    /// When not started, it returns false without a precondition message. InternalOnAppPaused
    /// repeats both checks.
    /// </summary>
    public override bool OnAppPaused()
    {
      if (!Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnAppPaused()", new object[0]) || !this.mSharedState.HasStarted)
        return false;
      return this.InternalOnAppPaused();
    }

    public override bool OnAppResumed()
    {
      if (!Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnAppResumed()", new object[0]) || !this.mSharedState.HasStarted)
        return false;
      return this.InternalOnAppResumed();
    }

    /// <summary>
    /// The only caller that passes true, so only this public heartbeat raises the hook.
    /// </summary>
    public override bool OnHeartBeat()
    {
      if (!this.mSharedState.HasStarted || !Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling OnHeartBeat()", new object[0]))
        return false;
      return this.InternalHeartBeat(true);
    }

    /// <summary>
    /// Adds the CheckStarted check to the internal path.
    /// </summary>
    public override bool DoTrackFrameTime(GamePhase phase, string userData, double frameTimeInMs)
    {
      if (!(Preconditions.False(this.mDisposed, "AnalyticsService was already disposed when calling DoTrackFrameTime()", new object[0]) & Preconditions.True(this.mSharedState.CheckStarted("DoTrackFrameTime"), (string) null, new object[0])))
        return false;
      return this.InternalDoTrackFrameTime(phase, userData, frameTimeInMs);
    }

    /// <summary>
    /// Histogram key. It orders by phase and then by user data, and null user data becomes empty so
    /// that hashing and comparison never hit null.
    /// </summary>
    private struct FrameKey : IComparable<AnalyticsService.FrameKey>, IEquatable<AnalyticsService.FrameKey>
    {
      public readonly GamePhase Phase;
      public readonly string UserData;

      public FrameKey(GamePhase phase, string userData)
      {
        this.Phase = phase;
        this.UserData = userData ?? string.Empty;
      }

      public override int GetHashCode()
      {
        return this.Phase.GetHashCode() ^ this.UserData.GetHashCode();
      }

      public override bool Equals(object other)
      {
        if (other is AnalyticsService.FrameKey)
        {
          AnalyticsService.FrameKey frameKey = (AnalyticsService.FrameKey) other;
          if (this.Phase == frameKey.Phase)
            return this.UserData == frameKey.UserData;
        }
        return false;
      }

      public int CompareTo(AnalyticsService.FrameKey other)
      {
        // Compares phases by their numeric values.
        int num = (int) this.Phase - (int) other.Phase;
        if (num != 0)
          return num;
        return this.UserData.CompareTo(other.UserData);
      }

      public bool Equals(AnalyticsService.FrameKey otherKey)
      {
        if (this.Phase == otherKey.Phase)
          return this.UserData == otherKey.UserData;
        return false;
      }
    }

    /// <summary>
    /// One histogram: Buckets[i] counts frames placed at i ms, with the last bucket also holding
    /// every longer frame. MaxFrameTime holds the longest raw frame time since the last reset.
    /// </summary>
    private class FrameData
    {
      public readonly ushort[] Buckets;
      public float MaxFrameTime;

      public FrameData(int bucketSize)
      {
        this.Buckets = new ushort[bucketSize];
        this.MaxFrameTime = 0.0f;
      }
    }

    /// <summary>
    /// Last lifecycle step recorded by ChangeState. OnStartInteractive compares it with ResumedApp.
    /// </summary>
    private enum GameState
    {
      StartedApp,
      ShutDownApp,
      PausedApp,
      ResumedApp,
      StartedInteractive,
      StoppedInteractive,
    }

    /// <summary>
    /// What the current load timing started from. It maps to the categories cold_boot, after_resume
    /// and phase_transition.
    /// </summary>
    private enum LoadType
    {
      /// <summary>
      /// No load is being timed.
      /// </summary>
      None,
      ColdBoot,
      AfterResume,
      AfterStopInteractive,
    }
  }
}
