/*
 * Fills the meld screen's side panel with both players' pictures, scores, crowns and win-streak
 * flames, in response to round end, game end and score refresh calls. OnRoundFinish loads the
 * pictures, writes per-round scores and hides both crowns. OnEndGame or UpdateScores can then
 * enable one crown through SetCrowns. All values come from the injected GameModel and UserModel,
 * and the opponent falls back to the previously played one when no current opponent is set.
 */
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class MeldRightPanel : View
    {
        public RawImage opponentImage;
        public TextMeshProUGUI opponentScore;
        public Image opponentCrown;

        public RawImage playerImage;
        public TextMeshProUGUI playerScore;
        public Image playerCrown;

        [SerializeField] private WinStreak opponentWinStreakFlame;
        [SerializeField] private WinStreak playerWinStreakFlame;

        [Inject] public GameModel gameModel { get; set; }
        [Inject] public UserModel userModel { get; set; }
        [Inject] public PictureUtil pictureUtil { get; set; }

        public void OnRoundFinish(RoundFinishResponse response)
        {
            // Falls back to previouslyPlayedOpponent when gameModel.Opponent is null, so a picture
            // is still requested.
            User user = gameModel.Opponent ?? gameModel.previouslyPlayedOpponent;
            pictureUtil.RequestUserProfilePicture(user, opponentImage);
            pictureUtil.RequestUserProfilePicture(userModel.user, playerImage);
            int position = gameModel.Player.position;
            // With two seats this flips the index: position 0 gives 1 and position 1 gives 0.
            int oppPosition = (position + 1) % 2;
            int playerScore = response.roundResult.scores.scores[position];
            int opponentScore = response.roundResult.scores.scores[oppPosition];
            // The round figure is the model's total minus the response value: a total of 60 with
            // 45 in the response shows 15. These locals shadow the score fields, which is why the
            // assignments below use this.
            int oppRoundScore = (int)gameModel.GetOpponentScore() - opponentScore;
            int playerRoundScore = (int)gameModel.Player.score - playerScore;
            this.opponentScore.text = oppRoundScore.ToString();
            this.playerScore.text = playerRoundScore.ToString();
            // Both crowns are hidden here, and only SetCrowns turns one back on afterwards.
            opponentCrown.enabled = false;
            playerCrown.enabled = false;
        }
        
        public void ShowWinStreaksBeforeGameResult()
        {
            // Shows the counts stored at game start, whereas ShowWinStreaksAfterGameResult passes
            // the user objects themselves.
            var opponentWinCount = gameModel.GetOpponentWinCountOnGameStart();
            var playerWinCount = gameModel.GetPlayerWinCountOnGameStart();
            playerWinStreakFlame.Show(playerWinCount);
            opponentWinStreakFlame.Show(opponentWinCount);
        }

        public void ShowWinStreaksAfterGameResult()
        {
            var opponent = gameModel.GetCurrentOrPreviousOpponent();
            playerWinStreakFlame.Show(userModel.user);
            opponentWinStreakFlame.Show(opponent);
        }

        public void OnEndGame(EndGameResponse response)
        {
            // The winner string is compared with the player's uid, so any other value hands the
            // crown to the opponent.
            SetCrowns(response.winner.Equals(gameModel.Player.uid.ToString()));
        }

        /// <summary>
        /// Only ever enables a crown, so it depends on OnRoundFinish having hidden both first. A
        /// crown reference that is null is skipped.
        /// </summary>
        private void SetCrowns(bool didPlayerWin)
        {
            if (didPlayerWin)
            {
                if (playerCrown != null)
                {
                    playerCrown.enabled = true;
                }
            }
            else 
            {
                if (opponentCrown != null)
                {
                    opponentCrown.enabled = true;
                }
            }
        }
        
        /// <summary>
        /// Writes running totals rather than round differences. The opponent text is left unchanged
        /// when there is no current opponent, and a true flag gives the crown to the opponent.
        /// </summary>
        public void UpdateScores(bool leaveTableReceivedBecauseOfNotEnoughChips)
        {
            var opponent = gameModel.Opponent;
            if (opponent != null)
            {
                opponentScore.text = opponent.score.ToString();    
            }
            playerScore.text = gameModel.Player.score.ToString();    
            
            if (leaveTableReceivedBecauseOfNotEnoughChips)
            {
                SetCrowns(false);
            }
        }
    }
}
