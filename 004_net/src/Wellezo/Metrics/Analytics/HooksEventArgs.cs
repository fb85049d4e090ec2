/*
 * Defines the payload types carried by the analytics hook events, one type per event. Each derives
 * from HooksBaseEventArgs and stores its constructor arguments in public readonly fields without
 * validation or transformation, so handlers receive exactly what the raiser passed. Two types
 * specialize a sibling by fixing arguments. DiscardedRecordedEventArgs sets a zero Duration with
 * Discarded true, and MissingCodeFlowEventArgs sets State to Missing with null info. Several types
 * have no fields at all and signal only that the event happened.
 */
using System;
using System.Collections.Generic;

using Wellezo.Core.ErrorHandling;
using Wellezo.Core.Util;
using Wellezo.Core.Platform;

namespace Wellezo.Metrics.Analytics
{
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: HooksBaseEventArgs

    public abstract class HooksBaseEventArgs : EventArgs
    {
        /// <summary>
        /// Abstract, with a protected empty constructor, so it exists only as the shared base type
        /// for every hook payload.
        /// </summary>
        protected HooksBaseEventArgs()
            : base()
        { }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: AppStartedEventArgs

    public class AppStartedEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// Has no payload, like AppShutdown, AppPaused, AppResumed, StopInteractive, HeartBeat and
        /// FtueCompleted; the type alone tells the handler what happened.
        /// </summary>
        public AppStartedEventArgs() : base()
        { }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: AppShutdownEventArgs

    public class AppShutdownEventArgs : HooksBaseEventArgs
    {
        public AppShutdownEventArgs()
            : base()
        { }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: AppPausedEventArgs

    public class AppPausedEventArgs : HooksBaseEventArgs
    {
        public AppPausedEventArgs() : base()
        { }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: AppResumedEventArgs

    public class AppResumedEventArgs : HooksBaseEventArgs
    {
        public AppResumedEventArgs() : base()
        { }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: UserAuthenticatedEventArgs

    public class UserAuthenticatedEventArgs : HooksBaseEventArgs
    {
        public readonly Snid Snid;

        /// <summary>
        /// Stores the Snid exactly as given. It has the same shape as UserRegisteredEventArgs but
        /// is a distinct type, so handlers cannot mistake one event for the other.
        /// </summary>
        public UserAuthenticatedEventArgs(Snid snid)
            : base()
        {
            Snid = snid;
        }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: SetGameLanguageEventArgs

    public class SetGameLanguageEventArgs : HooksBaseEventArgs
    {
        public readonly string InGameLanguage;

        /// <summary>
        /// Stores the language string unchanged. Nothing is normalized, so values that differ only
        /// in casing arrive as distinct strings.
        /// </summary>
        public SetGameLanguageEventArgs(string inGameLanguage)
            : base()
        {
            InGameLanguage = inGameLanguage;
        }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: StartInteractiveEventArgs

    public class StartInteractiveEventArgs : HooksBaseEventArgs
    {
        public readonly string UserData;

        /// <summary>
        /// Keeps the caller's userData. The stop args have no such field, so handlers that need
        /// start and stop paired must match them themselves.
        /// </summary>
        public StartInteractiveEventArgs(string userData)
            : base()
        {
            UserData = userData;
        }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: StopInteractiveEventArgs

    public class StopInteractiveEventArgs : HooksBaseEventArgs
    {
        public StopInteractiveEventArgs() : base()
        {}
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: HeartBeatEventArgs

    public class HeartBeatEventArgs : HooksBaseEventArgs
    {
        public HeartBeatEventArgs() : base()
        {}
    }

    #endregion
    
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: TrackFrameTimeEventArgs

    public class TrackFrameTimeEventArgs : HooksBaseEventArgs
    {
        public readonly GamePhase GamePhase;

        public readonly string UserData;

        /// <summary>
        /// Held as a double, so fractional milliseconds survive. For example, 16.67 stays 16.67
        /// rather than being truncated to 16.
        /// </summary>
        public readonly double FrameTimeInMs;

        public TrackFrameTimeEventArgs(GamePhase gamePhase, string userData, double frameTimeInMs)
            : base()
        {
            GamePhase = gamePhase;
            UserData = userData;
            FrameTimeInMs = frameTimeInMs;
        }
    }

    #endregion
    
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: RecordedEventArgs

    public class RecordedEventArgs : HooksBaseEventArgs
    {
        public readonly GamePhase GamePhase;

        public readonly string UserData;

        public readonly string EventName;

        public readonly string EventUserData;

        /// <summary>
        /// The raiser supplies this value, except for discarded events, where it is always zero.
        /// </summary>
        public readonly TimeSpan Duration;

        /// <summary>
        /// False for events raised through RecordedEvent. It is true only when set by
        /// DiscardedRecordedEventArgs or by a caller that passes discarded explicitly.
        /// </summary>
        public readonly bool Discarded;

