/*
 * Builds local notification texts for game start, game end, round finish and turn change events
 * and shows them through the injected notification service, but only while coroutineRunner reports
 * the application as paused; in the foreground each method returns without showing anything.
 */
using net.fendenor.ginrummy.analytics;
using net.fendenor.gaminglib.util;
using UnityEngine;
using System;
using net.fendenor.gaminglib;

namespace net.fendenor.ginrummy
{
	public class LocalNotificationHelper
	{
		private const string turnChangeNotificationMessage = "Hey {0}, Now It's your turn versus {1}.";
		private const string defaultOpponentName = "your opponent";
		[Inject]
		public INotificationService notificationService{ set; get; }
		[Inject]
		public ICoroutineRunner coroutineRunner{ set; get; }
		[Inject]
		public UserModel userModel{ set; get; }
		[Inject]
		public GameModel gameModel{ set; get; }

		public void SendGameStartNotification()
		{
			if (!coroutineRunner.isApplicationPaused)
			{
				return;
			}
			notificationService.ShowLocalNotification("Gin Rummy Plus", "Hurry Up! New round has begun...");
		}

		public void SendGameEndNotification(EndGameResponse endGameResponse)
		{
			if (!coroutineRunner.isApplicationPaused)
			{
				return;
			}
			if (string.Equals(endGameResponse.winner, userModel.UserId))
			{
				notificationService.ShowLocalNotification("Gin Rummy Plus", "Congratulations, opponent surrendered due to your spectacular gin rummy skills.");
			}
			else
			{
				// Sums slots 0 and 1 of each round's scores and reports the larger total first;
				// rounds {30, 10} and {5, 40} give totals 35 and 50, shown as 50 vs 35.
				int selfScore = 0;
				int opponentScore = 0;
				foreach (RoundResult roundResult in endGameResponse.roundResults)
				{
					selfScore += roundResult.scores.scores[0];
					opponentScore += roundResult.scores.scores[1];
				}
				notificationService.ShowLocalNotification ("Gin Rummy Plus", string.Format ("What a tough break! Opponent won while you weren't at the table, score {0} vs {1}", Math.Max (selfScore, opponentScore), Math.Min (selfScore, opponentScore)));
			}
		}

		public void SendRoundFinishNotification(RoundFinishResponse roundFinishResponse)
		{
			if (!coroutineRunner.isApplicationPaused)
			{
				return;
			}
			User opponent = gameModel.Opponent;
			if (opponent == null)
			{
				return;
			}
			// Only a round the opponent melted produces a notification.
			if (roundFinishResponse.roundResult.meltUser != opponent.uid)
			{
				return;
			}
			User self = gameModel.Player;
			if (self == null)
			{
				return;
			}
			// New totals are each user's stored score plus this round's score at their position;
			// if either reaches the threshold from Table.GetGameType, nothing is shown.
			int opponentScore = (int) opponent.score + roundFinishResponse.roundResult.scores.scores[opponent.position];
			int selfScore = (int) self.score + roundFinishResponse.roundResult.scores.scores[self.position];
			int gameType = Table.GetGameType(gameModel.TableInfo.gameType);
			bool isGameFinished = selfScore >= gameType || opponentScore >= gameType;
			if (isGameFinished)
			{
				return;
			}
			// A result that is neither gin nor knock is reported as undercut.
			string notificationResultType = roundFinishResponse.IsRoundResultTypeGin ? "gin" :
				roundFinishResponse.IsRoundResultTypeKnock ? "knock" : "undercut";
			notificationService.ShowLocalNotification("Gin Rummy Plus", string.Format("Opponent {0} while you weren't at the table, don't be late for next round...", notificationResultType));
		}
		public void SendTurnChangeNotification(TurnChangeResponse turnChangeResponse)
		{
			// Only fires when the turn passed to this user; without a known opponent the name
			// falls back to defaultOpponentName.
			if (coroutineRunner.isApplicationPaused && turnChangeResponse.turnInfo.currentPlayerId == userModel.user.uid)
			{
				string opponentName = defaultOpponentName;
				if (gameModel.Opponent != null)
				{
					opponentName = gameModel.Opponent.name;
				}
                notificationService.ShowLocalNotification("Gin Rummy Plus", string.Format(turnChangeNotificationMessage, userModel.user.name, opponentName));
            }
		}
	}
}
