/*
 * A panel that moves between anchored position (0, 0) when open and (0, its own height) when
 * closed. Open and Close either snap when the duration is zero or less, or run a coroutine that
 * lerps the position over the duration. While `toggleAnimation` holds a running slide, any further
 * animated open or close is ignored. Opening dispatches TopSliderOpeningSignal and registers with
 * the back-button handler; closing unregisters. An optional auto-close coroutine calls Close after
 * a delay. `isOpen` changes at once on a snap, but only at the end of an animated slide.
 */
using System.Collections;
using strange.extensions.mediation.impl;
using UnityEngine;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using MovementEffects;
using System.Collections.Generic;

namespace net.fendenor.ginrummy {
	public class TopSlider : View, ITopSlider, IBackButtonHandler
	{
		[Inject]
		public TopSliderOpeningSignal TopSliderOpeningSignal { get; set; }

		[SerializeField]
		private BackButtonHandler backButtonHandler;

		protected bool isOpen;
		private CoroutineHandle toggleAnimation;
		private CoroutineHandle autoClose;

		public void Toggle()
		{
			if (isOpen)
			{
				Close();
			}
			else
			{
				Open();
			}
		}

		public void CloseButtonPressed()
		{
			Close();
		}

		public void Open(float duration = 0.3f, float autoCloseDuration = 0)
		{
			if (duration <= 0)
			{
				StopToggle();
				StopAutoClose();
				gameObject.SetActive(true);
				GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
				TopSliderOpeningSignal.Dispatch(this);
				isOpen = true;

				backButtonHandler.Register(this);

				if (autoCloseDuration > 0)
				{
					autoClose = Timing.RunCoroutine(AutoClose(autoCloseDuration));
				}
			}
			else
			{
				// Any running slide, including a close, blocks an animated open; `isOpen` alone
				// can't, since it stays false until the opening slide ends.
				if (toggleAnimation != default(CoroutineHandle)) { return; }
				if (isOpen) { return; }
                
				StopAutoClose();

				gameObject.SetActive(true);
				toggleAnimation = Timing.RunCoroutine(OpenAnimation(duration));
				// Listeners receive this before `isOpen` becomes true, because the flag is set
				// only when OpenAnimation finishes.
				TopSliderOpeningSignal.Dispatch(this);

				backButtonHandler.Register(this);

                if (autoCloseDuration > 0)
				{
					autoClose = Timing.RunCoroutine(AutoClose(autoCloseDuration));
				}
			}
		}

		public void Close()
		{
			Close(0.3f);
		}

		public void Close(float duration = 0.3f)
		{
			// A panel hidden by a parent has no slide to show, so it closes at once.
			if (!gameObject.activeInHierarchy)
			{
				duration = 0;
			}

			if (isOpen)
			{
				backButtonHandler.Unregister(this);
			}

			if (duration <= 0)
			{
				StopToggle();
				StopAutoClose();
				isOpen = false;
				gameObject.SetActive(false);
				
				var rt = GetComponent<RectTransform>();
				rt.anchoredPosition = new Vector2(0, rt.sizeDelta.y);
			}
			else
			{
				// An animated close requested mid-slide is dropped, not queued; a zero-duration
				// close kills the slide instead.
				if (toggleAnimation != default(CoroutineHandle)) { return; }
				if (!isOpen) { return; }
                
				StopAutoClose();
				toggleAnimation = Timing.RunCoroutine(CloseAnimation(duration));
			}
		}

		public bool isSliderOpen()
		{
			return isOpen;
		}

		public void HandleBackButton()
		{
			if (isOpen)
			{
				Close();
			}
		}

		/// <summary>
		/// Hook for subclasses, called only when an animated open completes; the snap path in Open
		/// never calls it.
		/// </summary>
		protected virtual void DidOpen()
		{
		}

		private void StopToggle()
		{
			if (toggleAnimation != default(CoroutineHandle))
			{
				Timing.KillCoroutines(toggleAnimation);
				// Resetting to the default handle is what the `!= default` checks treat as "no
				// slide running".
				toggleAnimation = new CoroutineHandle();
			}
		}

		private void StopAutoClose()
		{
			if (autoClose != default(CoroutineHandle))
			{
				Timing.KillCoroutines(autoClose);
				autoClose = new CoroutineHandle();
			}
		}

		private IEnumerator<float> AutoClose(float duration)
		{
			yield return Timing.WaitForSeconds(duration);
			Close();
			autoClose = default(CoroutineHandle);
		}

		private IEnumerator<float> CloseAnimation(float duration)
		{
			float currentDuration = 0;

			if (!gameObject.activeInHierarchy) { yield break; }

			RectTransform rectTransform = GetComponent<RectTransform>();
			Vector2 initialPos = rectTransform.anchoredPosition;
			Vector2 targetPos = new Vector2(0, rectTransform.sizeDelta.y);

			while (currentDuration <= duration)
			{
				currentDuration += Time.deltaTime;
				// Example: with duration 0.3 and about 0.016 s frames, the ratio reaches 1 after
				// about 19 frames; the clamp stops the last frame from overshooting the target.
				float ratio = Mathf.Clamp(currentDuration / duration, 0, 1);
				rectTransform.anchoredPosition = Vector2.Lerp(initialPos, targetPos, ratio);
				yield return Timing.WaitForOneFrame;
			}

			rectTransform.anchoredPosition = targetPos;
			isOpen = false;
			toggleAnimation = default(CoroutineHandle);
			gameObject.SetActive(false);
		}

		private IEnumerator<float> OpenAnimation(float duration)
		{
			float currentDuration = 0;

			RectTransform rectTransform = GetComponent<RectTransform>();
			Vector2 initialPos = rectTransform.anchoredPosition;
			Vector2 targetPos = new Vector2(0, 0);

			while (currentDuration <= duration)
			{
				currentDuration += Time.deltaTime;
				float ratio = Mathf.Clamp(currentDuration / duration, 0, 1);
				rectTransform.anchoredPosition = Vector2.Lerp(initialPos, targetPos, ratio);
				yield return Timing.WaitForOneFrame;
			}

			rectTransform.anchoredPosition = targetPos;
			isOpen = true;
			toggleAnimation = default(CoroutineHandle);

			DidOpen();
		}
	}
}
