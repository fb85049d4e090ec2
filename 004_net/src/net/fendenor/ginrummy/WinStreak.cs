/*
 * Turns a fire effect on a win-streak badge on or off by enabling or disabling the Image and
 * Animator on the same GameObject together. Both components are fetched on first use. The user
 * last passed to Show is kept so OnEnable can show that user's state again; Show(int) and Hide
 * clear it.
 */
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	[RequireComponent(typeof(Animator), typeof(Image))]
	public class WinStreak : View
	{
		private Image winStreakImage;
		private Animator winStreakAnimator;
		/// <summary>
		/// Hashed once for all instances, so SetInteger avoids a string lookup on each call.
		/// </summary>
		private static readonly int stateHash = Animator.StringToHash("state");
		private User winStreakUser;
		private bool isInitialized;

		private void Initialize()
		{
			if (winStreakImage == null)
			{
				winStreakImage = GetComponent<Image>();
				// Keeps the badge from blocking clicks on UI behind it.
				winStreakImage.raycastTarget = false;
			}

			if (winStreakAnimator == null)
			{
				winStreakAnimator = GetComponent<Animator>();
			}

			isInitialized = true;
		}

		public void Show(User user)
		{
			if (!isInitialized)
			{
				Initialize();
			}

			winStreakUser = user;

			// A null user hides the effect in the same way as a user who is not on fire.
			if (user == null || !user.isOnFire)
			{
				StopFireAnimation();
				return;
			}

			StartFireAnimation();
		}

		public void Show(int winCount)
		{
			if (!isInitialized)
			{
				Initialize();
			}

			winStreakUser = null;

			// Three or more wins start the fire; for example, 2 stops it and 3 starts it.
			if (winCount >= 3)
			{
				StartFireAnimation();
			}
			else
			{
				StopFireAnimation();
			}
		}

		public void Hide()
		{
			if (!isInitialized)
			{
				Initialize();
			}

			winStreakUser = null;
			StopFireAnimation();
		}

		protected override void OnDisable()
		{
			if (!isInitialized)
			{
				Initialize();
			}

			base.OnDisable();
		}

		protected override void OnEnable()
		{
			// Only set by Show(User), so after Show(int) or Hide the state is not reapplied here.
			if (winStreakUser != null)
			{
				Show(winStreakUser);
			}

			base.OnEnable();
		}

		private void StartFireAnimation()
		{
			winStreakImage.enabled = true;
			winStreakAnimator.enabled = true;
			winStreakAnimator.SetInteger(stateHash, 2);
		}

		private void StopFireAnimation()
		{
			winStreakImage.enabled = false;
			winStreakAnimator.enabled = false;
		}
	}
}
