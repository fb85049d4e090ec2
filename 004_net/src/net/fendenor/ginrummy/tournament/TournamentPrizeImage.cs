/*
 * Renders a prize amount as a row of digit sprites. Show first hides every piece, formats the
 * amount with comma grouping, maps each character to a sprite index, and fills the digit
 * containers from the right. The character count then picks the container's position and scale
 * from two 15-entry tables. Those tables are built in Start, so Start must have run before Show is
 * called. Hide deactivates the digits, the text, the shadow and the container, so each Show begins
 * from a blank state.
 */
using System.Linq;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentPrizeImage : View
    {
        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        [SerializeField]
        private Sprite[] prizeDigitImages;

        [SerializeField]
        private SpriteRenderer[] prizeDigitImageContainers;

        [SerializeField]
        private GameObject prizeContainer;

        [SerializeField]
        private GameObject prizeTextImage;

        [SerializeField]
        private GameObject prizeShadowImage;

        /// <summary>
        /// Local position of the prize container, indexed by character count minus one; for
        /// example, the 5-character string "1,000" uses entry 4, (-2.66, 1.49).
        /// </summary>
        private Vector3[] offsetsForPrizeContainer;

        /// <summary>
        /// Scale for the same index: strings of 11 or 12 characters shrink to 0.9, strings of 13 to
        /// 15 shrink to 0.84, and shorter ones keep scale 1.
        /// </summary>
        private Vector3[] scalesForPrizeContainer;

        protected override void Start()
        {
            base.Start();
            offsetsForPrizeContainer = new[]
            {
                new Vector3(-3.29f, 1.88f, 0f),
                new Vector3(-3.09f, 1.73f, 0f),
                new Vector3(-2.99f, 1.58f, 0f),
                new Vector3(-2.79f, 1.43f, 0f),
                new Vector3(-2.66f, 1.49f, 0f),
                new Vector3(-2.49f, 1.44f, 0f),
                new Vector3(-2.37f, 1.34f, 0f),
                new Vector3(-2.37f, 1.34f, 0f),

                new Vector3(-2.10f, 1.19f, 0f),
                new Vector3(-2.10f, 1.19f, 0f),

                new Vector3(-1.7f, 0.95f, 0f),
                new Vector3(-1.7f, 0.95f, 0f),

                new Vector3(-1.37f, 0.79f, 0f),
                new Vector3(-1.37f, 0.79f, 0f),
                new Vector3(-1.37f, 0.79f, 0f)
            };
            
            scalesForPrizeContainer = new[]
            {
                new Vector3(1f, 1f, 1f),
                new Vector3(1f, 1f, 1f),

                new Vector3(1f, 1f, 1f),
                new Vector3(1f, 1f, 1f),
                new Vector3(1f, 1f, 1f),

                new Vector3(1f, 1f, 1f),
                new Vector3(1f, 1f, 1f),
                new Vector3(1f, 1f, 1f),

                new Vector3(1f, 1f, 1f),
                new Vector3(1f, 1f, 1f),

                new Vector3(0.9f, 0.9f, 1),
                new Vector3(0.9f, 0.9f, 1),

                new Vector3(0.84f, 0.84f, 1),
                new Vector3(0.84f, 0.84f, 1),
                new Vector3(0.84f, 0.84f, 1)
            };
        }

        public void Show(long prizeAmount)
        {
            Hide();

            // Reversed so index 0 is the rightmost character; the digit containers are filled from
            // the right. Grouped with commas and never shortened, as the sprites hold only the
            // digits and the comma.
            var chipStringChars = TextUtil.GetFormattedChipString(prizeAmount, ",", false, true, true, true).Reverse().ToArray();
            // The accepted range matches the 15 entries of both tables, so the lookups at length
            // minus one stay in bounds. An empty or overlong string logs an error and leaves
            // everything hidden by the Hide call above.
            if (chipStringChars.Length < 1 || chipStringChars.Length > 15)
            {
                PeakLogger.E("Could not create prize text image. Prize amount is out of scope.");
                return;
            }

            for (var chipIndex = 0; chipIndex < chipStringChars.Length; chipIndex++)
            {
                var digitIndex = GetDigitIndex(chipStringChars[chipIndex]);
                
                // Show prize container's grey(out) image
                if (chipIndex == 0 && digitIndex == 0)
                {
                    prizeShadowImage.SetActive(true);
                }

                // Containers past the string length stay inactive from Hide, so only as many
                // positions appear as there are characters.
                prizeDigitImageContainers[chipIndex].sprite = prizeDigitImages[digitIndex];
                prizeDigitImageContainers[chipIndex].gameObject.SetActive(true);
            }
            
            prizeTextImage.SetActive(true);
            
            // Set container's transform information while revealing it
            prizeContainer.transform.localPosition = offsetsForPrizeContainer[chipStringChars.Length - 1];
            prizeContainer.transform.localScale = scalesForPrizeContainer[chipStringChars.Length - 1];
            
            prizeContainer.SetActive(true);
        }

        public void Hide()
        {
            foreach (var digitImage in prizeDigitImageContainers)
            {
                digitImage.gameObject.SetActive(false);
            }

            prizeTextImage.SetActive(false);
            prizeShadowImage.SetActive(false);
            prizeContainer.SetActive(false);
        }

        /// <summary>
        /// A comma maps to sprite 10 and a digit to its numeric value; GetNumericValue returns a
        /// double, which Convert.ToInt32 turns into the index.
        /// </summary>
        private int GetDigitIndex(char digit)
        {
            return digit == ','
            ? 10
            : System.Convert.ToInt32(char.GetNumericValue(digit));
        }
    }
}
