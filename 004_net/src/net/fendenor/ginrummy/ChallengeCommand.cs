/*
 * Filters an incoming table invitation and queues it for the lobby only if it passes every check.
 * Private-table invites and public ones go into separate queues.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class ChallengeCommand : Command
	{
		[Inject]
		public InviteUserResponse inviteUserResponse { get; set; }
		[Inject]
		public UserModel userModel { get; set; }
		[Inject]
		public GameModel gameModel { get; set; }
		[Inject]
		public LobbyModel lobbyModel { get; set; }

		public override void Execute()
		{
			// The friend check decides which lobby setting governs the invite. A missing friends
			// list or uid list counts as not a friend.
			var isInvitingUserFriend = userModel.friendsData != null && userModel.friendsData.uids != null
				&& userModel.friendsData.uids.Exists (uid => uid == inviteUserResponse.invitingUser.uid);
			var isChallangeRequestEnabled = isInvitingUserFriend ? 
				lobbyModel.IsChallengeRequestsEnabledForFriends : lobbyModel.IsChallengeRequestsEnabled;
			if (!isChallangeRequestEnabled) 
				return;

			var isGameInProgress = gameModel.IsGameInProgress();
			var couldNotAffordBet = inviteUserResponse.table.bet > userModel.user.chips;
			var isTableClosed = inviteUserResponse.table.IsClosed;
			var isTableEmpty = inviteUserResponse.players.Count == 0;

			var isInvitingUserOwnPlayer =  inviteUserResponse.invitingUser.uid == userModel.user.uid;
			var isInvitingUserNull = inviteUserResponse.GetInvitingUser () == null;
			var isPlayerLeftTableNow = inviteUserResponse.table.tableId == gameModel.lastPlayedTableId;
			var isResponseStale = inviteUserResponse.IsStale (inviteUserResponse.table.gameStartTime);
			// Any one of these drops the invite silently: the player is mid-game, the player
			// cannot cover the bet, or the table is closed or empty. It is also dropped when the
			// invite comes from the player, has no inviting user, is for the table last played, or
			// is stale against the table's start time.
			if ( isGameInProgress || couldNotAffordBet || isTableClosed || isTableEmpty || isInvitingUserOwnPlayer ||
					isInvitingUserNull || isPlayerLeftTableNow || isResponseStale ) 
				return;

			if(inviteUserResponse.table.isPrivate)
				lobbyModel.PrivateChallengeRequests.Enqueue (inviteUserResponse);
			else
				lobbyModel.ChallengeRequests.Enqueue (inviteUserResponse);
		}
	}
}
