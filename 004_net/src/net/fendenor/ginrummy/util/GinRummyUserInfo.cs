/*
 * Supplies IUserInfo from the injected UserModel: the current user's id is userModel.user.uid, and
 * any negative uid, such as -5, counts as a guest.
 */
using net.fendenor.gaminglib.util;
using strange.extensions.injector;
using net.fendenor.gaminglib.logger;

namespace net.fendenor.ginrummy.util
{
    public class GinRummyUserInfo : IUserInfo
    {        
        [Inject]
        public UserModel userModel { get; set; }
        
        public long GetMyUserId()
        {
            return userModel.user.uid;
        }
        
        public bool IsGuest(long uid)
        {
            return uid < 0;
        }
    }
}
