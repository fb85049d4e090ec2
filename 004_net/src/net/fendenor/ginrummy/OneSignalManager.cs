/*
 * Keeps user tags on the injected OneSignal service in step with login, ban, profile update and
 * end-of-game signals, which PostConstruct subscribes to. Login sends status, level, balance and a
 * per-day login count; a ban replaces Status with the ban code and deletes the other tags. Daily
 * profit is chips minus a starting balance saved in PlayerPrefs at the first login of each day,
 * where the day's login count and date are also kept.
 */
using UnityEngine;
using System.Collections.Generic;
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.logger;
using System;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
	public class OneSignalManager 
	{
		private sealed class Keys
		{
			public const string LAST_LOGIN = "LastLogin";
			public const string LOGIN_COUNT = "LoginCount";
			public const string STARTING_BALANCE = "StartingBalance";
		}

		private sealed class Tags
		{
			public const string STATUS = "Status";
			public const string DAILY_LOGIN = "DailyLogin" ;
			public const string DAILY_PROFIT = "DailyProfit"; 
			public const string LEVEL = "Level";
			public const string BALANCE = "CoinBalance";
			public const string GAME_COUNT = "GameCount";
		}

		[Inject]
		public LoginSuccessSignal loginSuccessSignal { get; set; }

		[Inject]
		public IOneSignal OneSignal { get; set; }

		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public UpdateProfileViewSignal UpdateProfileViewSignal { get; set; }
		
		[Inject]
		public IPeakLogger PeakLogger { get; set;}

		[Inject]
		public LoginFailedBecauseOfBanSignal LoginFailedBecauseOfBanSignal { get; set; }

		[Inject]
		public EndGameSignal endGameSignal { get; set; }

		public const string MissingBanCode = "MissingBanCode";

		[PostConstruct]
		public void PostConstruct()
		{
			loginSuccessSignal.AddListener(LoginSuccess);
			LoginFailedBecauseOfBanSignal.AddListener (OnLoginFailedBecauseOfBan);
			UpdateProfileViewSignal.AddListener (OnUpdateProfileViewSignal);
			endGameSignal.AddListener (OnEndGame);
		}

		private void OnLoginFailedBecauseOfBan( UserBan userBan )
		{
			// A null ban still sets Status, using MissingBanCode in place of a code.
			string banCodeStr = userBan == null ? MissingBanCode : userBan.banCode.ToString ();
			Dictionary<string,string> tags = new Dictionary<string, string> ()
			{
				{ Tags.STATUS, banCodeStr }
			};
			OneSignal.SendTags (tags);

			List< string > tagsKeys = new List< string >()
			{
				Tags.LEVEL,
				Tags.DAILY_LOGIN,
				Tags.BALANCE,
				Tags.DAILY_PROFIT
			};

			OneSignal.DeleteTags (tagsKeys);
		}

		private void OnEndGame(EndGameResponse endGameResponse) 
		{
			if (userModel.user == null)
			{
				return;
			}
			OneSignal.SendTag (Tags.GAME_COUNT, userModel.user.gameCount.ToString());
		}

		private void OnUpdateProfileViewSignal ( long amountChange, bool isCoinAmountChanged )
		{
			if ( userModel.user == null )
			{
				return;
			}
			// With no saved starting balance the profit is the whole chip count; 1500 chips
			// against a saved 1000 sends 500, and a loss sends a negative value.
			long startingBalance = PlayerPrefsUtil.GetLong(Keys.STARTING_BALANCE, 0);
			long dailyProfit = userModel.user.chips - startingBalance;
			OneSignal.SendTag ( Tags.DAILY_PROFIT , dailyProfit.ToString() );
		}

		private void LoginSuccess(LoginType type, LoginResponse loginResponse)
		{
			if (userModel.user == null)
			{
				PeakLogger.W("User is null, cancelling one signal tag sending.");
				return; 
			}
			// Must run before GetLoginCount, which moves LAST_LOGIN to today; in the other order
			// the first login of a day would look like a repeat and the starting balance would not
			// be saved.
			SaveStartingBalance ();
			Dictionary<string,string> tags = new Dictionary<string, string> ()
			{
				{ Tags.STATUS, userModel.user.status.ToString() },
				{ Tags.LEVEL,  userModel.user.level.ToString()},
				{ Tags.DAILY_LOGIN , GetLoginCount().ToString() },
				{ Tags.BALANCE, userModel.user.chips.ToString()}
			};
			OneSignal.SendTags (tags);
		}

		private int GetLoginCount()
		{
			DateTime lastLogin = PlayerPrefsUtil.GetDateTime(Keys.LAST_LOGIN) ;
			// Counts logins per calendar day: the third login today returns 3, while the first
			// login of a new day resets the count to 1 and stores today as the date.
			if ( lastLogin.Equals( DateTime.Today ))
			{
				int dailyLoginCount = PlayerPrefs.GetInt(Keys.LOGIN_COUNT) + 1;
				PlayerPrefs.SetInt( Keys.LOGIN_COUNT , dailyLoginCount );
				return dailyLoginCount;
			} else {
				PlayerPrefs.SetInt ( Keys.LOGIN_COUNT , 1 );
				PlayerPrefsUtil.SetDateTime( Keys.LAST_LOGIN, DateTime.Today);
				return 1;
			}
		}

		private void SaveStartingBalance()
		{
			DateTime lastLogin = PlayerPrefsUtil.GetDateTime(Keys.LAST_LOGIN);
			if (!lastLogin.Equals (DateTime.Today)) {
				PlayerPrefsUtil.SetLong(Keys.STARTING_BALANCE, userModel.user.chips);
			}
		}
	}
}