        /// <summary>
        /// discarded defaults to false, so callers that omit it produce Discarded false.
        /// </summary>
        public RecordedEventArgs(GamePhase gamePhase, string userData, string eventName, string eventUserData, TimeSpan duration, bool discarded = false)
            : base()
        {
            GamePhase = gamePhase;
            UserData = userData;
            EventName = eventName;
            EventUserData = eventUserData;
            Duration = duration;
            Discarded = discarded;
        }
    }

    #endregion
    
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: DiscardedRecordedEventArgs

    public class DiscardedRecordedEventArgs : RecordedEventArgs
    {
        /// <summary>
        /// Passes new TimeSpan(0) and true, so Duration carries no timing. For example, a discarded
        /// event named load reports Duration 00:00:00 and Discarded true.
        /// </summary>
        public DiscardedRecordedEventArgs(GamePhase gamePhase, string userData, string eventName, string eventUserData)
            :base(gamePhase, userData, eventName, eventUserData, new TimeSpan(0), true)
        {
        }
    }

    #endregion
    
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: CodeFlowEventArgs

    public class CodeFlowEventArgs : HooksBaseEventArgs
    {
        public readonly GamePhase GamePhase;

        public readonly string UserData;

        public readonly string CodeFlowName;

        public readonly string CodeFlowUserData;

        /// <summary>
        /// Set by the caller, except in MissingCodeFlowEventArgs, which fixes it to Missing.
        /// </summary>
        public readonly CodeFlowState State;

        public readonly string CodeFlowInfo;

        public CodeFlowEventArgs(GamePhase gamePhase, string userData, string codeFlowName, string codeFlowUserData, CodeFlowState state, string codeFlowInfo)
            : base()
        {
            GamePhase = gamePhase;
            UserData = userData;
            CodeFlowName = codeFlowName;
            CodeFlowUserData = codeFlowUserData;
            State = state;
            CodeFlowInfo = codeFlowInfo;
        }
    }

    #endregion
    
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: MissingCodeFlowEventArgs

    public class MissingCodeFlowEventArgs : CodeFlowEventArgs
    {
        /// <summary>
        /// Fixes State to CodeFlowState.Missing and CodeFlowInfo to null, so handlers must not
        /// assume CodeFlowInfo is present.
        /// </summary>
        public MissingCodeFlowEventArgs(GamePhase gamePhase, string userData, string codeFlowName, string codeFlowUserData) :
            base(gamePhase, userData, codeFlowName, codeFlowUserData, CodeFlowState.Missing, null) { }
    }

    #endregion
    
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: SuccessfulPurchaseEventArgs

    public class SuccessfulPurchaseEventArgs : HooksBaseEventArgs
    {
        public readonly TransactionInfo TransactionInfo;

        public readonly string LocalCurrency;

        public readonly double PriceInLocalCurrency;

        public readonly string GameCurrency;

        public readonly double AmountOfGameCurrencyPurchased;

        /// <summary>
        /// Supplied by the raiser rather than computed here, and nothing ties it to
        /// PriceInLocalCurrency.
        /// </summary>
        public readonly double PriceInUSD;

        public SuccessfulPurchaseEventArgs(TransactionInfo transactionInfo, string localCurrency, double priceInLocalCurrency, string gameCurrency, double amountOfGameCurrencyPurchased, double priceInUSD)
            : base()
        {
            TransactionInfo = transactionInfo;
            LocalCurrency = localCurrency;
            PriceInLocalCurrency = priceInLocalCurrency;
            GameCurrency = gameCurrency;
            AmountOfGameCurrencyPurchased = amountOfGameCurrencyPurchased;
            PriceInUSD = priceInUSD;
        }
    }

    #endregion
    
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: RenewSessionEventArgs

    public class RenewSessionEventArgs : HooksBaseEventArgs
    {
        public readonly bool IsOffline;

        /// <summary>
        /// IsOffline is the only payload; the renewed session itself is not described.
        /// </summary>
        public RenewSessionEventArgs(bool isOffline)
            : base()
        {
            IsOffline = isOffline;
        }
    }

    #endregion
                
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: CrashEventArgs

    public class CrashEventArgs : HooksBaseEventArgs
    {
        public readonly string CrashInfo;

        /// <summary>
        /// crashInfo is kept as one string, and no structure is parsed out of it.
        /// </summary>
        public CrashEventArgs(string crashInfo)
            : base()
        {
            CrashInfo = crashInfo;
        }
    }

    #endregion
    
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: LevelUpEventArgs

    public class LevelUpEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// Held as a string, so comparing levels as text orders them lexically: under ordinal
        /// comparison "10" sorts before "9".
        /// </summary>
        public readonly string Level;

        public LevelUpEventArgs(string level)
            : base()
        {
            Level = level;
        }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: FtueCompletedEventArgs

    public class FtueCompletedEventArgs : HooksBaseEventArgs
    {
        public FtueCompletedEventArgs()
            : base()
        {}
    }

    #endregion
    
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: TutorialCompletedEventArgs

    public class TutorialCompletedEventArgs : HooksBaseEventArgs
    {
        public readonly string TutorialName;

