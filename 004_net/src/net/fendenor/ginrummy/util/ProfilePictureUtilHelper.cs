/*
 * Forwards profile picture requests to the injected ProfilePictureUtil, adding a post-process step
 * that round-crops each texture with ImageUtil.RoundCrop.
 */
using net.fendenor.gaminglib.image;
using net.fendenor.gaminglib.util;

using UnityEngine;
using UnityEngine.UI;

using strange.extensions.injector;
using strange.extensions.mediation.impl;

namespace net.fendenor.ginrummy.util
{
    public class ProfilePictureUtilHelper
    {
        [Inject]
        public ProfilePictureUtil profilePictureUtil { get; set; }
        
        /// <summary>
        /// size defaults to (0, 0), which is passed on unchanged.
        /// </summary>
        public void RequestProfilePicture(long uid, RawImage image, Vector2 size = default(Vector2))
        {
            PostProcess process = delegate (Texture2D texture)
                                  {
                                      Texture2D roundTexture = ImageUtil.RoundCrop(texture);
                                      return roundTexture;
                                  };
            
            profilePictureUtil.RequestProfilePicture(uid, image, size, process);
        }

        public void RequestProfilePicture(User user, RawImage image)
        {
            // A null user clears the image instead of requesting one; otherwise the uid is
            // requested with the default size.
            if (user == null)
            {
                ResetProfilePicture(image);
            }
            else
            {
                RequestProfilePicture(user.uid, image);
            }
        }
        
        public void ResetProfilePicture(RawImage image)
        {
            profilePictureUtil.ResetProfilePicture(image);
        }
    }
}
