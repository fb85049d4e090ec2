/*
 * Avatar view that loads a user's profile picture by uid into its RawImage through the injected
 * PictureUtil, can reset it again, and tints both the frame and the picture with one color.
 */
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class PlayerAvatar : View
    {
        [Inject]
        public PictureUtil pictureUtil { get; set; }

        [SerializeField]
        private Image frame;

        [SerializeField]
        private RawImage image;

        public void LoadImage(long uid)
        {
            pictureUtil.RequestUserIdProfilePicture(uid, image);
        }

        public void ResetImage()
        {
            pictureUtil.ResetProfilePicture(image);
        }

        public void SetColor(Color color)
        {
            frame.color = color;
            image.color = color;
        }
    }
}
