using System;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    /// <summary>
    /// Who the service calls are made for, and the token that authorizes them until TokenExpiry.
    /// </summary>
    public class ServiceSession
    {
        public ServiceSession(string token, Zid zid, Snid snid, Snuid snuid)
        {
            Token = token;
            Zid = zid;
            Snid = snid;
            Snuid = snuid;
            TokenExpiry = DateTime.MaxValue;
        }

        public string Token { get; private set; }

        public DateTime TokenExpiry { get; private set; }

        public Zid Zid { get; private set; }

        public Snid Snid { get; private set; }

        public Snuid Snuid { get; private set; }

        public void SetToken(string token, DateTime expiry)
        {
            Token = token;
            TokenExpiry = expiry;
        }
    }
}