        /// <summary>
        /// Unlike FtueCompletedEventArgs, this type carries a name, so one type serves every
        /// tutorial.
        /// </summary>
        public TutorialCompletedEventArgs(string tutorialName)
            : base()
        {
            TutorialName = tutorialName;
        }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: UserRegisteredEventArgs

    public class UserRegisteredEventArgs : HooksBaseEventArgs
    {
        public readonly Snid Snid;

        public UserRegisteredEventArgs(Snid snid)
            : base()
        {
            Snid = snid;
        }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: CountEventArgs

    public class CountEventArgs : HooksBaseEventArgs
    {
        /// <summary>
        /// Value is an int, so a count beyond Int32.MaxValue cannot be carried by this args type.
        /// </summary>
        public readonly string Counter;

        public readonly int Value;

        /// <summary>
        /// Exposed as IEnumerable&lt;string&gt; but built from a string[]. The field holds the
        /// caller's array itself, so changes the caller makes to that array show through.
        /// </summary>
        public readonly IEnumerable<string> Parameters;

        public CountEventArgs(string counter, int value, string[] parameters)
            : base()
        {
            Counter = counter;
            Value = value;
            // A null parameters array is stored as null, so handlers that enumerate Parameters
            // must check for it first.
            Parameters = parameters;
        }
    }

    #endregion
    
    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: GameActionEventArgs

    public class GameActionEventArgs : HooksBaseEventArgs
    {
        public readonly string GameAction;

        public readonly int Value;

        public readonly IEnumerable<string> Parameters;

        /// <summary>
        /// Mirrors CountEventArgs field for field, with GameAction in place of Counter.
        /// </summary>
        public GameActionEventArgs(string gameAction, int value, string[] parameters) :
            base() {
            GameAction = gameAction;
            Value = value;
            Parameters = parameters;
        }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: LocalNotificationScheduledEventArgs

    public class LocalNotificationScheduledEventArgs : HooksBaseEventArgs
    {
        public readonly string TemplateName;
        public readonly string NotificationId;
        /// <summary>
        /// Kind is neither checked nor converted, so a local DateTime passed here keeps Kind Local
        /// despite the field name.
        /// </summary>
        public readonly DateTime UtcDeliveryTime;

        public LocalNotificationScheduledEventArgs(string templateName, string notificationId, DateTime utcDeliveryTime) : base()
        {
            TemplateName = templateName;
            NotificationId = notificationId;
            UtcDeliveryTime = utcDeliveryTime;
        }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: LocalNotificationCanceledEventArgs

    public class LocalNotificationCanceledEventArgs : HooksBaseEventArgs
    {
        public readonly string TemplateName;
        public readonly string NotificationId;

        /// <summary>
        /// Has no time field, so a cancellation records only which notification was canceled.
        /// </summary>
        public LocalNotificationCanceledEventArgs(string templateName, string notificationId) : base()
        {
            TemplateName = templateName;
            NotificationId = notificationId;
        }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: LocalNotificationClickedEventArgs

    public class LocalNotificationClickedEventArgs : HooksBaseEventArgs
    {
        public readonly string TemplateName;
        public readonly string NotificationId;

        /// <summary>
        /// Has the same shape as the canceled args; the type, not a field, tells a click from a
        /// cancel.
        /// </summary>
        public LocalNotificationClickedEventArgs(string templateName, string notificationId) : base()
        {
            TemplateName = templateName;
            NotificationId = notificationId;
        }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: PushNotificationClickedEventArgs

    public class PushNotificationClickedEventArgs : HooksBaseEventArgs
    {
        public readonly string SendKey;

        /// <summary>
        /// sendKey is the only identifier for a push click; no template name is carried.
        /// </summary>
        public PushNotificationClickedEventArgs(string sendKey) : base()
        {
            SendKey = sendKey;
        }
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////////
    #region -> Class: GameEconomyActionEventArgs

    public class GameEconomyActionEventArgs : HooksBaseEventArgs
    {
        public readonly string Currency;
        public readonly string CategoryAndFeaturePath;
        public readonly GameEconomy GameEconomy;
        public readonly double Amount;
        public readonly double BalanceAfter;
        /// <summary>
        /// The only nullable numeric field in these types. A null passes through unchanged, so
        /// handlers should check HasValue before reading Value.
        /// </summary>
        public readonly double? PaidAmountIfMixedSpend;

        /// <summary>
        /// All six arguments are stored unchanged. BalanceAfter is not derived from Amount, so the
        /// two can disagree.
        /// </summary>
        public GameEconomyActionEventArgs(string currency, string categoryAndFeaturePath, GameEconomy gameEconomy, double amount, double balanceAfter, double? paidAmountIfMixedSpend) : base()
        {
            Currency = currency;
            CategoryAndFeaturePath = categoryAndFeaturePath;
            GameEconomy = gameEconomy;
            Amount = amount;
            BalanceAfter = balanceAfter;
            PaidAmountIfMixedSpend = paidAmountIfMixedSpend;
        }
    }

    #endregion
}
