/*
 * Serializable int level and a watchedAds flag.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public struct LevelUpExtraParameters
    {
        public int level;
        public bool watchedAds;
    }
}
