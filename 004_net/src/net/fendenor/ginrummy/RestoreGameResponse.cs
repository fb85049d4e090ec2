/*
 * Server response holding the ongoing game used to rebuild state after a reconnect.
 */
using System;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class RestoreGameResponse : GinRummyResponse
    {
        public OngoingGame game;
    }
}
