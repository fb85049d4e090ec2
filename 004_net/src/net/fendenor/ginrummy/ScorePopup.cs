/*
 * Runs a dropdown score board that shows the current totals on enable and keeps a scrolling list
 * of ScoreLine rows, one per AddScoreLine call. Rows are instantiated from a prefab and numbered
 * from 1 by scoreCount. They are tracked in scoreCells, so ClearScoreBoard can destroy them and
 * restart the numbering.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace net.fendenor.ginrummy
{
    public class ScorePopup : DropdownPopup
    {
        [Inject] public UserModel userModel { get; set; }
        [Inject] public GameModel gameModel { get; set; }

        public GameObject scoreLinePrefab;
        public GameObject scrollView;
        public GameObject scrollContent;
        public TextMeshProUGUI playerScoreText;
        public TextMeshProUGUI opponentScoreText;
        public TextMeshProUGUI youText;
        public TextMeshProUGUI rivalText;
        public Button detailsButton;
        
        List<GameObject> scoreCells = new List<GameObject>();
        int scoreCount;

        override protected void OnEnable()
        {
            base.OnEnable();
            playerScoreText.text = gameModel.Player != null ? gameModel.Player.score.ToString() : "0";
            opponentScoreText.text = gameModel.Opponent != null ? gameModel.Opponent.score.ToString() : "0";
        }

        public override void OpenPopup()
        {
            base.OpenPopup();

            // A vertical normalized position of 0 scrolls to the bottom, where the newest row
            // sits.
            scrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 0f;
        }

        public void AddScore()
        {
            AddScoreLine((int)gameModel.Player.score, (int)gameModel.Opponent.score);
        }

        public void AddScore(List<int> scores)
        {
            // Needs at least two entries and a user seat of 0 or 1; a pair of zeros in the first
            // two entries adds no row.
            if(scores == null || scores.Count < 2 || userModel.user.position >= 2)
            {
                return;
            }

            if(scores[0] == 0 && scores[1] == 0)
            {
                return;
            }

            // Scores are indexed by seat: [30, 10] with the player at position 1 and the opponent
            // at 0 adds a row of 10 against 30.
            AddScoreLine(scores[gameModel.Player.position], scores[gameModel.Opponent.position]);
        }

        public void AddScoreLine(int playerScore, int opponentScore)
        {
            scoreCount++;
            GameObject cell = GameObject.Instantiate(scoreLinePrefab);
            float scoreLineHeight = cell.GetComponent<LayoutElement>().preferredHeight;

            // Content height is the row count times the prefab's preferred height, at a fixed
            // width of 310: three rows of 40 give 120.
            scrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(310f, scoreCount * scoreLineHeight);

            scoreCells.Add(cell);
            ScoreLine line = cell.GetComponent<ScoreLine>();
            line.SetLine(playerScore, opponentScore, scoreCount);

            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position.
            cell.transform.SetParent(scrollContent.transform, false);
        }

        public void ClearScoreBoard()
        {
            for (int i = scoreCells.Count-1; i >= 0; i--)
            {
                GameObject removeObj = scoreCells[i];
                GameObject.Destroy(removeObj);
            }
            scoreCells.Clear();
            scoreCount = 0;
        }
    }
}
