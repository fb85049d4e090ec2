/*
 * Sends each step of the first-user funnel, from app init through socket, login, lobby and
 * tutorial to game end, as first-user events through one private sender. SendEndGame then writes a
 * PlayerPrefs key. Once that key exists the sender drops every later event, so the funnel is
 * reported once per device until the key is deleted.
 */
using net.fendenor.ginrummy;
using UnityEngine;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.GinRummyPlus.Analytics
{
	public class FirstUserAnalytics
	{
		public void SendIntroButton(string state)
		{
			this.SendFirstUserEvent(state, null);
		}

		public void SendAppInit()
		{
			this.SendFirstUserEvent("app_init", null);
		}

		public void SendSocketConnect()
		{
			this.SendFirstUserEvent("socket", null);
		}

		public void SendLoginData()
		{
			this.SendFirstUserEvent("php", null);
		}

		public void SendSocketLogin()
		{
			this.SendFirstUserEvent("java", null);
		}

		public void SendLobby()
		{
			this.SendFirstUserEvent("lobby", null);
		}

		public void SendTutorial(bool playTutorial)
		{
			string action = playTutorial ? "accept" : "reject";
			this.SendFirstUserEvent("tutorial", action);
		}

		public void SendGameStartPopup(bool didStart)
		{
			string action = didStart ? "start" : "leave";
			this.SendFirstUserEvent("game_start_pop_up", action);
		}

		public void SendEndGame(string reason)
		{
			// The event is sent before the key is written so game_end itself still goes out;
			// swapping these lines would suppress it.
			this.SendFirstUserEvent("game_end", reason);
			PlayerPrefs.SetInt("firstUserAnalyticsKey", 1);
		}

		private void SendFirstUserEvent(string state, string action = null)
		{
			// A null zTrackHelper drops the event silently; zTrackManager and userModel are not
			// checked.
			if (this.zTrackHelper == null)
			{
				return;
			}
			// HasKey ignores the stored value, so any value under this key blocks events.
			if (PlayerPrefs.HasKey("firstUserAnalyticsKey"))
			{
				return;
			}
			Taxonomy taxonomyData = new Taxonomy(state, action, string.Empty, string.Empty, this.zTrackHelper.GetUserChipGemLevel());
			this.zTrackManager.SendFirstUserEvent(taxonomyData, this.userModel.firstUserFunnelId);
		}

		[Inject]
		public IZTrackManager zTrackManager { get; set; }

		[Inject]
		public ZTrackHelper zTrackHelper { get; set; }

		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public GameModel gameModel { get; set; }

		private const string firstUserAnalyticsKey = "firstUserAnalyticsKey";
	}
}
