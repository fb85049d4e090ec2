/*
 * Serializable records. One holds an id, uid, type, chips, an expiry string and four
 * extra-parameter objects; the struct holds an ad type and a level.
 */
using System;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class CollectResponseData
    {
        public int id;
        public uint uid;
        public int type;
        public int chips;
        public SendCoinsExtraParameters sendCoinsParams;
        public LevelUpExtraParameters levelUpParams;
        public ShareExtraParameters shareParams;
        public ShareClickExtraParameters shareClickParams;
        public string expire_date;
    }

    [Serializable]
    public struct WatchExtraParameters
    {
        public string ad_type;
        public int level;

        /// <summary>
        /// Ordinal, case-sensitive match against "level_up"; ad_type must be non-null.
        /// </summary>
        public bool IsLevelUp => ad_type.Equals("level_up");
    }
}
