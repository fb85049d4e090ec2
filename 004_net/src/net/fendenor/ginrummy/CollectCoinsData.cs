/*
 * Plain serializable record with public fields: id, type, chip count, avatar uid, expiry, an
 * extra-parameter string and a seen flag.
 */
using System;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class CollectCoinsData
    {
        public int expireDate;
        public string extraParams;
        public uint avatarUid;
        public bool seen;
        public int chips;
        public int id;
        public int type;
    }
}
