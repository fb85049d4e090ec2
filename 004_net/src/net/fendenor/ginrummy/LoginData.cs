/*
 * Fields of the login reply: status, tokens, the game servers to connect to, A/B test assignments,
 * user and payment info, feature flags, GDPR and related account settings, and client config.
 * Status is checked against fixed strings to tell success from a blocked-country refusal; any
 * other status counts as neither.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class LoginData
    {
        const string successfulStatus = "ok";
        const string blockedCountry = "blocked_country";
       
        public string status;
        public string hash;
        public string message;
        public string web_token;
        public List<ServerInfo> servers;
        public List<ABTest> ab_test;
        public LoginUser user;
        public bool force_update;
        public bool new_version;
        public Features features;
        public GdprData gdpr;
        public WellezoData wellezo;
        public ConfigData config;
        public string payload;

        public bool IsRequestSuccessful {
            // Exact, case-sensitive match against "ok".
            get { return status.Equals(successfulStatus); }
        }

        public bool FailedDueToBlockedCountry {
            get { return status.Equals(blockedCountry); }
        }
    }

    [Serializable]
    public class ConfigData
    {
        public int chips_coefficient_per_level;
        public int min_level_for_chest;
        public bool wellezo_iap_blacklist_request;
        public long min_bet_for_chest;
    }

    [Serializable]
    public class GdprData
    {
        public bool can_auth;
        public bool enabled;
        /// <summary>
        /// IntroScreenMediator treats 2 as suspended and 1 as deletion pending.
        /// </summary>
        public int current_status;
        /// <summary>
        /// Used as a URL prefix, with a page name appended directly.
        /// </summary>
        public string popup_url;
    }

    [Serializable]
    public class WellezoData
    {
        public long zid;
        public string ztoken;
        public long app_id;
        public string cs_site_url;
        public string pin_generate_url;
        public string privacy_site_url;
    }

    [Serializable]
    public class ServerInfo
    {
        public string url;
        public string port;

        public string Host
        {
            // Returns url unchanged, with no parsing of scheme or path.
            get{ return url; }
        }

        public int Port
        {
            // The port arrives as text. A value that does not parse, such as an empty string,
            // yields 0, while "8080" yields 8080.
            get
            {
                int result = 0;
                Int32.TryParse(port, out result);
                return result; 
            }
        }
    }

    [Serializable]
    public class LoginUser
    {
        public string id;
        public bool is_paid;
        public bool new_install;
        public PaymentInfo payment_info;
    }

    [Serializable]
    public class ABTest
    {
        public string name;
        public int group;
        public string type;
        public string description;
        public int tracking_request_type;
    }
}
