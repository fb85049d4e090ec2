/*
 * Reports settings to tracking. Each public method builds a Taxonomy whose last field is the
 * user's chips, gems and level from ZTrackHelper, then sends it through SendSettingsEvent. Game
 * settings become a semicolon-separated list of name:value pairs; profile settings become a
 * shorter list for flag and crown.
 */
namespace Wellezo.GinRummyPlus.Analytics
{
	using Wellezo.Dravalin.Services.Track;

	public class SettingsAnalytics
	{
		public SettingsAnalytics()
		{
		}

		[Inject]
		public net.fendenor.ginrummy.IZTrackManager ZTrackManager { get; set; }

        [Inject]
        public ZTrackHelper ZTrackHelper { get; set; }

        [Inject]
		public net.fendenor.ginrummy.UserModel UserModel { get; set; }

		[Inject]
		public net.fendenor.ginrummy.SettingsModel SettingsModel { get; set; }

		/// <summary>
		/// Filled by string.Format with booleans, which print as "True" or "False", giving for
		/// example "sound:True;vibration:False;…".
		/// </summary>
		static string gameSettingsFormatString = "sound:{0};vibration:{1};emoji:{2};notifications:{3};friend_requests:{4};challenge_requests:{5};anims_on_meld:{6}";
		static string profileSettingsFormatString = "show_flag:{0};show_crown:{1}";

		public void SendSettingsGameEvent()
		{
			Taxonomy taxonomy = new Taxonomy(null, null, null, GetGameSettingsString(), ZTrackHelper.GetUserChipGemLevel());
			ZTrackManager.SendSettingsEvent(null, taxonomy);
		}

		private string GetGameSettingsString()
		{
			return string.Format(gameSettingsFormatString, SettingsModel.SoundOn, SettingsModel.VibrationOn, SettingsModel.ChatOn, SettingsModel.NotificationOn, SettingsModel.FriendRequestOn, SettingsModel.ChallengeOn, SettingsModel.MeldTextsOn);
		}

		public void SendSettingsProfileEvent()
		{
			Taxonomy taxonomy = new Taxonomy("profile", null, null, GetProfileSettingsString(), ZTrackHelper.GetUserChipGemLevel());
			ZTrackManager.SendSettingsEvent(null, taxonomy);
		}

		private string GetProfileSettingsString()
		{
			// With no user loaded the profile detail is an empty string.
			if (UserModel.user == null)
			{
				return string.Empty;
			}

			// A missing flag or crown string is reported as "unavailable" instead of its on/off
			// state, so an unset flag gives "show_flag:unavailable".
			string flag = string.IsNullOrEmpty(UserModel.user.Flag)? "unavailable" : UserModel.user.IsFlagEnabled.ToString();
			string crown = string.IsNullOrEmpty(UserModel.user.Crown)? "unavailable" : UserModel.user.IsCrownEnabled.ToString();

			return string.Format(profileSettingsFormatString, flag, crown);
		}

		public void SendSettingsNotificationListEvent(bool isCreate, int selectedFriendCount)
		{
			Taxonomy taxonomy = new Taxonomy("notification_list", isCreate ? "create" : "edit", null, null, ZTrackHelper.GetUserChipGemLevel());
			// Unlike the other settings events, this one passes the selected friend count as the
			// first argument instead of null.
			ZTrackManager.SendSettingsEvent(selectedFriendCount, taxonomy);
		}
	}
}
