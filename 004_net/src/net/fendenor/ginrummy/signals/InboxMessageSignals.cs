using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Inbox messages: requests, server responses and model updates.
    /// </summary>
    public class InboxMessageCountRequestSignal : Signal { }

    public class InboxMessageCountResponseSignal : Signal<InboxMessageCountResponse> { }

    public class InboxMessageModelAvailableSignal : Signal { }

    public class InboxMessageReceiveResponseSignal : Signal<InboxMessageReceiveResponse> { }

    public class InboxMessageReceiveSignal : Signal<InboxMessageThread, InboxMessage> { }

    public class InboxMessageStartNewThreadSignal : Signal<Friend> { }

    public class InboxMessageTabCountUpdateSignal : Signal { }

    /// <summary>
    /// Carries the id of the thread whose messages arrived.
    /// </summary>
    public class InboxMessageThreadContentAvailableSignal : Signal<long> { }

    public class InboxMessageThreadContentResponseSignal : Signal<InboxMessageThreadContentResponse> { }

    /// <summary>
    /// Carries the id of the selected thread.
    /// </summary>
    public class InboxMessageThreadSelectedSignal : Signal<long> { }

    public class InboxMessageThreadsResponseSignal : Signal<InboxMessageThreadsResponse> { }
}
