using System;

using SnidEnum = Wellezo.Core.Util.Snid;

namespace Wellezo.Core.Util
{
    /// <summary>
    /// Several names share a value; for example, EmailLogin and WellezoLogin are both 40.
    /// Enum.ToString may return either name, so compare values, not names.
    /// </summary>
    public enum Snid
    {
        // Core game social networks
        Unknown = 0,
        Facebook = 1,
        Twitter = 13,
        Wellezo = 18,
        Email = 19,
        GooglePlus = 21,
        GoogleGames = 39,
        Anonymous = 24,
        WindowsPhone = 33,
        AppleGameCenter = 36,
        Steam = 37,
        AmazonGameCircle = 38,

        // Meta social networks
        EmailLogin = 40,
        /// <summary>
        /// This is an alias of EmailLogin, and both map to 40.
        /// </summary>
        WellezoLogin = 40,
        WellezoWithFriends = 104,

        WellezoIdentityService = 47,
        WellezoTurkey = 48,

        #region Obsolete
        /// <summary>
        /// Aliases of 21 kept only so old code compiles.
        /// </summary>
        [Obsolete("Use Snid.GooglePlus instead.")]
        GooglePlay = 21,

        [Obsolete("Use Snid.GooglePlus instead.")]
        Google = 21,

        [Obsolete("Use Snid.AppleGameCenter instead.")]
        GameCenter = 36,

        [Obsolete("Use Snid.WellezoIdentityService instead.")]
        WellezoAccountDraft6 = 47,

        #endregion
    }
}
