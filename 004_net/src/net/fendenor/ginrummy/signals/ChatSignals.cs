using strange.extensions.signal.impl;
using UnityEngine;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// In-game chat and emoticons, sent and received.
    /// </summary>
    public class AnimatedEmoticonSignal : Signal<int> { }

    /// <summary>
    /// Carries whether the bubble is the opponent's, then whether it was shown.
    /// </summary>
    public class ChatBubbleToggleSignal : Signal<bool, bool> { }

    public class ChatRequestSignal : Signal<string> { }

    public class ChatResponseSignal : Signal<ChatResponse> { }

    /// <summary>
    /// The bool tells whether the emoticon comes from the opponent.
    /// </summary>
    public class DisplayEmoticonChatSignal : Signal<bool, Sprite> { }

    /// <summary>
    /// The bool tells whether the text comes from the opponent.
    /// </summary>
    public class DisplayTextChatSignal : Signal<bool, string> { }

    public class EmoticonRequestSignal : Signal<int> { }

    public class EmoticonResponseSignal : Signal<EmoticonResponse> { }

    public class OpponentChatSignal : Signal<string> { }

    public class OpponentEmoticonSignal : Signal<int> { }

    public class OpponentReadyTextChatSignal : Signal<string> { }

    public class PlayerChatSignal : Signal<string> { }

    public class PlayerEmoticonSignal : Signal<int> { }
}
