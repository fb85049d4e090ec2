/*
 * Serializable record of one user in the list JSON, with a mutable selection flag.
 */
using System;
using net.fendenor.ginrummy.extensions;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class PushNotificationListUser
    {
        public long uid;
        public string name;
        public long chips;
        public int level;
        public bool selected;
    }
}
