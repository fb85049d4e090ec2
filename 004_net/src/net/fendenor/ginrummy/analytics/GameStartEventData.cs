/*
 * Serializable game-start analytics payload holding payer status, game id, and the sound and music
 * settings.
 */
using System;

namespace net.fendenor.ginrummy.analytics
{
    [System.Serializable]
    public class GameStartEventData : CustomEventData
    {
        public bool is_payer;
        public string game_id;
        public bool sound;
        public bool music;
    }
}
