/*
 * Puts profile pictures into RawImage widgets. Guest users get a local avatar chosen from their
 * id. Other users get a picture URL from the Facebook service that is loaded through the texture
 * client with a round crop. A null or empty URL, or a null user, falls back to a default picture
 * loaded once from Resources. Setting a texture directly also cancels any pending request for that
 * image, so an older download cannot overwrite it.
 */
using UnityEngine;
using UnityEngine.Events;
using strange.extensions.injector;
using UnityEngine.UI;
using net.fendenor.gaminglib.image;
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.logger;
namespace net.fendenor.ginrummy.util {
    public class PictureUtil {
        public delegate void RequestUserDelegate(long uid, RawImage image, bool refresh = false, bool dontDestroy = false);
        public delegate void RequestDelegate(long uid, RawImage image);
        public delegate void RequestUrlDelegate(string url, RawImage image, bool refresh = false, bool dontDestroy = false);
        public delegate void ResetDelegate(RawImage image);

        [Inject]
        public TextureRequestClient textureClient { get; set; }

        [Inject]
        public net.fendenor.gaminglib.facebook.IFacebookService facebookService { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        private Texture2D defaultProfilePicture;

        public Texture2D DefaultProfilePicture {
            get {
                // The blank avatar is loaded from Resources on first use and cached for later
                // calls.
                return defaultProfilePicture ??
                       (defaultProfilePicture =
                           Resources.Load("Sprites/Common/avatar_blank", typeof (Texture2D)) as Texture2D);
            }
        }

        public Texture2D [] guestAvatarArray;
        /// <summary>
        /// Returns the default picture when no avatar array is set. It returns null when the
        /// computed index is past the end of the array, for example index 7 with only five avatars.
        /// </summary>
        public Texture2D GetGuestUserProfilePicture( long userId) {
            if (guestAvatarArray == null) {
                return DefaultProfilePicture;
            }
            Texture2D texture = null;
            var guestUserPictureIndex = GetGuestUserPictureIndex(userId);
            if( guestUserPictureIndex < guestAvatarArray.Length) {
                texture = guestAvatarArray[guestUserPictureIndex];
            }
            return texture;
        }

        public void RequestUserProfilePicture(User user, RawImage image) {
            if (image == null) {
                return;
            }

            if (user == null) {
                ResetProfilePicture(image);
                return;
            }

            RequestUserIdProfilePicture(user.uid, image);
        }

        public void RequestUserIdProfilePicture(long uid, RawImage image, bool refresh = false, bool dontDestroy = false) {
            if (image == null) {
                return;
            }

            if (UserModel.IsGuest(uid)) {
                image.texture = GetGuestUserProfilePicture(uid);
                // The cancel stops a previous URL request from replacing the guest avatar when it
                // finishes.
                textureClient.Cancel(image);
            } else {
                // A 256 by 256 picture URL is requested for every non-guest id.
                RequestUrlPicture(facebookService.GetUserPictureUrl(uid.ToString(), 256f, 256f), image, refresh, dontDestroy);
            }
        }

        private static PostProcess atm;

        public void RequestUrlPicture(string url, RawImage image, bool refresh = false, bool dontDestroy = false) {
            if (image == null) {
                return;
            }

            if (string.IsNullOrEmpty(url)) {
                ResetProfilePicture(image);
            } else {
                textureClient.Request(image, url, refresh, dontDestroy, ImageUtil.RoundCrop);
            }
        }

        public void ResetProfilePicture(RawImage image) {
            if (image == null) {
                return;
            }

            image.texture = DefaultProfilePicture;
            textureClient.Cancel(image);
        }

        /// <summary>
        /// Indexes run from 0 to 4 for the local user and 0 to 9 for others. For example, local uid
        /// 12 gives 2; another guest with uid 7 also gives 2, which is shifted to 7.
        /// </summary>
        public long GetGuestUserPictureIndex(long userId) {
            // take 2 different indexes, if first user is guest, use 1st index, if second user is guest use other
            var firstUserPictureIndex = GuestAvatarPictureIndex(userModel.user.uid);

            if (userModel.user.uid == userId) {
                return firstUserPictureIndex;
            } else {
                var index = GuestAvatarPictureIndex(userId);
                if (index == firstUserPictureIndex) {
                    index += 5;
                }
                return index;
            }
        }

        private long GuestAvatarPictureIndex(long userid) {
            // The absolute value keeps negative ids in range, so -8 maps to 3 rather than -3.
            return System.Math.Abs(userid) % 5;
        }
    }
}
