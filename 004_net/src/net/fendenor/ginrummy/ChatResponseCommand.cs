/*
 * Routes an incoming chat message to the screen. Text that matches an emoticon entry becomes an
 * emoticon signal and anything else becomes a chat-text signal. The sender's uid decides whether
 * it goes to the player's side or the opponent's side.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class ChatResponseCommand : Command
	{
		[Inject]
		public ChatResponse chatResponse { get; set; }
		[Inject]
		public UserModel userModel { get; set; }
		[Inject]
		public PlayerEmoticonSignal playerEmoticonSignal { get; set; }
		[Inject]
		public OpponentEmoticonSignal opponentEmoticonSignal { get; set; }
		[Inject]
		public PlayerChatSignal playerChatSignal { get; set; }
		[Inject]
		public OpponentChatSignal opponentChatSignal { get; set; }
		[Inject]
		public SettingsModel settingsModel { get; set; }
		[Inject]
		public GameModel gameModel { get; set; }


		public override void Execute()
		{
			// Chat switched off in settings, or a message starting with the system marker, is
			// ignored entirely.
			if (!settingsModel.ChatOn || chatResponse.message.StartsWith("@@system@@"))
				return;

			int emoticonId;
			User opponent = gameModel.Opponent;

			// The message is trimmed before the lookup, so surrounding spaces still match an
			// emoticon.
			if(ChatPanelView.NormalTable.TryGetFirstValue(chatResponse.message.Trim(), out emoticonId))
			{
				if(chatResponse.fromUser.uid.Equals(userModel.user.uid)){
					playerEmoticonSignal.Dispatch(emoticonId);
				}else if(opponent == null || chatResponse.fromUser.uid.Equals(opponent.uid)) {
					opponentEmoticonSignal.Dispatch(emoticonId);
				}
			}
			else{
				if(chatResponse.fromUser.uid.Equals(userModel.user.uid)){
					playerChatSignal.Dispatch(chatResponse.message.Trim());
				}else if(opponent == null ||chatResponse.fromUser.uid.Equals(opponent.uid)) {
					opponentChatSignal.Dispatch(chatResponse.message.Trim());
				}
			}
		}
		
	}
}
