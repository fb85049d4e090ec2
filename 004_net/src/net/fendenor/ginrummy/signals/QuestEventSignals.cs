/*
 * Declares the quest event and wheel-of-fortune events as stateless strange signal types; the
 * generic argument, where there is one, is the payload each listener receives on dispatch.
 */
using net.fendenor.ginrummy.wheeloffortune;
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Quest events and the wheel of fortune.
    /// </summary>
    public class QuestEventCompleteSignal : Signal { }

    public class QuestEventHourlySignal : Signal { }

    public class QuestEventRequestSignal : Signal { }

    public class QuestEventResponseSignal : Signal<QuestEventResponse> { }

    public class QuestEventSignal : Signal { }

    public class QuestEventSpinRequestSignal : Signal { }

    /// <summary>
    /// QuestEventSpinResponseSignal and QuestEventSpinSignal share the QuestEventSpinResponse
    /// payload and differ only by type, so a listener subscribes to one or the other.
    /// </summary>
    public class QuestEventSpinResponseSignal : Signal<QuestEventSpinResponse> { }

    public class QuestEventSpinSignal : Signal<QuestEventSpinResponse> { }

    public class QuestInfoRequestSignal : Signal { }

    public class QuestInfoResponseSignal : Signal<QuestInfoResponse> { }

    public class ShowQuestEventNotificationSignal : Signal<string> { }

    public class WheelOfFortuneButtonPressedSignal : Signal { }
}
