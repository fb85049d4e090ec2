/*
 * Renders one tournament friend row: name, background, and either a progress display or a winner
 * banner with chip winnings, plus an optional pulsing best-record badge. SetData is for friends
 * and SetAsPlayer is for the local player. Both start with Reset, which kills the looping tweens
 * and hides every optional part, because cell views are reused for other rows.
 */
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using net.fendenor.ginrummy.extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentFriendCell : EnhancedScrollerCellView
    {
        [SerializeField] private TextMeshProUGUI friendName;
        [SerializeField] private TextMeshProUGUI friendWinnerAmount;

        [SerializeField] private GameObject winnerParent;
        [SerializeField] private GameObject progressParent;
        [SerializeField] private Image      progressStepImage;
        [SerializeField] private Image      progressRoundImage;
        [SerializeField] private Sprite[]   stepImages;
        [SerializeField] private Sprite[]   roundImages;
        [SerializeField] private RectTransform winnerBackground;
        [SerializeField] private GameObject bestRecord;
        [SerializeField] private Image      cellBackground;

        [SerializeField] private Sprite defaultBackgroundSprite;
        [SerializeField] private Sprite playerBackgroundSprite;

        public RawImage cellProfileImage;

        /// <summary>
        /// Both sequences loop forever, so Reset must kill them before the cell shows another row.
        /// </summary>
        private Sequence bestRecordSequence;
        private Sequence winnerBackgroundSequence;
        
        private readonly Vector3 originalBestRecordScale = new Vector3(0.8f, 0.8f, 1f);
        private readonly Vector3 targetBestRecordScale   = new Vector3(0.85f, 0.85f, 1f);
        
        /// <summary>
        /// Same tint in both; A is fully transparent and B is opaque.
        /// </summary>
        private readonly Color backgroundColorA = new Color(0.137f, 0.128f , 0.157f ,0);
        private readonly Color backgroundColorB = new Color(0.137f, 0.128f , 0.157f ,1);
        
        public void SetData(TournamentFriend friend, int index)
        {
            Reset();
            SetBackgroundColor(index);
            SetName(friend);
            SetCellVisuals(friend);
        }

        public void SetAsPlayer(TournamentFriend friend)
        {
            Reset();
            ShowAsProgress(friend);
            friendName.text                 = "YOU";
            // Opaque white lets the player sprite show in its own colors.
            cellBackground.color            = new Color(1,1,1,1);
            cellBackground.sprite           = playerBackgroundSprite;
        }

        private void SetCellVisuals(TournamentFriend friend)
        {
            if (friend.IsWinner)
            {
                ShowAsWinner(friend);
            }
            else
            {
                ShowAsProgress(friend);
            }

            if (friend.isOnBestRecord)
            {
                ShowBestRecord();
            }
        }

        private void ShowAsProgress(TournamentFriend friend)
        {
            progressParent.SetActive(true);
            // The step sprite follows wins and the round sprite changes every four wins, both
            // clamped to their arrays: 6 wins with 4 step and 3 round sprites give step 3 and
            // round 1.
            var stepSpriteIndex = Mathf.Clamp(friend.currentWinsCount, 0, stepImages.Length - 1);
            var roundSpriteIndex = Mathf.Clamp(friend.currentWinsCount / 4, 0, roundImages.Length - 1);
            progressStepImage.sprite = stepImages[stepSpriteIndex];
            progressRoundImage.sprite = roundImages[roundSpriteIndex];
        }

        private void ShowAsWinner(TournamentFriend friend)
        {
            winnerParent.SetActive(true);
            // A zero-duration tween puts the banner at -30, then after 0.2 s it rises to -13 over
            // one second.
            winnerBackground.DOAnchorPosY(-30f, 0f);
            winnerBackground.DOAnchorPosY(-13f, 1f).SetDelay(0.2f);

            // The 1.2 s pause equals the rise's delay plus its duration, so the bob starts from
            // -13 and yoyos to -17 forever; each cell draws its own 2 to 3 second duration.
            winnerBackgroundSequence = DOTween.Sequence()
                                              .Append(winnerBackground.DOAnchorPosY(-17f, Random.Range(2f, 3f))
                                                                      .SetEase(Ease.InOutSine))
                                              .PrependInterval(1.2f)
                                              .SetLoops(-1, LoopType.Yoyo);

            friendWinnerAmount.text = friend.totalChipWins.ToChipFormat();
        }

        private void SetName(TournamentFriend friend)
        {
            friendName.text = friend.info.name;
        }

        private void SetBackgroundColor(int index)
        {
            // Even indices get the opaque color; odd ones keep the transparent one set by Reset.
            if (index % 2 == 0)
            {
                cellBackground.color = backgroundColorB;
            }
        }

        private void ShowBestRecord()
        {
            bestRecord.SetActive(true);
            // Starts at 0.8 and, after a 2 s pause, pulses to 0.85 and back forever.
            bestRecord.transform.localScale = originalBestRecordScale;

            bestRecordSequence = DOTween.Sequence()
                                        .Join(bestRecord.transform.DOScale(targetBestRecordScale, 0.57f))
                                        .SetLoops(-1, LoopType.Yoyo)
                                        .PrependInterval(2f);
        }

        private void Reset()
        {
            // Stops the standalone rise tweens as well as the two looping sequences.
            winnerBackground.DOKill();
            winnerBackgroundSequence.Kill();
            bestRecordSequence.Kill();
            // ShowBestRecord changes this scale, so it is restored for reuse.
            bestRecord.transform.localScale = GinRummyConstants.VECTOR_ONE;

            winnerParent.SetActive(false);
            progressParent.SetActive(false);
            bestRecord.SetActive(false);

            cellBackground.sprite = defaultBackgroundSprite;
            cellBackground.color  = backgroundColorA;
        }
    }
}
