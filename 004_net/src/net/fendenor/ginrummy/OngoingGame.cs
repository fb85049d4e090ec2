/*
 * Serializable data classes for a game in progress and a finished round: table cards, turn timing,
 * the user's hand and scores, held as integer card indices, numeric ids and plain strings so that
 * a JSON serializer can fill them.
 */
using System;
using System.Collections.Generic;
using net.fendenor.ginrummy.director;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class OngoingGame
	{
		public const string GAME_STATE_PLAYING = "PLAYING";
		public const string GAME_STATE_WAITING_MELD = "WAITING_MELD";
		public const string GAME_STATE_PREPARING_NEXT_ROUND = "PREPARING_NEXT_ROUND";

		public DeckModel desktop;
		public int gameId;
		public string gameState;
		public int roundId;
		public TurnInfo turnInfo;
		public UserHandData userHand;
		public List<int> gameScores;
	}

	[Serializable]
	public class DeckModel
	{
		public int stackCount;
		public List<int> discardedCards;
		public int topCard;
	}

	[Serializable]
	public class TurnInfo
	{
		public int turnId;
		public List<int> firstDrawCards;
		public long currentPlayerId;
		public int remainingSeconds;
		public string turnState;

		public enum State
		{
			FIRST_CARD_TAKE,
			PLAY_TIME
		}

		private const string TurnStateFirstTake = "FIRST_CARD_TAKE";
		private const string TurnStatePlayTime = "PLAY_TIME";

		/// <summary>
		/// Any turnState other than "FIRST_CARD_TAKE" reads as PLAY_TIME, including unknown values;
		/// turnState must not be null, since Equals is called on it.
		/// </summary>
		public State TurnState
		{
			get { return turnState.Equals (TurnStateFirstTake) ? State.FIRST_CARD_TAKE : State.PLAY_TIME; }
		}

		public bool isFirstOrSecondTurn()
		{
			return (turnId == 1 || turnId == 2);
		}
	}

	[Serializable]
	public class RoundResult
	{
		public Scores scores;
		public List<UserHandData> hands;
		public long meltUser;
	}

	[Serializable]
	public class Scores
	{
		public List<int> scores;
		public string scoreType;
	}
}
