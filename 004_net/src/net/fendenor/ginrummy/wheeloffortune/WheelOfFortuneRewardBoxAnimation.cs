/*
 * Plays the animated presentation and collection of wheel-of-fortune rewards as boxes cloned from
 * a prefab onto frontCanvas. AnimateRewards picks a sequence from the booster kind and from
 * whether an earlier free-spin box is still held. It starts the entry animation at once, which
 * ends by invoking the stored present callback. For most cases it also builds a collect sequence
 * and keeps it in collectChain, which runs only when CollectRewards is called. firstSpinBox and
 * firstSpinChipReward carry a free-spin result into the next call, where it is added into a
 * combined total box. Fireworks, coins, glows and sparks are shared scene objects that the
 * coroutines switch on and off.
 */
using System;
using System.Collections;
using strange.extensions.mediation.impl;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.util;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.wheeloffortune
{
	[RequireComponent(typeof(WheelOfFortuneRewards))]
	[RequireComponent(typeof(Animator))]
	public class WheelOfFortuneRewardBoxAnimation : View
	{
		public delegate void PresentFinishedDelegate();

		public delegate void CollectFinishedDelegate();

		private const float rotationAngle = 5f;

		private const float collideDuration = 0.2f;

		private const float longCollideDuration = 0.5f;

		private const float movementDurtion = 0.4f;

		private const float positionDuration = 0.7f;

		private const float positionDelay = 0.3f;

		[SerializeField]
		private Transform frontCanvas;

		[SerializeField]
		private GameObject rewardBoxPrefab;

		[SerializeField]
		private GameObject glow1;

		[SerializeField]
		private GameObject glow2;

		[SerializeField]
		private GameObject coinParticle;

		[SerializeField]
		private GameObject xpParticle;

		[SerializeField]
		private GameObject ptParticle;

		[SerializeField]
		private GameObject sparkParticle;

		[SerializeField]
		private GameObject handSwipeParent;

		[SerializeField]
		private GameObject handSwipe;

		[SerializeField]
		private ParticleSystem[] fireworkParticles;

		/// <summary>
		/// Anchored positions under frontCanvas. New chip boxes start at (0,225) and new booster
		/// boxes at (0,120). Side slots sit at x = ±450 in rows y = 190, 90 and -110. Boxes merge
		/// or collide at (0,90), which is the same row as the middle side slots, and collect at
		/// (0,0).
		/// </summary>
		private readonly Vector2 chipRewardInitialPosition = new Vector2(0f, 225f);

		private readonly Vector2 boostRewardInitialPosition = new Vector2(0f, 120f);

		private readonly Vector2 topLeftPosition = new Vector2(-450f, 190f);

		private readonly Vector2 middleLeftPosition = new Vector2(-450f, 90f);

		private readonly Vector2 bottomLeftPosition = new Vector2(-450f, -110f);

		private readonly Vector2 topRightPosition = new Vector2(450f, 190f);

		private readonly Vector2 middleRightPosition = new Vector2(450f, 90f);

		private readonly Vector2 bottomRightPosition = new Vector2(450f, -110f);

		private readonly Vector2 middleCollidePosition = new Vector2(0f, 90f);

		private readonly Vector2 finalPosition = new Vector2(0f, 0f);

		/// <summary>
		/// Curve from (0,0) to (1,1) that every ViewUtil move, fade and scale in this class uses
		/// for easing.
		/// </summary>
		private AnimationCurve easeInEaseOut = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		/// <summary>
		/// Kept in a field rather than captured, so the finishPresent closures read whichever
		/// callback was stored most recently when they run.
		/// </summary>
		private PresentFinishedDelegate presentFinishedDelegate;

		/// <summary>
		/// Set by CollectRewards just before collectChain starts. That chain was built earlier,
		/// during AnimateRewards, and its finishCollect closures read this field when they run, so
		/// the latest callback is the one invoked.
		/// </summary>
		private CollectFinishedDelegate collectFinishedDelegate;

		/// <summary>
		/// Assigned only in AnimateFreeSpinReward, where it keeps the chip box that stays on
		/// screen. While it is non-null, AnimateRewards takes the second-spin branches, which merge
		/// this box into a new total.
		/// </summary>
		private GameObject firstSpinBox;

		/// <summary>
		/// Chip amount of the free spin, added to the next spin's chips to give the total box's
		/// value.
		/// </summary>
		private long firstSpinChipReward;

		/// <summary>
		/// Collect sequence prepared by the presentation methods and started by CollectRewards.
		/// AnimateFreeSpinReward does not assign it.
		/// </summary>
		private CoroutineChain collectChain;

		[Inject]
		public IAudioManager audioManager { get; set; }

		/// <summary>
		/// Each get returns a new Action closing over audioManager, so a chain can queue the
		/// wheel-close sound as an ordinary step.
		/// </summary>
		private Action WheelCloseSound
		{
			get
			{
				return delegate
				{
					audioManager.PlaySfx("WOF wheel close");
				};
			}
		}

		/// <summary>
		/// Routes by state first, then by booster. With no held free-spin box, a free-spin booster
		/// keeps a box for the next call. A multiplier booster merges the two boxes, and any other
		/// earned booster makes them collide. When no booster is earned, the chip box is collected
		/// alone. With a held box, the multiplier test alone picks the second-spin path, and
		/// boosterEarned is ignored.
		/// </summary>
		public void AnimateRewards(long earnedChips, long chipReward, string boosterReward, bool boosterEarned, PresentFinishedDelegate rewardPresentAnimationFinished)
		{
			presentFinishedDelegate = rewardPresentAnimationFinished;
			if (firstSpinBox == null)
			{
				if (boosterEarned && WheelOfFortuneRewards.IsBoosterFreeSpin(boosterReward))
				{
					AnimateFreeSpinReward(chipReward, boosterReward);
				}
				else if (boosterEarned)
				{
					if (WheelOfFortuneRewards.IsBoosterMultiplier(boosterReward))
					{
						AnimateMergingBoxes(earnedChips, chipReward, boosterReward);
					}
					else
					{
						AnimateNonMergingBoxes(chipReward, boosterReward, boosterEarned: true);
					}
				}
				else
				{
					AnimateNonMergingBoxes(chipReward, boosterReward, boosterEarned: false);
				}
				// Returning here keeps a first-spin call from falling into the second-spin
				// branches below.
				return;
			}
			if (WheelOfFortuneRewards.IsBoosterMultiplier(boosterReward))
			{
				AnimateSecondSpinMultiplierReward(earnedChips, chipReward, boosterReward);
			}
			else
			{
				AnimateSecondSpinNonMultiplierReward(chipReward, boosterReward);
			}
		}

		/// <summary>
		/// The spark runs as music, so CollectRewards stops it with StopMusic under the same name.
		/// </summary>
		public void AnimateSpark()
		{
			sparkParticle.SetActive(true);
			audioManager.PlayMusic("WOF spark");
		}

		/// <summary>
		/// Stores the callback before starting the chain, because the chain's finishing closures
		/// read collectFinishedDelegate when they run. If no chain was prepared, only the spark is
		/// stopped.
		/// </summary>
		public void CollectRewards(CollectFinishedDelegate rewardCollectAnimationFinished, bool boosterEarned)
		{
			collectFinishedDelegate = rewardCollectAnimationFinished;
			sparkParticle.SetActive(false);
			audioManager.StopMusic("WOF spark");
			if (collectChain != null)
			{
				collectChain.Start();
			}
		}

		/// <summary>
		/// Shows the chip box and the free-spin booster box side by side. The booster box then
		/// shakes and fades out, and a hand demonstrates a swipe. The chip box is kept as
		/// firstSpinBox, and its amount is kept for the next call.
		/// </summary>
		private void AnimateFreeSpinReward(long chipReward, string boosterReward)
		{
			WheelOfFortuneRewards rewards = base.gameObject.GetComponent<WheelOfFortuneRewards>();
			GameObject leftBox = GenerateBox(chipRewardInitialPosition);
			WheelOfFortuneRewardBox leftBoxScript = leftBox.GetComponent<WheelOfFortuneRewardBox>();
			leftBoxScript.SetChipReward(isMultiplied: false, chipReward);
			rewards.SetChipReward(chipReward, leftBoxScript.chipAmount, false);
			GameObject rightBox = GenerateBox(boostRewardInitialPosition);
			WheelOfFortuneRewardBox rightBoxScript = rightBox.GetComponent<WheelOfFortuneRewardBox>();
			rightBoxScript.SetBoosterReward(isWinned: true);
			rewards.SetBoosterReward(boosterReward, rightBoxScript.booster, false);
			// The booster box starts at zero scale before its position animation.
			rightBox.GetComponent<RectTransform>().localScale = GinRummyConstants.VECTOR_ZERO;
			RectTransform handParentTransform = handSwipeParent.GetComponent<RectTransform>();
			// Captures the hand parent's current position before showSwipeHand moves it, so the
			// later MoveCoroutine can slide the parent back to this spot.
			Vector2 anchoredPosition = handParentTransform.anchoredPosition;
			RectTransform handTransform = handSwipe.GetComponent<RectTransform>();
			Action showSwipeHand = delegate
			{
				handSwipeParent.SetActive(true);
				// The hand's Animator is switched off while the scripted moves drive its
				// transform, and finishPresent switches it back on.
				handSwipe.GetComponent<Animator>().enabled = false;
				handParentTransform.anchoredPosition = middleRightPosition;
				handTransform.anchoredPosition = new Vector2(0f, 0f);
				handTransform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			};
			Action finishPresent = delegate
			{
				UnityEngine.Object.DestroyImmediate(rightBox);
				handSwipe.GetComponent<Animator>().enabled = true;
				if (presentFinishedDelegate != null)
				{
					presentFinishedDelegate();
				}
			};
			// The fade length is shared by the box fade-out and the hand fade-in. The slide-back
			// length is used by the scale and both return moves, and the swipe length is used by
			// the final move and the fade-out.
			float fadeDuration = 0.5f;
			float slideBackDuration = 0.4f;
			float swipeDuration = 0.8f;
			// Order: the chip box goes to the middle left with a +5° tilt. After 0.3 s the booster
			// box goes to the middle right with -5°. Both float for 2 s, then the booster stops,
			// shakes and fades. The hand appears at the middle right at 1.5× scale, shrinks back
			// to 1× while returning, and then swipes toward (450,-300) while fading.
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Parallel(leftBoxScript.PositionAnimation(middleLeftPosition, 5f, 0.7f)).Delay(0.3f)
				.Add(rightBoxScript.PositionAnimation(middleRightPosition, -5f, 0.7f))
				.Parallel(leftBoxScript.StartFloatAnimation(left: true))
				.Parallel(rightBoxScript.StartFloatAnimation(left: false))
				.Delay(2f)
				.Parallel(rightBoxScript.StopFloatAnimation())
				.Add(rightBoxScript.ShakeAnimation(0.6f))
				.Add(delegate
				{
					audioManager.PlaySfx("WOF booster smoke");
				})
				.Parallel(ViewUtil.FadeCoroutine(rightBox, 1f, 0f, fadeDuration, easeInEaseOut))
				.Add(showSwipeHand)
				.Add(ViewUtil.FadeCoroutine(handSwipeParent, 0f, 1f, fadeDuration, easeInEaseOut))
				.Parallel(ViewUtil.ScaleCoroutine(handSwipe, new Vector3(1f, 1f, 1f), slideBackDuration, easeInEaseOut))
				.Parallel(ViewUtil.MoveCoroutine(handParentTransform, anchoredPosition, slideBackDuration, easeInEaseOut))
				.Add(ViewUtil.MoveCoroutine(handTransform, new Vector2(370f, 50f), slideBackDuration, easeInEaseOut))
				.Parallel(ViewUtil.MoveCoroutine(handTransform, new Vector2(450f, -300f), swipeDuration, easeInEaseOut))
				.Add(ViewUtil.FadeCoroutine(handSwipe, 1f, 0f, swipeDuration, easeInEaseOut))
				.Add(finishPresent);
			coroutineChain.Start();
			// Set after the chain is started. The chain's closures do not read these fields, so
			// this order leaves the animation unaffected.
			firstSpinBox = leftBox;
			firstSpinChipReward = chipReward;
		}

		/// <summary>
		/// Second spin with a multiplier booster. The new chip box and booster box merge on the
		/// right into mergedBox, which shows earnedChips. At collect time the held first-spin box
		/// and mergedBox merge into totalBox.
		/// </summary>
		private void AnimateSecondSpinMultiplierReward(long earnedChips, long chipReward, string boosterReward)
		{
			WheelOfFortuneRewards rewards = base.gameObject.GetComponent<WheelOfFortuneRewards>();
			GameObject chipBox = GenerateBox(chipRewardInitialPosition);
			WheelOfFortuneRewardBox chipBoxScript = chipBox.GetComponent<WheelOfFortuneRewardBox>();
			chipBoxScript.SetChipReward(isMultiplied: false, chipReward);
			rewards.SetChipReward(chipReward, chipBoxScript.chipAmount, false);
			RectTransform chipBoxTransform = chipBox.GetComponent<RectTransform>();
			GameObject boosterBox = GenerateBox(boostRewardInitialPosition);
			WheelOfFortuneRewardBox boosterBoxScript = boosterBox.GetComponent<WheelOfFortuneRewardBox>();
			boosterBoxScript.SetBoosterReward(isWinned: true);
			rewards.SetBoosterReward(boosterReward, boosterBoxScript.booster, false);
			boosterBox.GetComponent<RectTransform>().localScale = GinRummyConstants.VECTOR_ZERO;
			// mergedBox starts hidden at the middle right, tilted -5° like the other right-side
			// boxes, and is revealed when the two boxes merge into it.
			GameObject mergedBox = GenerateBox(middleRightPosition);
			WheelOfFortuneRewardBox mergedBoxScript = mergedBox.GetComponent<WheelOfFortuneRewardBox>();
			mergedBoxScript.SetChipReward(isMultiplied: true, earnedChips);
			rewards.SetChipReward(earnedChips, mergedBoxScript.chipAmount, false);
			mergedBox.SetActive(false);
			RectTransform mergedBoxTransform = mergedBox.GetComponent<RectTransform>();
			mergedBoxTransform.localRotation = Quaternion.Euler(0f, 0f, -5f);
			GameObject totalBox = GenerateBox(middleCollidePosition);
			WheelOfFortuneRewardBox totalBoxScript = totalBox.GetComponent<WheelOfFortuneRewardBox>();
			// The combined amount is the multiplied chips of this spin plus the free spin's chips.
			// For example, 3000 earned now plus 1000 held gives 4000 on totalBox.
			long chipAmount = earnedChips + firstSpinChipReward;
			totalBoxScript.SetChipReward(isMultiplied: true, chipAmount);
			rewards.SetChipReward(chipAmount, totalBoxScript.chipAmount, false);
			totalBox.SetActive(false);
			// The chip box enters at the middle right and is pushed down to the bottom right. The
			// booster box then enters at the top right, and after 0.5 s the side merge runs.
			CoroutineChain presentChain = CoroutineChain.StartChain(StartCoroutine).Add(chipBoxScript.PositionAnimation(middleRightPosition, -5f, 0.7f, false)).Delay(0.1f)
				.Parallel(ViewUtil.MoveCoroutine(chipBoxTransform, bottomRightPosition, 0.4f, easeInEaseOut))
				.Add(boosterBoxScript.PositionAnimation(topRightPosition, -5f, 0.7f, false))
				.Delay(0.5f);
			CoroutineChain sideMergeChain = GetSideMergeChain(chipBox, boosterBox, mergedBox, middleRightPosition, left: false);
			// The side merge is linked after the entry steps. The presentation ends inside it,
			// where finishPresent is queued.
			presentChain.Link(sideMergeChain);
			presentChain.Start();
			// Built now but started only by CollectRewards. The held box is the left side and the
			// merged box is the right side of the final merge.
			collectChain = GetMergeChain(firstSpinBox, mergedBox, totalBox);
		}

		/// <summary>
		/// Second spin with a non-multiplier booster. The held first-spin box and the new chip box
		/// merge on the left into totalBox. At collect time, totalBox collides with the booster box
		/// on the right.
		/// </summary>
		private void AnimateSecondSpinNonMultiplierReward(long chipReward, string boosterReward)
		{
			WheelOfFortuneRewards rewards = base.gameObject.GetComponent<WheelOfFortuneRewards>();
			GameObject chipBox = GenerateBox(chipRewardInitialPosition);
			WheelOfFortuneRewardBox chipBoxScript = chipBox.GetComponent<WheelOfFortuneRewardBox>();
			chipBoxScript.SetChipReward(isMultiplied: false, chipReward);
			rewards.SetChipReward(chipReward, chipBoxScript.chipAmount, false);
			RectTransform chipBoxTransform = chipBox.GetComponent<RectTransform>();
			chipBoxTransform.localScale = GinRummyConstants.VECTOR_ZERO;
			GameObject boosterBox = GenerateBox(boostRewardInitialPosition);
			WheelOfFortuneRewardBox boosterBoxScript = boosterBox.GetComponent<WheelOfFortuneRewardBox>();
			boosterBoxScript.SetBoosterReward(isWinned: true);
			rewards.SetBoosterReward(boosterReward, boosterBoxScript.booster, false);
			RectTransform boosterBoxTransform = boosterBox.GetComponent<RectTransform>();
			boosterBoxTransform.localScale = GinRummyConstants.VECTOR_ZERO;
			GameObject totalBox = GenerateBox(middleLeftPosition);
			WheelOfFortuneRewardBox totalBoxScript = totalBox.GetComponent<WheelOfFortuneRewardBox>();
			// The total is the new chip reward plus the held free-spin amount. For example, 500
			// plus 1000 shows 1500.
			long chipAmount = chipReward + firstSpinChipReward;
			totalBoxScript.SetChipReward(isMultiplied: true, chipAmount);
			rewards.SetChipReward(chipAmount, totalBoxScript.chipAmount, false);
			totalBox.SetActive(false);
			RectTransform totalBoxTransform = totalBox.GetComponent<RectTransform>();
			// The +5° tilt matches the tilt of left-side boxes, because totalBox replaces them at
			// the middle left.
			totalBoxTransform.localRotation = Quaternion.Euler(0f, 0f, 5f);
			RectTransform firstSpinBoxTransform = firstSpinBox.GetComponent<RectTransform>();
			WheelOfFortuneRewardBox firstSpinBoxScript = firstSpinBox.GetComponent<WheelOfFortuneRewardBox>();
			// The booster box enters at the middle right. After 0.3 s the held box stops floating
			// and drops to the bottom left. The new chip box then enters at the top left, and
			// after 0.5 s the side merge combines the two left boxes.
			CoroutineChain presentChain = CoroutineChain.StartChain(StartCoroutine).Parallel(boosterBoxScript.PositionAnimation(middleRightPosition, -5f, 0.7f)).Delay(0.3f)
				.Parallel(firstSpinBoxScript.StopFloatAnimation())
				.Parallel(ViewUtil.MoveCoroutine(firstSpinBoxTransform, bottomLeftPosition, 0.4f, easeInEaseOut))
				.Add(chipBoxScript.PositionAnimation(topLeftPosition, 5f, 0.7f, false))
				.Delay(0.5f);
			CoroutineChain sideMergeChain = GetSideMergeChain(firstSpinBox, chipBox, totalBox, middleLeftPosition, left: true);
			presentChain.Link(sideMergeChain);
			presentChain.Start();
			GameObject boosterParticle = (WheelOfFortuneRewards.IsBoosterPrivateTable(boosterReward) ? ptParticle : xpParticle);
			// totalBoxScript is the merged left total box. It collides with the booster box at collect
			// time.
			collectChain = GetCollideChain(totalBoxScript, boosterBoxScript, boosterParticle);
		}

		/// <summary>
		/// A multiplier booster on a first spin. The chip box and booster box are presented side by
		/// side. At collect time they merge into middleBox, which shows earnedChips.
		/// </summary>
		private void AnimateMergingBoxes(long earnedChips, long chipReward, string boosterReward)
		{
			WheelOfFortuneRewards rewards = base.gameObject.GetComponent<WheelOfFortuneRewards>();
			GameObject leftBox = GenerateBox(chipRewardInitialPosition);
			WheelOfFortuneRewardBox leftBoxScript = leftBox.GetComponent<WheelOfFortuneRewardBox>();
			leftBoxScript.SetChipReward(isMultiplied: false, chipReward);
			rewards.SetChipReward(chipReward, leftBoxScript.chipAmount, false);
			GameObject rightBox = GenerateBox(boostRewardInitialPosition);
			WheelOfFortuneRewardBox rightBoxScript = rightBox.GetComponent<WheelOfFortuneRewardBox>();
			rightBoxScript.SetBoosterReward(isWinned: true);
			rewards.SetBoosterReward(boosterReward, rightBoxScript.booster, false);
			rightBox.GetComponent<RectTransform>().localScale = GinRummyConstants.VECTOR_ZERO;
			GameObject middleBox = GenerateBox(middleCollidePosition);
			WheelOfFortuneRewardBox middleBoxScript = middleBox.GetComponent<WheelOfFortuneRewardBox>();
			middleBoxScript.SetChipReward(isMultiplied: true, earnedChips);
			rewards.SetChipReward(earnedChips, middleBoxScript.chipAmount, false);
			// middleBox stays hidden at the collide position until the merge step switches it on.
			middleBox.SetActive(false);
			Action finishPresent = delegate
			{
				if (presentFinishedDelegate != null)
				{
					presentFinishedDelegate();
				}
			};
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Parallel(leftBoxScript.PositionAnimation(middleLeftPosition, 5f, 0.7f)).Delay(0.3f)
				.Add(rightBoxScript.PositionAnimation(middleRightPosition, -5f, 0.7f))
				.Add(finishPresent);
			coroutineChain.Start();
			// The left and right boxes are handed over to the merge chain, which destroys them
			// when middleBox appears.
			collectChain = GetMergeChain(leftBox, rightBox, middleBox);
		}

		/// <summary>
		/// Presents the chip box and the booster box. Whether the booster was earned decides both
		/// its display and the collect sequence. An earned booster makes the boxes collide.
		/// Otherwise, the booster box shows an info bubble and the chip box is collected alone.
		/// </summary>
		private void AnimateNonMergingBoxes(long chipReward, string boosterReward, bool boosterEarned)
		{
			WheelOfFortuneRewards rewards = base.gameObject.GetComponent<WheelOfFortuneRewards>();
			GameObject leftBox = GenerateBox(chipRewardInitialPosition);
			WheelOfFortuneRewardBox leftBoxScript = leftBox.GetComponent<WheelOfFortuneRewardBox>();
			leftBoxScript.SetChipReward(isMultiplied: false, chipReward);
			rewards.SetChipReward(chipReward, leftBoxScript.chipAmount, false);
			GameObject rightBox = GenerateBox(boostRewardInitialPosition);
			WheelOfFortuneRewardBox rightBoxScript = rightBox.GetComponent<WheelOfFortuneRewardBox>();
			rightBoxScript.SetBoosterReward(boosterEarned);
			// The last argument is the negation of boosterEarned, so it is true only for a booster
			// that was not won.
			rewards.SetBoosterReward(boosterReward, rightBoxScript.booster, !boosterEarned);
			rightBox.GetComponent<RectTransform>().localScale = GinRummyConstants.VECTOR_ZERO;
			Action finishPresent = delegate
			{
				if (presentFinishedDelegate != null)
				{
					presentFinishedDelegate();
				}
				// The info bubble is started only for an unearned booster, and only after the
				// present callback has run.
				if (!boosterEarned)
				{
					StartCoroutine(rightBoxScript.InfoBubbleAnimation());
				}
			};
			Action hideInfoBubble = delegate
			{
				rightBoxScript.infoBubble.SetActive(false);
			};
			// The collect sequence always begins by hiding the info bubble. One of the two chains
			// below is then linked after that step.
			CoroutineChain pendingCollectChain = CoroutineChain.StartChain(StartCoroutine);
			pendingCollectChain.Add(hideInfoBubble);
			// The chip box enters at the middle left. After 0.3 s the booster box enters at the
			// middle right, and 0.25 s later the presentation ends.
			CoroutineChain presentChain = CoroutineChain.StartChain(StartCoroutine).Parallel(leftBoxScript.PositionAnimation(middleLeftPosition, 5f, 0.7f)).Delay(0.3f)
				.Add(rightBoxScript.PositionAnimation(middleRightPosition, -5f, 0.7f))
				.Delay(0.25f)
				.Add(finishPresent);
			presentChain.Start();
			if (boosterEarned)
			{
				// A private-table booster gets its own particle, and every other booster gets the
				// xp particle.
				GameObject boosterParticle = (WheelOfFortuneRewards.IsBoosterPrivateTable(boosterReward) ? ptParticle : xpParticle);
				CoroutineChain collideChain = GetCollideChain(leftBoxScript, rightBoxScript, boosterParticle);
				pendingCollectChain.Link(collideChain);
				collectChain = pendingCollectChain;
			}
			else
			{
				CoroutineChain singleRewardChain = GetSingleRewardChain(leftBoxScript, rightBoxScript);
				pendingCollectChain.Link(singleRewardChain);
				collectChain = pendingCollectChain;
			}
		}

		/// <summary>
		/// Moves box1 and box2 onto mergePosition over 0.2 s and destroys both. It then shows
		/// middleBox, scales it in, fires the present callback, and starts middleBox floating
		/// toward the given side. This chain is where the second-spin presentations end.
		/// </summary>
		private CoroutineChain GetSideMergeChain(GameObject box1, GameObject box2, GameObject middleBox, Vector2 mergePosition, bool left)
		{
			Action swapInMiddleBox = delegate
			{
				// Both boxes are destroyed immediately, so any step queued after this must not use
				// them. Their transforms are fetched earlier, outside the closures.
				UnityEngine.Object.DestroyImmediate(box1);
				UnityEngine.Object.DestroyImmediate(box2);
				middleBox.SetActive(true);
			};
			Action finishPresent = delegate
			{
				if (presentFinishedDelegate != null)
				{
					presentFinishedDelegate();
				}
			};
			RectTransform box1Transform = box1.GetComponent<RectTransform>();
			RectTransform box2Transform = box2.GetComponent<RectTransform>();
			WheelOfFortuneRewardBox middleBoxScript = middleBox.GetComponent<WheelOfFortuneRewardBox>();
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Add(delegate
			{
				audioManager.PlaySfx("WOF reward merge");
			}).Parallel(ViewUtil.MoveCoroutine(box1Transform, mergePosition, 0.2f, easeInEaseOut))
				.Add(ViewUtil.MoveCoroutine(box2Transform, mergePosition, 0.2f, easeInEaseOut))
				.Add(swapInMiddleBox)
				.Add(middleBoxScript.ScaleAnimation(0.6f, true))
				.Add(finishPresent)
				.Add(middleBoxScript.StartFloatAnimation(left));
			return coroutineChain;
		}

		/// <summary>
		/// Collect sequence for a merge. The pre-move shake comes first. Both boxes then meet at
		/// the collide position and are replaced by middleBox. Fireworks and coins play, then a
		/// 4-unit countdown and a 4-second glow. middleBox flies to the final position and is
		/// destroyed before the collect callback.
		/// </summary>
		private CoroutineChain GetMergeChain(GameObject leftBox, GameObject rightBox, GameObject middleBox)
		{
			Action swapInMiddleBox = delegate
			{
				UnityEngine.Object.DestroyImmediate(leftBox);
				UnityEngine.Object.DestroyImmediate(rightBox);
				middleBox.SetActive(true);
			};
			Action finishCollect = delegate
			{
				UnityEngine.Object.DestroyImmediate(middleBox);
				if (collectFinishedDelegate != null)
				{
					collectFinishedDelegate();
				}
			};
			// Components are fetched here, before the chain runs, because swapInMiddleBox destroys
			// leftBox and rightBox partway through.
			WheelOfFortuneRewardBox leftBoxScript = leftBox.GetComponent<WheelOfFortuneRewardBox>();
			WheelOfFortuneRewardBox rightBoxScript = rightBox.GetComponent<WheelOfFortuneRewardBox>();
			WheelOfFortuneRewardBox middleBoxScript = middleBox.GetComponent<WheelOfFortuneRewardBox>();
			RectTransform leftBoxTransform = leftBox.GetComponent<RectTransform>();
			RectTransform rightBoxTransform = rightBox.GetComponent<RectTransform>();
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Parallel(ViewUtil.MoveCoroutine(leftBoxTransform, middleCollidePosition, 0.2f, easeInEaseOut))
				.Add(ViewUtil.MoveCoroutine(rightBoxTransform, middleCollidePosition, 0.2f, easeInEaseOut))
				.Add(swapInMiddleBox)
				.Parallel(FireworkAnimation())
				.Parallel(CoinAnimation(7f))
				.Add(middleBoxScript.ScaleAnimation(0.4f, false))
				.Parallel(middleBoxScript.CountdownAnimation(base.gameObject.GetComponent<WheelOfFortuneRewards>(), 4f))
				.Add(GlowAnimation(4f))
				.Add(WheelCloseSound)
				.Add(middleBoxScript.CollectAnimation(finalPosition, false))
				.Add(finishCollect);
			CoroutineChain preMoveChain = GetPreMoveChain(leftBoxScript, rightBoxScript);
			// The pre-move chain runs first, with the merge steps linked after it, and the
			// combined chain is what gets stored and started later.
			return preMoveChain.Link(coroutineChain);
		}

		/// <summary>
		/// Collect sequence for two boxes that stay separate. They hit each other around the
		/// collide point and run magnet animations, and a countdown runs on the left box. Both then
		/// fly to the final position and are destroyed before the collect callback.
		/// </summary>
		private CoroutineChain GetCollideChain(WheelOfFortuneRewardBox leftBox, WheelOfFortuneRewardBox rightBox, GameObject boosterParticle)
		{
			Action finishCollect = delegate
			{
				UnityEngine.Object.DestroyImmediate(leftBox.gameObject);
				UnityEngine.Object.DestroyImmediate(rightBox.gameObject);
				if (collectFinishedDelegate != null)
				{
					collectFinishedDelegate();
				}
			};
			// The offset is 45% of the box width, so the centers end up 0.9 widths apart and the
			// boxes overlap. For example, a width of 400 gives an offset of 180 and targets
			// (-180,90) and (180,90), and the inner edges overlap by 40.
			float boxWidth = leftBox.gameObject.GetComponent<RectTransform>().sizeDelta.x;
			float collideOffset = boxWidth * 0.45f;
			Vector2 leftDestination = new Vector2(middleCollidePosition.x - collideOffset, middleCollidePosition.y);
			Vector2 rightDestination = new Vector2(middleCollidePosition.x + collideOffset, middleCollidePosition.y);
			// The two delays add up to 0.5, the same length passed to CollideAnimation.
			// fireworkLead sets how much of that span comes after the fireworks and coins are
			// queued.
			float fireworkLead = 0.4f;
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Parallel(leftBox.CollideAnimation(leftDestination, 0.5f, left: true))
				.Parallel(rightBox.CollideAnimation(rightDestination, 0.5f, left: false))
				.Delay(0.5f - fireworkLead)
				.Parallel(FireworkAnimation())
				.Parallel(CoinAnimation(7f, boosterParticle))
				.Delay(fireworkLead)
				.Parallel(leftBox.MagnetAnimation())
				.Parallel(rightBox.MagnetAnimation(0.5f))
				.Parallel(leftBox.CountdownAnimation(base.gameObject.GetComponent<WheelOfFortuneRewards>()))
				.Add(GlowAnimation(4f))
				.Add(WheelCloseSound)
				.Parallel(leftBox.CollectAnimation(finalPosition, true))
				.Add(rightBox.CollectAnimation(finalPosition, true))
				.Add(finishCollect);
			CoroutineChain preMoveChain = GetPreMoveChain(leftBox, rightBox);
			return preMoveChain.Link(coroutineChain);
		}

		/// <summary>
		/// Collect sequence when no booster was won. The booster box stops floating and smokes.
		/// After 1.5 s the chip box shakes, moves to the collide position, and plays fireworks and
		/// coins, a countdown and a glow. It then flies to the final position, and only the chip
		/// box is destroyed before the callback.
		/// </summary>
		private CoroutineChain GetSingleRewardChain(WheelOfFortuneRewardBox leftBox, WheelOfFortuneRewardBox rightBox)
		{
			Action finishCollect = delegate
			{
				UnityEngine.Object.DestroyImmediate(leftBox.gameObject);
				if (collectFinishedDelegate != null)
				{
					collectFinishedDelegate();
				}
			};
			Action startSmoke = delegate
			{
				rightBox.StartSmokeAnimation();
				audioManager.PlaySfx("WOF booster smoke");
			};
			RectTransform leftBoxTransform = leftBox.gameObject.GetComponent<RectTransform>();
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Add(rightBox.StopFloatAnimation())
				.Add(delegate
				{
					audioManager.PlaySfx("WOF booster smoke");
				})
				.Add(startSmoke)
				.Delay(1.5f)
				.Add(delegate
				{
					audioManager.PlaySfx("WOF reward");
				})
				.Add(leftBox.StopFloatAnimation())
				.Add(leftBox.ShakeAnimation(0.8f))
				.Add(ViewUtil.MoveCoroutine(leftBoxTransform, middleCollidePosition, 0.2f, easeInEaseOut))
				.Parallel(FireworkAnimation())
				.Parallel(CoinAnimation(7f))
				.Add(leftBox.ScaleAnimation(0.4f, false))
				.Parallel(leftBox.CountdownAnimation(base.gameObject.GetComponent<WheelOfFortuneRewards>()))
				.Add(GlowAnimation(4f))
				.Add(WheelCloseSound)
				.Add(leftBox.CollectAnimation(finalPosition, false))
				.Add(finishCollect);
			return coroutineChain;
		}

		/// <summary>
		/// Shared opening of the merge and collide sequences. The reward sound plays, both boxes
		/// stop floating, and both shake for 0.8.
		/// </summary>
		private CoroutineChain GetPreMoveChain(WheelOfFortuneRewardBox leftBox, WheelOfFortuneRewardBox rightBox)
		{
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Add(delegate
			{
				audioManager.PlaySfx("WOF reward");
			}).Parallel(leftBox.StopFloatAnimation())
				.Parallel(rightBox.StopFloatAnimation())
				.Parallel(leftBox.ShakeAnimation(0.8f))
				.Add(rightBox.ShakeAnimation(0.8f));
			return coroutineChain;
		}

		/// <summary>
		/// The prefab is cloned without a parent, given its anchored position, then parented with
		/// worldPositionStays false. Unity therefore keeps the local values rather than the world
		/// pose, and the position holds relative to frontCanvas.
		/// </summary>
		private GameObject GenerateBox(Vector2 initialPosition)
		{
			GameObject box = UnityEngine.Object.Instantiate(rewardBoxPrefab);
			RectTransform boxTransform = box.GetComponent<RectTransform>();
			boxTransform.anchoredPosition = initialPosition;
			boxTransform.SetParent(frontCanvas, false);
			return box;
		}

		/// <summary>
		/// Turns on the coin particles and waits half of the given duration before stopping them.
		/// For example, 7 gives a 3.5 s wait. With an extra particle, the coin emission maximum is
		/// raised to 15, the coin emitter is moved 125 left and 45 down from its current anchored
		/// position, and the extra particle is shown and stopped with it.
		/// </summary>
		private IEnumerator CoinAnimation(float duration, GameObject extraParticle = null)
		{
			coinParticle.SetActive(true);
			ParticleSystem coinParticleSystem = coinParticle.GetComponent<ParticleSystem>();
			if (extraParticle != null)
			{
				ParticleSystem.EmissionModule emission = coinParticleSystem.emission;
				ParticleSystem.MinMaxCurve rate = emission.rate;
				rate.constantMax = 15f;
				emission.rate = rate;
				RectTransform coinRect = coinParticle.GetComponent<RectTransform>();
				coinRect.anchoredPosition -= new Vector2(125f, 45f);
				extraParticle.SetActive(true);
			}
			yield return new WaitForSeconds(duration * 0.5f);
			coinParticleSystem.Stop();
			if (extraParticle != null)
			{
				extraParticle.GetComponent<ParticleSystem>().Stop();
			}
		}

		/// <summary>
		/// Shows both glows and starts them turning in opposite directions, 90° each way, with loop
		/// enabled. The glows are hidden after the duration.
		/// </summary>
		private IEnumerator GlowAnimation(float duration)
		{
			glow1.SetActive(true);
			glow2.SetActive(true);
			StartCoroutine(ViewUtil.RotateCoroutine(glow1, new Vector3(0f, 0f, 90f), duration, loop: true));
			StartCoroutine(ViewUtil.RotateCoroutine(glow2, new Vector3(0f, 0f, -90f), duration, loop: true));
			yield return new WaitForSeconds(duration);
			glow1.SetActive(false);
			glow2.SetActive(false);
		}

		/// <summary>
		/// Plays the fireworks forward and then back, 2n-1 bursts for n particle systems, 0.2 s
		/// apart. For n = 3 the index runs i = 0,1,2 to 0,1,2, then i = 3 gives 3-2-0 = 1 and i = 4
		/// gives 3-2-1 = 0. The order is 0,1,2,1,0. With no systems, the loop does not run.
		/// </summary>
		private IEnumerator FireworkAnimation()
		{
			int fireworkCount = fireworkParticles.Length;
			for (int i = 0; i < fireworkCount * 2 - 1; i++)
			{
				audioManager.PlaySfx("Firework");
				int index = ((i < fireworkCount) ? i : (fireworkCount - 2 - i % fireworkCount));
				fireworkParticles[index].Play();
				yield return new WaitForSeconds(0.2f);
				// The sizzle plays once, after the second burst and its 0.2 s wait.
				if (i == 1)
				{
					audioManager.PlaySfx("Firework sizzle");
				}
			}
		}
	}
}
