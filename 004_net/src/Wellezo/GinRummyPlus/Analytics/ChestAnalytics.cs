/*
 * Builds analytics payloads for chest events and sends each one through the injected track
 * manager's SendChestEvent. Each payload carries the user level, a Taxonomy and one extra context
 * string. Each public method collects these pieces from private formatters, which read the
 * injected user, chest and tournament models and the top camera scene. Most formatters share one
 * StringBuilder: each clears it, then calls ToString before returning, so its result is a finished
 * string before the next formatter reuses the buffer. Rewards are copied into ChestRewardsForEvent
 * and written as JSON.
 */
using System;
using System.Collections.Generic;
using System.Text;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.tournament;
using UnityEngine;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.GinRummyPlus.Analytics
{
	public class ChestAnalytics
	{
		/// <summary>
		/// Separator between fields in several composed strings, and between slots in
		/// GetAllChestsFormatted.
		/// </summary>
		private const string Delimiter = ":";

		/// <summary>
		/// Values returned by GetChestLocation: room when the top scene is a game, lobby otherwise.
		/// </summary>
		private const string LocationRoom = "room";
		private const string LocationLobby = "lobby";
		/// <summary>
		/// Scratch buffer shared by the formatters; each sets Length to 0 before appending, so a
		/// formatter must not call another buffer-using formatter midway or its partial text is
		/// wiped.
		/// </summary>
		private readonly StringBuilder StringBuilder = new StringBuilder();
		
		[Inject] public IZTrackManager ZTrackManager { get; set; }
		[Inject] public UserModel UserModel { get; set; }
		[Inject] public ChestModel ChestModel { get; set; }
		[Inject] public TournamentModel TournamentModel { get; set; }

		public void SendChestWinEvent(ChestWonResponse response)
		{
			var level = GetUserLevel();
			// The taxonomy takes the phase string, this chest as type-level, all slots, whether
			// the chest came from a tournament, and the current tournament id.
			var taxonomy = new Taxonomy("win", GetChestFormatted(response.chest), GetAllChestsFormatted(), GetChestSource(response), GetTournamentId());
			// Extra context is gameId-won or gameId-lost from CanBeClaimed, e.g. claimable game 12
			// gives "12-won".
			var gameState = GetGameIdAndChestState(response.gameId, response.CanBeClaimed);
			ZTrackManager.SendChestEvent(level, taxonomy, gameState);
		}

		public void SendChestUnlockPopupOpenedEvent(UserChest chest, bool isAnotherChestActive)
		{
			GetChestLocation();
			
			var level = GetUserLevel();
			// The fourth field says whether another chest is active; the fifth is remaining:total
			// time, e.g. "3600:14400".
			var taxonomy = new Taxonomy("chest_unlock_start1", GetChestFormatted(chest), GetAllChestsFormatted(),
				isAnotherChestActive ? "active_chest_exists" : "no_active_chest", GetRemainingAndTotalTimeForChest(chest));
			var location = GetChestLocation();
			ZTrackManager.SendChestEvent(level, taxonomy, location);
		}

		public void SendChestUnlockedEvent(UserChest chest)
		{
			GetChestLocation();

			var level = GetUserLevel();
			var taxonomy = new Taxonomy("chest_unlock_start2", GetChestFormatted(chest), GetAllChestsFormatted(), string.Empty,
                GetRemainingAndTotalTimeForChest(chest));
			var location = GetChestLocation();
			ZTrackManager.SendChestEvent(level, taxonomy, location);
		}

		public void SendChestOpenPopupOpenedEvent(UserChest chest)
		{
			GetChestLocation();
			
			var level = GetUserLevel();
			var taxonomy = new Taxonomy("chest_open1", GetChestFormatted(chest), GetAllChestsFormatted(),
				string.Empty, GetRemainingAndTotalTimeForChest(chest));
			// Context here is price then location, e.g. 30 gems in the lobby gives "30:lobby".
			var location = GetChestLocationAndPrice(chest.gemsToUnlock);
			ZTrackManager.SendChestEvent(level, taxonomy, location);
		}

		public void SendChestOpenedEvent(ChestOpenResponse chest)
		{
			GetChestLocation();
			
			var level = GetUserLevel();
			// The fourth field carries the rewards as comma-free JSON from GetChestRewards.
			var taxonomy = new Taxonomy("chest_open2", GetChestFormatted(chest), GetAllChestsFormatted(),
				GetChestRewards(chest), GetRemainingAndTotalTimeForChest(chest));
			var location = GetChestLocationAndPrice(chest.gemsCost);
			ZTrackManager.SendChestEvent(level, taxonomy, location);
		}

		private string GetChestLocation()
		{
			// Decided from the topmost camera scene; IsGame true maps to room.
			var type = GinCamera.GetTopScene();
			return type.IsGame() ? LocationRoom : LocationLobby;
		}

		private string GetChestLocationAndPrice(int price)
		{
			StringBuilder.Length = 0;
			return StringBuilder.AppendFormat("{0}{1}{2}", price, Delimiter, GetChestLocation()).ToString();
		}

		private string GetChestRewards(ChestOpenResponse chest)
		{
			var obj = new ChestRewardsForEvent(chest);
			// JsonUtility writes only the public fields of ChestRewardsForEvent, so its private
			// StringBuilder is left out; every comma then becomes a hyphen, e.g.
			// {"chip":100-"xp":5...}.
			var json = JsonUtility.ToJson(obj);
			return json.Replace(',', '-');
		}

		private string GetRemainingAndTotalTimeForChest(UserChest chest)
		{
			StringBuilder.Length = 0;
			return StringBuilder.AppendFormat("{0}{1}{2}", chest.remainingSeconds, Delimiter, chest.totalTime).ToString();
		}

		private string GetRemainingAndTotalTimeForChest(ChestOpenResponse chest)
		{
			StringBuilder.Length = 0;
			return StringBuilder.AppendFormat("{0}{1}{2}", chest.remainingTime, Delimiter, chest.totalTime).ToString();
		}

		private string GetGameIdAndChestState(int gameId, bool canBeClaimed)
		{
			StringBuilder.Length = 0;
			return StringBuilder.AppendFormat("{0}-{1}", gameId, canBeClaimed ? "won" : "lost").ToString();
		}
		
		private int GetUserLevel()
		{
			// Reports level 0 when the user model has no user yet, instead of dereferencing null.
			return UserModel.user == null ? 0 : UserModel.user.level;
		}

		private string GetChestFormatted(string chestType, int chestLevel)
		{
			// Produces type-level, e.g. GOLD and 4 give "GOLD-4"; both overloads below feed this
			// one.
			StringBuilder.Length = 0;
			return StringBuilder.AppendFormat("{0}-{1}", chestType, chestLevel).ToString();
		}

		private string GetChestFormatted(UserChest chest)
		{
			return GetChestFormatted(chest.chestType, chest.level);
		}

		private string GetChestFormatted(ChestOpenResponse chest)
		{
			return GetChestFormatted(chest.chestType, chest.level);
		}

		/// <summary>
		/// Walks slots 0 to MaxChestCount - 1 in order and writes an empty slot as null. For
		/// example, GOLD 4, empty, SILVER 2 builds "GOLD-4:null:SILVER-2:", and Remove then drops
		/// the trailing delimiter.
		/// </summary>
		private string GetAllChestsFormatted()
		{
			const int MaxChestCount = ChestConstants.MaxChestCount;

			StringBuilder.Length = 0;
			for (var i = 0; i < MaxChestCount; i++)
			{
				var chest = ChestModel.GetChestByOrder(i);
				if (chest == null)
				{
					StringBuilder.Append("null");
				}
				else
				{
					StringBuilder.Append(chest.chestType).Append("-").Append(chest.level);
				}

				StringBuilder.Append(Delimiter);
			}

			var result = StringBuilder.ToString();
			result = result.Remove(result.Length - 1);

			return result;
		}

		private string GetChestSource(ChestWonResponse response)
		{
			// The source comes from the chest's own isTournament flag, not from the tournament
			// model.
			return response.chest.isTournament ? "tournament" : "normal_game";
		}

		private string GetTournamentId()
		{
			// Sent as text whether or not this chest came from a tournament.
			return TournamentModel.UserTournamentId.ToString();
		}

		/// <summary>
		/// Serializable snapshot of one open response's rewards, flattened into fixed fields so
		/// JsonUtility can write it.
		/// </summary>
		[Serializable]
		public class ChestRewardsForEvent
		{
			public long chip;
			public int xp;
			public int privateTable;
			public int autoSort;
			public int chat;
			public int gem;
			public string[] gifts;
			public string flag;

			private StringBuilder StringBuilder = new StringBuilder();
			
			public ChestRewardsForEvent(ChestOpenResponse res)
			{
				chip = res.chipsReward;
				xp = res.xpReward;
				// Feature rewards are looked up by their ChestConstants reward-type key.
				privateTable = res.GetRewardAmount(ChestConstants.RewardPrivateTable);
				autoSort = res.GetRewardAmount(ChestConstants.RewardAutoSort);
				chat = res.GetRewardAmount(ChestConstants.RewardChat);
				gem = res.GetRewardAmount(ChestConstants.RewardGem);
				gifts = GetGifts(res);
				flag = GetFlagIfExists(res);
			}

			/// <summary>
			/// Returns null when the response has no random rewards; otherwise returns an array,
			/// possibly empty, with an amount-giftType entry for each gift reward.
			/// </summary>
			private string[] GetGifts(ChestOpenResponse res)
			{
				var giftList = new List<string>();
				
				if (res.randomRewards == null)
					return null;

				foreach (var reward in res.randomRewards)
				{
					if (reward.IsGift)
						giftList.Add(reward.amount + "-" + reward.giftType);
				}
				return giftList.ToArray();
			}

			/// <summary>
			/// Returns the flag of the first FLAG reward, or an empty string when there is none or
			/// no random rewards.
			/// </summary>
			private string GetFlagIfExists(ChestOpenResponse res)
			{
				var returnValue = string.Empty;
				if (res.randomRewards == null)
					return returnValue;

				foreach (var reward in res.randomRewards)
				{
					if (ChestConstants.RewardFlag.Equals(reward.type))
					{
						return reward.flag;
					}
				}
				return returnValue;
			}
		}
	}
}
