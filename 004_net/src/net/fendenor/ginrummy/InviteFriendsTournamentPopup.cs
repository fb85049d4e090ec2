/*
 * Tournament invite popup that shows three friends' profile pictures, loaded by uid. The accept,
 * close and back buttons each only dismiss it.
 */
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy
{
    public class InviteFriendsTournamentPopup : Popup
    {
        [SerializeField] private RawImage leftFriendImage;
        [SerializeField] private RawImage middleFriendImage;
        [SerializeField] private RawImage rightFriendImage;

        private long leftUid;
        private long middleUid;
        private long rightUid;

        [Inject]
        public PictureUtil pictureUtil { get; set; }

        [PostConstruct]
        public void PostConstruct()
        {
            // Reads the stored uids at injection time, so SetFriendUids must already have been
            // called for the requested pictures to match the friends.
            pictureUtil.RequestUserIdProfilePicture(leftUid, leftFriendImage);
            pictureUtil.RequestUserIdProfilePicture(middleUid, middleFriendImage);
            pictureUtil.RequestUserIdProfilePicture(rightUid, rightFriendImage);
        }

        public void SetFriendUids(long leftUid, long middleUid, long rightUid)
        {
            this.leftUid = leftUid;
            this.middleUid = middleUid;
            this.rightUid = rightUid;
        }

        public void AcceptButtonPressed()
        {
            Dismiss();
        }

        public void CloseButtonPressed()
        {
            Dismiss();
        }

        public override void HandleBackButton()
        {
            // The back button behaves like the close button.
            CloseButtonPressed();
        }
    }
}
