/*
 * Runs a three-page swipeable info screen about chests whose pages sit side by side in one
 * container that slides horizontally. Awake parks every animated element in a hidden start pose.
 * Start then plays the first page's intro and fills the labels from the injected chest and user
 * models; in tutorial mode it also pulses the buttons and hides the close button. The page buttons
 * go through Navigate, which moves currentIndex, plays that page's intro once and slides the
 * container, while a shared navigationDisabled flag blocks paging during intros. Exit and back
 * both leave only while the close button is active.
 */
using DG.Tweening;
using net.fendenor.ginrummy.extensions;
using Prime31;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class ChestInfoPageController : View, IBackButtonHandler
    {
        /// <summary>
        /// Indexed by page number. Navigate treats its length as the page count, and
        /// pageNavPositions is expected to hold an entry for each index.
        /// </summary>
        [SerializeField] private CanvasGroup[] pages;
        [SerializeField] private RectTransform container;
        [SerializeField] private RectTransform currentPageNavIcon;
        [SerializeField] private RectTransform[] pageNavPositions;

        [SerializeField] private TextMeshProUGUI bronzeMaxChips;
        [SerializeField] private TextMeshProUGUI bronzeMaxXp;
        [SerializeField] private TextMeshProUGUI bronzeMaxRewardCount;

        [SerializeField] private TextMeshProUGUI silverMaxChips;
        [SerializeField] private TextMeshProUGUI silverMaxXp;
        [SerializeField] private TextMeshProUGUI silverMaxRewardCount;

        [SerializeField] private TextMeshProUGUI goldenMaxChips;
        [SerializeField] private TextMeshProUGUI goldenMaxXp;
        [SerializeField] private TextMeshProUGUI goldenMaxRewardCount;

        [SerializeField] private GameObject closeButton;
        [SerializeField] private GameObject nextButton;
        [SerializeField] private GameObject previousButton;

        [SerializeField] private Animator WinStreakFlameAnimator;

        [SerializeField] private RectTransform backgroundRt;
        [SerializeField] private CanvasGroup backgroundCg;

        [SerializeField] private CanvasGroup page1item1Cg;
        [SerializeField] private CanvasGroup page1item2Cg;
        [SerializeField] private CanvasGroup page1item3Cg;
        [SerializeField] private CanvasGroup page1item4Cg;
        [SerializeField] private CanvasGroup page1item5Cg;

        [SerializeField] private RectTransform page1item1Rt;
        [SerializeField] private RectTransform page1item2Rt;
        [SerializeField] private RectTransform page1item3Rt;
        [SerializeField] private RectTransform page1item4Rt;
        [SerializeField] private RectTransform page1item5Rt;
        [SerializeField] private RectTransform page1Title;

        [SerializeField] private RectTransform page1TitleDivider;
        [SerializeField] private CanvasGroup navigationCanvasGroup;
        [SerializeField] private RectTransform giftsRt;

        [SerializeField] private RectTransform page2item1Rt;
        [SerializeField] private RectTransform page2item2Rt;
        [SerializeField] private RectTransform page2item3Rt;

        [SerializeField] private CanvasGroup page2item1Cg;
        [SerializeField] private CanvasGroup page2item2Cg;
        [SerializeField] private CanvasGroup page2item3Cg;

        [SerializeField] private TextMeshProUGUI page2subtitle;
        [SerializeField] private RectTransform page2title;

        [SerializeField] private RectTransform page3Title;
        [SerializeField] private TextMeshProUGUI page3Subtitle;
        [SerializeField] private Image page3Image;

        [SerializeField] private TextMeshProUGUI betAmountText;
        [SerializeField] private TextMeshProUGUI betAmountTextInsideImage;
        /// <summary>
        /// Needs at least four entries, because the first-page intro grows dividers 0 to 3;
        /// ResetAnimationValues collapses all of them to zero size.
        /// </summary>
        [SerializeField] private RectTransform[] page1dividers;
        /// <summary>
        /// The {0} slot receives the minimum chest bet after it has been passed through
        /// ToChipFormat.
        /// </summary>
        string betAmountTextTemplate = "WINNING STREAK METER IS AVAILABLE ON TABLES HAVING BET OF <color=#FFC700FF>{0}</color> OR HIGHER.";


        /// <summary>
        /// Zero-based page being shown. Only Navigate changes it, and it stays between 0 and
        /// pages.Length - 1.
        /// </summary>
        int currentIndex;
        /// <summary>
        /// Set while a page intro is playing and cleared by that intro's last completion callback,
        /// so Navigate ignores presses until the layout has settled.
        /// </summary>
        bool navigationDisabled;

        /// <summary>
        /// Hashed once so the flame animator's integer parameter is not looked up by string on each
        /// call.
        /// </summary>
        static readonly int winStreakAnimatorStateHash = Animator.StringToHash("state");

        public static class SceneParameter
        {
            /// <summary>
            /// Key that Start reads through GinCamera.GetParameter; when it is true the page runs
            /// in tutorial mode.
            /// </summary>
            public const string ShowTutorial = "ShowTutorial";
        }

#region injection

        [Inject]
        public ChestModel ChestModel { get; set; }

        [Inject]
        public UserModel UserModel { get; set; }

#endregion
#region create

#region persistent

        protected override void Awake()
        {
            base.Awake();
            // Runs before Start, so the first intro tweens from the hidden pose rather than from
            // the authored layout.
            ResetAnimationValues();
        }

#endregion

        /// <summary>
        /// Puts each animated element at the value its intro tweens away from: off-screen
        /// positions, zero scale, zero alpha and no visible subtitle characters. Leaving
        /// page1item1Cg, page2item1Cg and page3Image's color at alpha 0 is what lets
        /// PlayAnimationForPage tell an unplayed page from one already played.
        /// </summary>
        private void ResetAnimationValues()
        {
            navigationCanvasGroup.alpha = 0;

            backgroundRt.anchoredPosition = new Vector2(-2000, 0f);
            backgroundCg.alpha = 0;

            giftsRt.anchoredPosition = new Vector3(0, -250);

            page1Title.anchoredPosition = new Vector2(0, 600);

            page1item1Cg.alpha = 0;
            page1item2Cg.alpha = 0;
            page1item3Cg.alpha = 0;
            page1item4Cg.alpha = 0;
            page1item5Cg.alpha = 0;

            page2item1Cg.alpha = 0;
            page2item2Cg.alpha = 0;
            page2item3Cg.alpha = 0;

            // Only x is zeroed, so the divider grows sideways from its pivot when scaled back to
            // 1.
            page1TitleDivider.localScale = new Vector3(0, 1, 1);

            page1item1Rt.localScale = new Vector3(0, 0, 0);
            page1item2Rt.localScale = new Vector3(0, 0, 0);
            page1item3Rt.localScale = new Vector3(0, 0, 0);
            page1item4Rt.localScale = new Vector3(0, 0, 0);
            page1item5Rt.localScale = new Vector3(0, 0, 0);

            page2item1Rt.anchoredPosition = new Vector2(-2000, -34);
            page2item2Rt.anchoredPosition = new Vector2(-2000, -34);
            page2item3Rt.anchoredPosition = new Vector2(-2000, -34);

            page2subtitle.maxVisibleCharacters = 0;

            page2title.anchoredPosition = new Vector2(0, 250);

            page3Title.anchoredPosition = new Vector2(0, 600);
            page3Subtitle.maxVisibleCharacters = 0;
            page3Image.color = new Color(1, 1, 1, 0);
            page3Image.GetComponent<RectTransform>().localScale = Vector3.zero;

            foreach (var t in page1dividers) {
                t.sizeDelta = new Vector2(0, 0);
            }
        }

#region MonoBehaviour

        protected override void Start()
        {
            base.Start();
            // The page 0 intro plays at once, and previous is hidden because there is nothing
            // before page 0.
            PlayAnimationForPage(0);
            previousButton.SetActive(false);
            SetDynamicValues();

            var show = GinCamera.GetParameter<bool>(SceneParameter.ShowTutorial);
            // In tutorial mode both next and close pulse between 1x and 1.25x every 0.6 s forever
            // (-1 loops, yoyo). The close button is hidden, so neither exit path works until the
            // last page's intro shows it again.
            if (show) {
                nextButton.transform.DOScale(new Vector3(1.25f, 1.25f, 1f), 0.6f)
                    .SetEase(Ease.OutCubic)
                    .SetLoops(-1, LoopType.Yoyo);
                closeButton.transform.DOScale(new Vector3(1.25f, 1.25f, 1f), 0.6f)
                    .SetEase(Ease.OutCubic)
                    .SetLoops(-1, LoopType.Yoyo);
                closeButton.SetActive(false);
            }
        }

#endregion

#endregion

        /// <summary>
        /// Plays each page's intro at most once per screen, because each branch returns early when
        /// its marker element has already reached full opacity. The first branch tests pageIndex,
        /// while the other two test currentIndex, which Navigate has already set to the same value
        /// before calling.
        /// </summary>
        private void PlayAnimationForPage(int pageIndex)
        {
            if (pageIndex == 0) {
                if (page1item1Cg.alpha == 1) {
                    return;
                }

                navigationDisabled = true;

                // Page 0 timeline: the background slides and fades in over 0.5 s, and the title
                // and gifts start at 0.6 s. Items 1 to 5 then appear every 0.5 s from 1 s to 3 s,
                // with each divider starting to grow to 6 by 575 a tenth of a second before the
                // next item.
                backgroundRt.DOAnchorPosX(0f, 0.5f);
                backgroundCg.DOFade(1f, 0.5f);
                page1Title.DOAnchorPosY(300f, 0.75f).SetEase(Ease.OutBack).SetDelay(0.6f);
                giftsRt.DOAnchorPosY(0f, 0.4f).SetDelay(0.6f);
                page1TitleDivider.DOScale(1f, 1.5f).SetEase(Ease.OutBack).SetDelay(0.8f);

                page1item1Rt.DOScale(1, 0.4f).SetDelay(1).SetEase(Ease.OutBack);
                page1item1Cg.DOFade(1f, 0.4f).SetDelay(1).SetEase(Ease.OutCubic);

                page1dividers[0].DOSizeDelta(new Vector2(6, 575), 0.5f).SetEase(Ease.OutBack).SetDelay(1.4f);

                page1item2Rt.DOScale(1, 0.4f).SetDelay(1.5f).SetEase(Ease.OutBack);
                // Item 2's fade ends at 1.9 s (1.5 delay plus 0.4), and only then is the flame
                // animator switched to state 1.
                page1item2Cg.DOFade(1f, 0.4f).SetDelay(1.5f).SetEase(Ease.OutCubic).OnComplete(() => {
                    WinStreakFlameAnimator.SetInteger(winStreakAnimatorStateHash, 1);
                });

                page1dividers[1].DOSizeDelta(new Vector2(6, 575), 0.5f).SetEase(Ease.OutBack).SetDelay(1.9f);
                page1item3Rt.DOScale(1, 0.4f).SetDelay(2f).SetEase(Ease.OutBack);
                page1item3Cg.DOFade(1f, 0.4f).SetDelay(2f).SetEase(Ease.OutCubic);

                page1dividers[2].DOSizeDelta(new Vector2(6, 575), 0.5f).SetEase(Ease.OutBack).SetDelay(2.4f);
                page1item4Rt.DOScale(1, 0.4f).SetDelay(2.5f).SetEase(Ease.OutBack);
                page1item4Cg.DOFade(1f, 0.4f).SetDelay(2.5f).SetEase(Ease.OutCubic);

                page1dividers[3].DOSizeDelta(new Vector2(6, 575), 0.5f).SetEase(Ease.OutBack).SetDelay(2.9f);
                page1item5Rt.DOScale(1, 0.4f).SetDelay(3).SetEase(Ease.OutBack);
                page1item5Cg.DOFade(1f, 0.4f).SetDelay(3).SetEase(Ease.OutCubic);

                // Navigation fades in from 4 s and paging is re-enabled at 4.4 s, after the last
                // item has finished at 3.4 s.
                navigationCanvasGroup.DOFade(1f, 0.4f).SetDelay(4).OnComplete(() => {
                    navigationDisabled = false;
                });
            } else if (currentIndex == 1) {
                if (page2item1Cg.alpha == 1) {
                    return;
                }

                navigationDisabled = true;

                // Page 1: items fade in together from 0.75 s while sliding from x = -2000 to 400,
                // 0 and -400 in turn, 0.5 s apart. Paging is re-enabled when the last slide ends
                // at 2.25 s.
                page2item1Cg.DOFade(1f, 1f).SetDelay(0.75f);
                page2item2Cg.DOFade(1f, 1f).SetDelay(0.75f);
                page2item3Cg.DOFade(1f, 1f).SetDelay(0.75f);
                page2title.DOAnchorPosY(-80, 0.5f).SetEase(Ease.OutBack).SetDelay(0.75f);
                page2item3Rt.DOAnchorPosX(400, 0.5f).SetDelay(0.75f);
                page2item2Rt.DOAnchorPosX(0, 0.5f).SetDelay(1.25f);
                page2item1Rt.DOAnchorPosX(-400, 0.5f).SetDelay(1.75f).OnComplete(() => {
                    navigationDisabled = false;
                });

                // The subtitle types out over 4 s starting at 2.5 s, so it is still revealing
                // after paging is allowed again.
                page2subtitle.DOMaxVisibleCharacters(page2subtitle.text.Length, 4).SetDelay(2.5f);
            } else if (currentIndex == 2) {
                if (page3Image.color.a == 1) {
                    return;
                }

                navigationDisabled = true;
                // Page 2: the title drops at 0.75 s, the subtitle types from 1 s, and the image
                // fades and scales in from 3 s.
                page3Title.DOAnchorPosY(272, 0.75f).SetDelay(0.75f).SetEase(Ease.OutBack);
                page3Subtitle.DOMaxVisibleCharacters(page3Subtitle.text.Length, 4).SetDelay(1f);
                page3Image.DOFade(1, 1f).SetDelay(3f);
                // The completion at 3.75 s shows the close button, which in tutorial mode is the
                // first moment the user can leave. The trailing assignment sets the OutBack
                // overshoot of this same scale tween to 2.
                page3Image.GetComponent<RectTransform>().DOScale(1, 0.75f).SetDelay(3f).SetEase(Ease.OutBack).OnComplete(() => {
                    closeButton.SetActive(true);
                    navigationDisabled = false;
                }).easeOvershootOrAmplitude = 2;
            }
        }

        /// <summary>
        /// Fills the three tiers' labels from chestInfos, taking entries 0, 1 and 2 as bronze,
        /// silver and golden, and writes the minimum chest bet into the two bet labels.
        /// </summary>
        private void SetDynamicValues()
        {
            // Without an injected model, or before a successful chest info response has arrived,
            // the labels keep their authored text.
            if(ChestModel == null || ChestModel.chestInfos == null){
                return;
            }
            ChestInfo[] chestInfos = ChestModel.chestInfos;

            const string maxChips = "UP TO <color=\"yellow\">{0}</color>";
            const string maxXp = "UP TO <color=\"yellow\">{0}</color> xp";
            // The singular template is used for bronze and the plural one for silver and golden;
            // the choice is made by tier, not by the count.
            const string rewards = "<color=\"yellow\">{0}</color> random \nreward";
            const string rewards_plural = "<color=\"yellow\">{0}</color> random \nrewards";

            bronzeMaxChips.text = string.Format(maxChips, chestInfos[0].maxChips.ToChipFormat());
            silverMaxChips.text = string.Format(maxChips, chestInfos[1].maxChips.ToChipFormat());
            goldenMaxChips.text = string.Format(maxChips, chestInfos[2].maxChips.ToChipFormat());

            bronzeMaxXp.text = string.Format(maxXp, chestInfos[0].maxXP);
            silverMaxXp.text = string.Format(maxXp, chestInfos[1].maxXP);
            goldenMaxXp.text = string.Format(maxXp, chestInfos[2].maxXP);

            bronzeMaxRewardCount.text = string.Format(rewards, chestInfos[0].rewardCount);
            silverMaxRewardCount.text = string.Format(rewards_plural, chestInfos[1].rewardCount);
            goldenMaxRewardCount.text = string.Format(rewards_plural, chestInfos[2].rewardCount);
            long bet = UserModel.GetMinimumBetForChestFeature();

            // Formatted once and reused: the sentence receives it through the template, and the
            // image label receives it with a plus sign in front.
            var chipFormatBet = bet.ToChipFormat();
            betAmountText.text = string.Format(betAmountTextTemplate, chipFormatBet);
            betAmountTextInsideImage.text = "+"+ chipFormatBet;
        }

#region navigation

        /// <summary>
        /// Right moves to the previous page and left to the next. Presses at either end, or while
        /// an intro runs, return before anything changes, so button visibility and the container
        /// stay as they were. Example with three pages: from index 2, left reaches the else branch
        /// and nothing happens; right moves to 1, shows next again and keeps previous visible.
        /// </summary>
        private void Navigate(SwipeDirection direction)
        {
            if (navigationDisabled) {
                return;
            }

            int previousIndex = currentIndex;
            if (direction == SwipeDirection.right && currentIndex != 0) {
                currentIndex--;
            } else if (direction == SwipeDirection.left && currentIndex != pages.Length - 1) {
                currentIndex++;
            } else {
                return;
            }

            previousButton.SetActive(currentIndex != 0);
            nextButton.SetActive(currentIndex != pages.Length - 1);

            // The intro starts together with the 0.75 s slide, so the intro's 0.75 s delays on
            // pages 1 and 2 line up with the slide's end.
            PlayAnimationForPage(currentIndex);
            ShowCurrentIndex(previousIndex);
        }

        /// <summary>
        /// Makes the target page visible before the slide, moves the indicator onto its nav
        /// position, and slides the container to -1500 times the index, e.g. -3000 for index 2. The
        /// previous page is hidden only when the slide completes, so both pages stay visible while
        /// they pass.
        /// </summary>
        private void ShowCurrentIndex(int previousIndex)
        {
            pages[currentIndex].alpha = 1;
            currentPageNavIcon.DOAnchorPos(pageNavPositions[currentIndex].anchoredPosition, 0.75f).SetEase(Ease.OutBack);
            container
                .DOLocalMoveX(-1500 * currentIndex, 0.75f, false)
                .SetEase(Ease.InOutCubic)
                .OnComplete(() => {
                    pages[previousIndex].alpha = 0;
                    pages[currentIndex].alpha = 1;
                });
        }

        public void OnNextPagePressed() => Navigate(SwipeDirection.left);

        public void OnPreviousPagePressed() => Navigate(SwipeDirection.right);

#endregion

        public void OnExitPressed()
        {
            // The close button's active state is the gate for leaving; in tutorial mode it stays
            // off until the page 2 intro completes.
            if (!closeButton.activeSelf) {
                return;
            }
            GinCamera.UnloadTopScene();
        }

        public void HandleBackButton()
        {
            // The hardware back button follows the same gate as the on-screen close button.
            OnExitPressed();
        }
    }
}
