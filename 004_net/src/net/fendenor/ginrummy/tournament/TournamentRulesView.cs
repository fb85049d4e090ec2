/*
 * Fills in a tournament rules panel and animates it into place. After injection it loads the
 * player's picture and writes the entry-cost and game-mode texts from the tournament model. On the
 * first open, each rule column slides in from a shared starting point, one after another. On every
 * open, the close button appears once all columns have had time to start. The columns' target
 * positions are taken from their layout positions the first time only, so later opens do not
 * replay the slide.
 */
using DG.Tweening;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.util;
using strange.extensions.mediation.impl;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace net.fendenor.ginrummy.tournament {
    public class TournamentRulesView : View {
        [SerializeField]
        private RawImage profileImage;
        [SerializeField]
        private TextMeshProUGUI priceText;
        [SerializeField]
        private TextMeshProUGUI typeText;
        [SerializeField]
        private RectTransform[] ruleColumns;
        [SerializeField]
        private RectTransform startingPoint;
        [SerializeField]
        private GameObject closeButton;
        private Vector3[] finalPositions;
        /// <summary>
        /// Seconds between the starts of consecutive columns; it also sets the delay before the
        /// close button appears.
        /// </summary>
        private const float DelayBetween = 1.25f;
        [Inject]
        public UserModel UserModel { get; set; }
        [Inject]
        public PictureUtil PictureUtil { get; set; }
        [Inject]
        public TournamentModel TournamentModel { get; set; }
        /// <summary>
        /// Runs after injection, so the user and tournament models are already set when the texts
        /// are built.
        /// </summary>
        [PostConstruct]
        public void PostConstruct () {
            PictureUtil.RequestUserIdProfilePicture (UserModel.user.uid, profileImage, false, false);
            SetTournamentPrice ();
            SetTournamentType ();
        }
        private void SetTournamentPrice () {
            // For any currency other than Chip or Gem, the text keeps whatever the prefab holds.
            if (TournamentModel.StartingCurrency == Currency.Chip) {
                priceText.text = "Event costs " + TextUtil.GetFormattedChipString (TournamentModel.StartingAmount, ",", false, true, true, false) + " coins to\n" +
                    "enter and once you have\nwon 12 times or lost 3 times\nin total or event is expired,\nit will automatically end.";
            } else if (TournamentModel.StartingCurrency == Currency.Gem) {
                priceText.text = "Event costs " + TextUtil.GetFormattedChipString (TournamentModel.StartingAmount, ",", false, true, true, false) + " gems to\n" +
                    "enter and once you have\nwon 12 times or lost 3 times\nin total or event is expired,\nit will automatically end.";
            }
        }
        private void SetTournamentType () {
            // Any other GameWinType, including null, gets the straight gin text.
            if ("KNOCK_AND_GIN".Equals (TournamentModel.GameWinType)) {
                typeText.text = "Every match is 1 round,\n" +
                    "and played in KNOCK&GIN\n" +
                    "Mode.";
            } else {
                typeText.text = "Every match is 1 round,\n" +
                    "and played in STRAIGHT GIN\n" +
                    "(Only Gin, No Knock) Mode.";
            }
        }
        public void OpenTournamentView () {
            if (finalPositions == null) {
                ResetView ();
            }
            gameObject.SetActive (true);
            // With 4 columns the button appears after 5 seconds. The last column starts at 3.75
            // seconds and its 0.75 second tween ends at 4.5 seconds.
            StartCoroutine (ShowCloseButtonAfterDelay ((ruleColumns.Length) * DelayBetween));
        }
        public void CloseTournamentView () {
            gameObject.SetActive (false);
        }
        private void ResetView () {
            // Targets are captured before any column moves; otherwise every target would become
            // the starting point.
            finalPositions = new Vector3[ruleColumns.Length];
            for (int i = 0; i < ruleColumns.Length; ++i) {
                finalPositions[i] = ruleColumns[i].localPosition;
            }
            for (int i = 0; i < ruleColumns.Length; ++i) {
                ruleColumns[i].localPosition = startingPoint.localPosition;
            }
            for (int i = 0; i < ruleColumns.Length; ++i) {
                closeButton.SetActive(false);
                // Column i starts after i times DelayBetween, with an OutBack ease whose overshoot
                // is reduced to 0.75.
                ruleColumns[i].DOLocalMove(finalPositions[i], .75f).SetEase(Ease.OutBack).SetDelay(i * DelayBetween).easeOvershootOrAmplitude = .75f;
            }
        }
        private IEnumerator ShowCloseButtonAfterDelay (float delay) {
            yield return new WaitForSeconds (delay);
            closeButton.SetActive (true);
        }
    }
}
