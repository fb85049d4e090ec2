/*
 * Value holding a friendship notification's view type, the user it concerns and an accepted flag,
 * all set through its single constructor.
 */
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public struct FriendshipNotificationModel
    {
        public FriendshipNotificationView.ViewType viewType;
        public User user;
        public bool accepted;

        public FriendshipNotificationModel(FriendshipNotificationView.ViewType viewType, User user, bool accepted)
        {
            this.viewType = viewType;
            this.user = user;
            this.accepted = accepted;
        }
    }
}
