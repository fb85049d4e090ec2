/*
 * Records a finished round. It stores the response, clears the win streak recovery flags and the
 * autoplay counters, adds each side's round score to their totals, and tracks knock losses. It
 * then signals listeners and sends a round end tracking event tagged gin, knock or under_cut.
 */
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.analytics;
using strange.extensions.command.impl;
using Wellezo.Dravalin.Services.Track;

namespace net.fendenor.ginrummy
{
    public class RoundFinishResponseCommand : Command
	{
		[Inject]
		public RoundFinishResponse roundFinishResponse{ get; set; }

		[Inject]
		public RoundFinishSignal roundFinishSignal { get; set; }

        [Inject]
        public GameModel gameModel{ get; set; }

        [Inject]
        public UserModel userModel{ get; set; }

        [Inject]
        public UserProfileRequestSignal userProfileRequestSignal { get; set; }
		
        [Inject]
        public IZTrackManager zTrackManager{ get; set; }

        public override void Execute()
		{
            gameModel.roundFinishResponse = roundFinishResponse;
            userModel.HasWinStreakRecoverChance = false;
            gameModel.DidOpponentRecoverWinStreak = false;
		    
		    int[] scores = roundFinishResponse.roundResult.scores.scores.ToArray();
		    // Scores are indexed by seat position. For example, scores [10, 0] with the opponent
		    // at position 0 add 10 to the opponent's total and 0 to the player's.
		    gameModel.Opponent.score += (uint) scores[gameModel.Opponent.position];
		    gameModel.Player.score += (uint) scores[gameModel.Player.position];
		    gameModel.autoPlayCount = 0;
            gameModel.opponentAutoPlayCount = 0;

            // A knock round whose meltUser is another user increases the streak; any other round
            // resets it to 0.
            if (roundFinishResponse.IsRoundResultTypeKnock && roundFinishResponse.roundResult.meltUser != userModel.user.uid)
            {
                userModel.losingStreakWithKnock++;
                // Matches only on the second such round in a row for a user with no wins, and then
                // requests the user's own profile statistics. Later rounds in the streak do not
                // equal 2, so the request is sent once per streak.
                if (userModel.losingStreakWithKnock == 2 && userModel.user.winCount == 0)
                {
                    userModel.didRequestUserStatistics = true;
                    userProfileRequestSignal.Dispatch(userModel.user.uid.ToString());
                }
            }
            else
            {
                userModel.losingStreakWithKnock = 0;
            }

		    // The signal fires after the model updates, so listeners read the new totals.
		    roundFinishSignal.Dispatch(roundFinishResponse);

		    // Any result that is neither gin nor knock is tagged under_cut.
		    string result = roundFinishResponse.IsRoundResultTypeGin ? "gin" :
                roundFinishResponse.IsRoundResultTypeKnock ? "knock" : "under_cut";
		    
		    Taxonomy gameRoundEndTaxonomy = new Taxonomy(result, string.Empty, string.Empty, string.Empty, string.Empty);
			zTrackManager.SendRoundEndEvent(gameRoundEndTaxonomy, gameModel.gameId.ToString());
		}
	}
}
