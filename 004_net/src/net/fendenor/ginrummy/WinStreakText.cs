/*
 * Plays an intro animation for a win-streak number. ResetView makes every part transparent and
 * shrinks it, and removes old digit images. Animate then builds one Image per decimal digit under
 * the number object and uses DOTween to fade and scale the parts in with staggered delays. Digit
 * sprites are looked up in the numbers array by digit value.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
	public class WinStreakText : MonoBehaviour
	{
		[Header("Image components")]
		[SerializeField]
		private Image streakImage;
		[SerializeField]
		private Image winnerImage;
		[SerializeField]
		private Image xxxxxxImage;

		[Header("RectTransform components")]
		[SerializeField]
		private RectTransform streakRt;
		[SerializeField]
		private RectTransform winnerRt;
		[SerializeField]
		private RectTransform parentRt;

		[Header("Number Components")]
		[SerializeField]
		private CanvasGroup numberCanvasGroup;
		[SerializeField]
		private RectTransform numberTransform;
		[SerializeField]
		private GameObject number;

		[Header("Numbers 0-9")]
		[SerializeField]
		private Sprite[] numbers;

		[SerializeField]
		private AnimationCurve streakNumberScaleCurve;

		public void Animate(int winAmount)
		{
			ResetView();

			SetWinAmount(winAmount, number);

			streakImage.DOFade(1f,   .25f);
			streakRt.DOScale(1,	     .25f);

			winnerImage.DOFade(1f, .25f).SetDelay(.1f);
			winnerRt.DOScale(1,	   .25f).SetDelay(.1f);

			numberCanvasGroup.DOFade(1f, .8f).SetDelay(.2f);
			xxxxxxImage.DOFade(1f, .8f).SetDelay(.2f);
			// The parent starts at scale 10 from ResetView and shrinks to 1 over 0.8 s after a 0.2
			// s delay, eased by the curve.
			parentRt.DOScale(1f, .8f).SetDelay(.2f).SetEase(streakNumberScaleCurve);
		}

		public void ResetView()
		{
			streakImage.color = new Color(1, 1, 1, 0);
			winnerImage.color = new Color(1, 1, 1, 0);
			xxxxxxImage.color = new Color(1, 1, 1, 0);
			numberCanvasGroup.alpha = 0;
			streakRt.localScale = GinRummyConstants.VECTOR_ZERO;
			winnerRt.localScale = GinRummyConstants.VECTOR_ZERO;
			parentRt.localScale = new Vector3(10, 10, 1);

			// Removes digit images left under numberTransform by an earlier Animate call.
			foreach (Transform child in numberTransform)
			{
				Destroy(child.gameObject);
			}
		}

		private void SetWinAmount(int winAmount, GameObject parentObject)
		{
			List<int> digits = GetDigitsArray(winAmount);
			int listCount = digits.Count;
			
			for (int i = 0; i < listCount; i++)
			{
				int digit = digits[i];
				// Digits from GetDigitsArray are always 0 to 9, so clamping only matters when
				// fewer than ten sprites are assigned.
				int clampedDigit = Mathf.Clamp(digit, 0, numbers.Length - 1);
				AddImageToObject(numbers[clampedDigit], parentObject);
			}
		}

		private void AddImageToObject(Sprite sprite, GameObject parentObject)
		{
			var img = new GameObject();
			var newImg = img.AddComponent<Image>();
			newImg.sprite = sprite;
			// The size comes from the sprite itself; SetParent with false then keeps that local
			// size and position under the parent.
			newImg.SetNativeSize();
			newImg.preserveAspect = true;
			newImg.raycastTarget = false;

			img.transform.SetParent(parentObject.transform, false);
		}

		private List<int> GetDigitsArray(int number)
		{
			List<int> digits = new List<int>();
			// Zero or a negative number yields an empty list, so no digits appear. For example,
			// 307 collects 7, 0, 3, which is reversed to 3, 0, 7.
			while (number > 0)
			{
				digits.Add(number % 10);
				number /= 10;
			}
			digits.Reverse();
			return digits;
		}
	}
}
