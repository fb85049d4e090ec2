/*
 * Plays an animated emoticon from the server when chat is on and the response succeeded. It plays
 * only if the emoticon comes from the player, from the current opponent, or from anyone while no
 * opponent is set.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class EmoticonResponseCommand : Command
	{
		[Inject]
		public EmoticonResponse emoticonResponse { get; set; }
		[Inject]
		public AnimatedEmoticonSignal animatedEmoticonSignal { get; set; }
		[Inject]
		public UserModel userModel { get; set; }
		[Inject]
		public GameModel gameModel { get; set; }
		[Inject]
		public SettingsModel settingsModel { get; set; }


		public override void Execute()
		{
			if (!settingsModel.ChatOn || !emoticonResponse.isSuccess()) 
				return;

			User opponent = gameModel.Opponent;
			
			if(emoticonResponse.fromUser.uid.Equals(userModel.user.uid) || opponent == null || emoticonResponse.fromUser.uid.Equals(opponent.uid))
				animatedEmoticonSignal.Dispatch(emoticonResponse.id);
		}
	}
}
