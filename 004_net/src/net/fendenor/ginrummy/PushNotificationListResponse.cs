/*
 * Holds the user list parsed from the list request's JSON reply.
 */
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
    public class PushNotificationListResponse
    {
        public List<PushNotificationListUser> data;
    }
    
}
