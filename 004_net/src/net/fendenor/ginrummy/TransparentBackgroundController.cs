/*
 * Shares one overlay among several callers by reference count. Each display raises the count but
 * shows the overlay only if it is hidden; each hide lowers it and hides only at zero. The animated
 * variants fade the image's alpha via coroutines on the injected runner, and starting one stops
 * the opposite fade. The colour captured at construction is restored after a fade-out and by
 * ResetColor.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy
{
	public class TransparentBackgroundController
	{
		private const string TOP_CANVAS_BACKGROUND_NAME = "TransparentBackground";

		private int refCount;
		private GameObject background;
		private Color color;
		private float alpha;
		private IEnumerator showBackgroundEnumerator;
		private IEnumerator hideBackgroundEnumerator;

		[Inject]
		public ICoroutineRunner coroutineRunner { get; set; }

		public TransparentBackgroundController()
		{
			// The colour captured here is the base for UpdateColorAlpha and ResetColor. The other
			// constructor captures it the same way.
			background = ViewUtil.GetGameObjectInTopCanvas(TOP_CANVAS_BACKGROUND_NAME);
			color = background.GetComponent<Image>().color;
		}

		public TransparentBackgroundController(GameObject background)
		{
			this.background = background;
			color = background.GetComponent<Image>().color;
		}

		public void Display()
		{
			// Example: Display twice, then Hide once leaves the count at 1 and the overlay
			// visible; a second Hide brings it to 0 and hides it.
			DisplayWithAction(() =>
			{
				background.SetActive(true);
			});
		}

		public void DisplayWithAnimation(float duration)
		{
			if (hideBackgroundEnumerator != null)
			{
				coroutineRunner.stopCoroutine(hideBackgroundEnumerator);
				hideBackgroundEnumerator = null;
				// A fade-out stopped part way leaves a reduced alpha. Restoring the colour first
				// lets the fade-in read the full alpha as its target.
				ResetColor();
			}

			showBackgroundEnumerator = BackgroundAnimation(duration, true);
			DisplayWithAction(() =>
			{
				coroutineRunner.startCoroutine(showBackgroundEnumerator);
			});
		}

		public void Hide()
		{
			HideWithAction(() =>
			{
				background.SetActive(false);
			});
		}

		public void HideWithAnimation(float duration)
		{
			if (showBackgroundEnumerator != null)
			{
				coroutineRunner.stopCoroutine(showBackgroundEnumerator);
				showBackgroundEnumerator = null;
			}
			// The show fade is stopped without restoring the colour, so this fade-out starts from
			// whatever alpha the fade-in had reached.
			hideBackgroundEnumerator = BackgroundAnimation(duration, false);

			HideWithAction(() =>
			{
				coroutineRunner.startCoroutine(hideBackgroundEnumerator);
			});
		}

		public void ForceHide()
		{
			// With the count at 0, HideWithAction drops it to -1, clamps it back to 0 and hides
			// regardless of earlier displays.
			refCount = 0;
			Hide();
		}

		public void UpdateColorAlpha(float alpha)
		{
			this.alpha = alpha;
			Color newColor = color;
			newColor.a = alpha;
			background.GetComponent<Image>().color = newColor;
		}

		public void ResetColor()
		{
			background.GetComponent<Image>().color = color;
		}

		public bool IsDisplayed()
		{
			return background.activeSelf;
		}

		private void DisplayWithAction(System.Action action)
		{
			if (!IsDisplayed())
			{
				action();
			}
			refCount++;
		}

		private void HideWithAction(System.Action action)
		{
			refCount--;
			if (refCount <= 0)
			{
				// The clamp keeps extra Hide calls from leaving a negative count, so a later
				// Display still counts from zero.
				refCount = 0;
				action();
			}
		}

		private IEnumerator BackgroundAnimation(float duration, bool opening)
		{
			if (opening)
			{
				background.SetActive(true);
			}
			Image bgImage = background.GetComponent<Image>();
			Color bgColor = bgImage.color;
			// The image's alpha at the start is both the peak of a fade-in and the starting level
			// of a fade-out.
			alpha = bgColor.a;
			float currentDuration = 0;
			while (currentDuration < duration)
			{
				currentDuration += Time.deltaTime;
				float alphaRatio = Mathf.Clamp(currentDuration / duration, 0, 1);
				if (!opening)
				{
					alphaRatio = 1 - alphaRatio;
				}
				// Example: with a start alpha of 0.6 and duration 0.5, after 0.25 s the ratio is
				// 0.5 and the alpha is 0.3 whether opening or closing.
				bgColor.a = alphaRatio * alpha;
				bgImage.color = bgColor;
				yield return null;
			}
			if (!opening)
			{
				// A Display that arrives during the fade-out raises the count, so the overlay
				// stays active; the colour is still reset to full.
				if (refCount <= 0)
				{
					background.SetActive(false);
				}
				ResetColor();
			}
			else
			{
				bgColor.a = alpha;
				bgImage.color = bgColor;
			}
		}
	}
}
