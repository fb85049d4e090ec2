/*
 * Serializable data holders that pair device ids with Google ids or with User records; their
 * snake_case public fields carry the names that serializers map by.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class DeviceIdGoogleIdPairContainer
    {
        public List<DeviceIdGoogleIdPair> data;
    }

    [Serializable]
    public class DeviceIdGoogleIdPair
    {
        public string device_id;
        public string google_id;
    }

    [Serializable]
    public class UserAccountData
    {
        public List<UserAccount> data;
    }

    [Serializable]
    public class UserAccount
    {
        public string device_id;
        public User user;
    }

}
