using strange.extensions.signal.impl;
using UnityEngine;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// In-game chat and emoticons, sent and received.
    /// </summary>
    public class AnimatedEmoticonSignal : Signal<int> { }

    public class ChatBubbleToggleSignal : Signal<bool, bool> { }

    public class ChatRequestSignal : Signal<string> { }

    public class ChatResponseSignal : Signal<ChatResponse> { }

    public class DisplayEmoticonChatSignal : Signal<bool, Sprite> { }

    public class DisplayTextChatSignal : Signal<bool, string> { }

    public class EmoticonRequestSignal : Signal<int> { }

    public class EmoticonResponseSignal : Signal<EmoticonResponse> { }

    public class OpponentChatSignal : Signal<string> { }

    public class OpponentEmoticonSignal : Signal<int> { }

    public class OpponentReadyTextChatSignal : Signal<string> { }

    public class PlayerChatSignal : Signal<string> { }

    public class PlayerEmoticonSignal : Signal<int> { }
}
