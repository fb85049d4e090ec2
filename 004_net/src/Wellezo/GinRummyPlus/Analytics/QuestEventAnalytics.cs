/*
 * Sends lucky-spin quest analytics. Each public method reads the current quest event response from
 * the game model and returns early when it is missing. It then builds a Taxonomy of labels and
 * values and passes it, with the event's id, to the tracking manager. Every Taxonomy ends with the
 * user's chips, gems and level from one shared helper. Most senders also require the response to
 * report success; the click event only needs it to exist.
 */
namespace Wellezo.GinRummyPlus.Analytics
{
	using net.fendenor.ginrummy;
	using net.fendenor.ginrummy.wheeloffortune;
	using System.Text;
	using Wellezo.Dravalin.Services.Track;

	public class QuestEventAnalytics
	{
		private const string Delimiter = ":";
		private readonly StringBuilder StringBuilder = new StringBuilder();

		public QuestEventAnalytics()
		{
		}

		[Inject]
		public IZTrackManager zTrackManager { get; set; }

		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public GameModel gameModel { get; set; }

		/// <summary>
		/// Returns an empty string when no user is loaded. Otherwise it joins chips, gems and level
		/// with the delimiter, so 5000, 12 and 7 give "5000:12:7".
		/// </summary>
		private string GetChipGemLevelFormatted()
		{
			if (userModel.user == null)
			{
				return string.Empty;
			}

			StringBuilder.Length = 0;
			return StringBuilder.AppendFormat("{1}{0}{2}{0}{3}", Delimiter, userModel.user.chips, userModel.user.gems, userModel.user.level).ToString();
		}

		public void SendEligiblePlayerEvent()
		{
			QuestEventResponse questEventResponse = gameModel.questEventResponse;

			if (questEventResponse == null || !questEventResponse.isSuccess())
			{
				return;
			}

			// The value is the moment the event ends: receive time plus the remaining seconds,
			// printed in the current culture's date format.
			string eventValue = questEventResponse.receiveTime.AddSeconds(questEventResponse.WOFEvent.remainingTime).ToString();
			Taxonomy taxonomy = new Taxonomy("lobby", "eligible", string.Empty, eventValue, GetChipGemLevelFormatted());

			zTrackManager.SendLuckySpinEvent(questEventResponse.WOFEvent.eventId, taxonomy);
		}

		public void SendClickEvent()
		{
			QuestEventResponse questEventResponse = gameModel.questEventResponse;

			// Only null is checked here, so a click is tracked even for a response that did not
			// report success.
			if (questEventResponse == null)
			{
				return;
			}

			Taxonomy taxonomy = new Taxonomy(string.Empty, "click", string.Empty, string.Empty, GetChipGemLevelFormatted());

			zTrackManager.SendLuckySpinEvent(questEventResponse.WOFEvent.eventId, taxonomy);
		}

		public void SendQuestEvents()
		{
			QuestEventResponse questEventResponse = gameModel.questEventResponse;

			if (questEventResponse == null || !questEventResponse.isSuccess())
			{
				return;
			}

			// Sends one challenge event per quest; an empty quest list sends nothing.
			foreach (Quest quest in questEventResponse.WOFEvent.quests)
			{
				Taxonomy taxonomy = new Taxonomy(string.Empty, "challenge", quest.missionText, quest.IsBooster? "booster" : "spin", GetChipGemLevelFormatted());

				zTrackManager.SendLuckySpinEvent(questEventResponse.WOFEvent.eventId, taxonomy);
			}
		}

		public void SendQuestCompleteEvent(Quest quest)
		{
			QuestEventResponse questEventResponse = gameModel.questEventResponse;

			if (questEventResponse == null || !questEventResponse.isSuccess()	|| quest == null)
			{
				return;
			}

			Taxonomy taxonomy = new Taxonomy(string.Empty, "complete_challenge", quest.missionText, quest.IsBooster? "booster" : "spin", GetChipGemLevelFormatted());

			zTrackManager.SendLuckySpinEvent(questEventResponse.WOFEvent.eventId, taxonomy);
		}

		public void SendPartCompleteEvent(bool isBooster)
		{
			QuestEventResponse questEventResponse = gameModel.questEventResponse;

			if (questEventResponse == null || !questEventResponse.isSuccess())
			{
				return;
			}

			Taxonomy taxonomy = new Taxonomy(string.Empty, "complete_challenge", "all", isBooster? "booster" : "spin", GetChipGemLevelFormatted());

			zTrackManager.SendLuckySpinEvent(questEventResponse.WOFEvent.eventId, taxonomy);
		}

		public void SendSpinEvent(long chip, string booster, bool isExtraSpin)
		{
			QuestEventResponse questEventResponse = gameModel.questEventResponse;

			if (questEventResponse == null || !questEventResponse.isSuccess())
			{
				return;
			}

			string value;

			// Without a booster the value is just the chip count. With one, chips and booster are
			// joined, so 2500 and "b" give "2500:b".
			if (string.IsNullOrEmpty(booster))
			{
				value = chip.ToString();
			}
			else
			{
				StringBuilder.Length = 0;
				value = StringBuilder.AppendFormat("{0}{1}{2}", chip, Delimiter, booster).ToString();
			}

			// An extra spin is labelled as such regardless of expiry; only ordinary spins say
			// whether the event has expired.
			string remarks = isExtraSpin ? "extra_spin" : questEventResponse.IsExpired ? "event_expired" : "event_not_expired";
			Taxonomy taxonomy = new Taxonomy(string.Empty, "spin", remarks, value, GetChipGemLevelFormatted());

			zTrackManager.SendLuckySpinEvent(questEventResponse.WOFEvent.eventId, taxonomy);
		}
	}
}
