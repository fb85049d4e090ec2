/*
 * Fills one row of a score list with the row number and a trailing dot, both scores, and green for
 * the higher score.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class ScoreLine : MonoBehaviour
    {
        public TextMeshProUGUI lineText;
        public TextMeshProUGUI playerScoreText;
        public TextMeshProUGUI opponentPlayerScoreText;

        public void SetLine(int playerScore, int opponentPlayerScore, int lineNo)
        {
            // Ties fall into the else branch, so 50 against 50 shows the opponent's score in
            // green.
            if (playerScore > opponentPlayerScore)
            {
                playerScoreText.color = Color.green;
                opponentPlayerScoreText.color = Color.white;
            }
            else
            {
                playerScoreText.color = Color.white;
                opponentPlayerScoreText.color = Color.green;
            }

            playerScoreText.text = playerScore.ToString();
            opponentPlayerScoreText.text = opponentPlayerScore.ToString();
            lineText.text = lineNo.ToString() + ".";
        }
    }
}
