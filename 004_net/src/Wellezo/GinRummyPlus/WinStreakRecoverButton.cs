/*
 * Shows the win-streak recover button, with three digit images, an arrow angled by the win count
 * and the gem price. At or above WinStreakModel.WinCountForFire wins it also adds a looping arrow
 * shake and the active streak animator. SetData drives all of it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Wellezo.GinRummyPlus
{
    public class WinStreakRecoverButton : strange.extensions.mediation.impl.View
    {
        private static readonly int stateHash = Animator.StringToHash("state");

        [SerializeField]
        [Header("Digits")]
        private Sprite[] digits = null;

        [SerializeField]
        private Image firstDigit = null;

        [SerializeField]
        private Image secondDigit = null;

        [SerializeField]
        private Image thirdDigit = null;

        [SerializeField]
        private Animator winStreakAnimator = null;

        [SerializeField]
        private RectTransform arrowPivot = null;

        [SerializeField]
        private TextMeshProUGUI priceLabel = null;

        /// <summary>
        /// Arrow angle per win count; counts above 4 use the last entry.
        /// </summary>
        private readonly Vector3[] streakAngles = {
            new Vector3(0f, 0f, 70f),
            new Vector3(0f, 0f, 40f),
            new Vector3(0f, 0f, 0f),
            new Vector3(0f, 0f, -40f),
            new Vector3(0f, 0f, -60f)
        };

        public void SetData(int winCount, int gemPrice)
        {
            SetDigits(winCount);
            SetArrowShakeAndFire(winCount);
            priceLabel.text = gemPrice.ToString();
        }

        private void SetDigits(int winCount)
        {
            // The three images show consecutive sprites ending at winCount - 1, kept inside the
            // array: with 10 sprites, 5 wins shows indexes 2,3,4, 1 win shows 0,1,2 and 20 wins
            // shows 7,8,9. Needs at least three sprites.
            firstDigit.sprite = digits[Mathf.Min(Mathf.Max(winCount - 3, 0), digits.Length - 3)];
            secondDigit.sprite = digits[Mathf.Min(Mathf.Max(winCount - 2, 1), digits.Length - 2)];
            thirdDigit.sprite = digits[Mathf.Min(Mathf.Max(winCount - 1, 2), digits.Length - 1)];
        }

        private void SetArrowShakeAndFire(int winCount)
        {
            // For example, 2 wins gives 0°, and 7 wins clamps to index 4 and -60°.
            int index = Mathf.Clamp(winCount, 0, streakAngles.Length - 1);

            arrowPivot.localEulerAngles = streakAngles[index];

            if (winCount >= WinStreakModel.WinCountForFire)
            {
                // Shakes around z with strength 25 over 2 seconds, looping forever (-1).
                arrowPivot.DOShakeRotation(2, new Vector3(0, 0, 25), 20, 30, false).SetLoops(-1);

                winStreakAnimator.gameObject.SetActive(true);
                winStreakAnimator.SetInteger(stateHash, 2);
            }
            else
            {
                winStreakAnimator.gameObject.SetActive(false);
            }
        }
    }
}
