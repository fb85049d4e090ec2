/*
 * Copies a Friend's fields and adds containsSufficientChips, computed once from the table bet: 500
 * chips against a bet of 1000 gives false. CanChallenge requires being online, having enough chips
 * and not being at a table.
 */
using UnityEngine;
using System;

namespace net.fendenor.ginrummy {
[Serializable]
public class ChallengeUser: Friend {
    public bool containsSufficientChips = true;

    public ChallengeUser(Friend friend, long tableBet = 0)
    {
        this.uid = friend.uid;
        this.name = friend.name;
        this.level = friend.level;
        this.chips = friend.chips;
        this.userType = friend.userType;
        this.online = friend.online;
        this.containsSufficientChips = friend.chips >= tableBet;
        this.isInTable = friend.isInTable;
        this.accessories = friend.accessories;
    }

    public bool CanChallenge {
        get {
            return this.online && this.containsSufficientChips && !this.isInTable;
        }
    }
}
}
