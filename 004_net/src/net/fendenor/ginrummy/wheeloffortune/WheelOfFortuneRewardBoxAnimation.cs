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

		private AnimationCurve easeInEaseOut = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		private PresentFinishedDelegate presentFinishedDelegate;

		private CollectFinishedDelegate collectFinishedDelegate;

		private GameObject firstSpinBox;

		private long firstSpinChipReward;

		private CoroutineChain collectChain;

		[Inject]
		public IAudioManager audioManager { get; set; }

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

		public void AnimateRewards(long earnedChips, long chipReward, string boosterReward, bool boosterEarned, PresentFinishedDelegate rewardPresentAnimationFinished)
		{
			presentFinishedDelegate = rewardPresentAnimationFinished;
			// firstSpinBox stays null until a free-spin reward has been presented. After that, the
			// next call is treated as the second spin and adds to the stored first-spin chips.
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
				return;
			}
			// Second spin: firstSpinBox and firstSpinChipReward from the free spin must still be
			// set here.
			if (WheelOfFortuneRewards.IsBoosterMultiplier(boosterReward))
			{
				AnimateSecondSpinMultiplierReward(earnedChips, chipReward, boosterReward);
			}
			else
			{
				AnimateSecondSpinNonMultiplierReward(chipReward, boosterReward);
			}
		}

		public void AnimateSpark()
		{
			sparkParticle.SetActive(true);
			// The spark loop plays through PlayMusic so that CollectRewards can stop it with
			// StopMusic.
			audioManager.PlayMusic("WOF spark");
		}

		public void CollectRewards(CollectFinishedDelegate rewardCollectAnimationFinished, bool boosterEarned)
		{
			collectFinishedDelegate = rewardCollectAnimationFinished;
			sparkParticle.SetActive(false);
			audioManager.StopMusic("WOF spark");
			// collectChain is null until a non-free-spin presentation has built one. In that case
			// only the spark is stopped and collectFinishedDelegate is never invoked.
			if (collectChain != null)
			{
				collectChain.Start();
			}
		}

		private void AnimateFreeSpinReward(long chipReward, string boosterReward)
		{
			WheelOfFortuneRewards component = base.gameObject.GetComponent<WheelOfFortuneRewards>();
			GameObject gameObject = GenerateBox(chipRewardInitialPosition);
			WheelOfFortuneRewardBox component2 = gameObject.GetComponent<WheelOfFortuneRewardBox>();
			component2.SetChipReward(isMultiplied: false, chipReward);
			component.SetChipReward(chipReward, component2.chipAmount, false);
			GameObject rightBox = GenerateBox(boostRewardInitialPosition);
			WheelOfFortuneRewardBox component3 = rightBox.GetComponent<WheelOfFortuneRewardBox>();
			component3.SetBoosterReward(isWinned: true);
			component.SetBoosterReward(boosterReward, component3.booster, false);
			rightBox.GetComponent<RectTransform>().localScale = GinRummyConstants.VECTOR_ZERO;
			RectTransform handParentTransform = handSwipeParent.GetComponent<RectTransform>();
			Vector2 anchoredPosition = handParentTransform.anchoredPosition;
			RectTransform handTransform = handSwipe.GetComponent<RectTransform>();
			// Puts the hand at the booster box position, enlarged to 1.5, so it can shrink and
			// slide back to its saved layout position.
			Action action = delegate
			{
				handSwipeParent.SetActive(true);
				// The hand's Animator is off while the chain drives its transform, and is
				// re-enabled after the prompt ends.
				handSwipe.GetComponent<Animator>().enabled = false;
				handParentTransform.anchoredPosition = middleRightPosition;
				handTransform.anchoredPosition = new Vector2(0f, 0f);
				handTransform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			};
			Action action2 = delegate
			{
				// The booster box is only needed for the free-spin prompt. It is destroyed before
				// the present callback fires.
				UnityEngine.Object.DestroyImmediate(rightBox);
				handSwipe.GetComponent<Animator>().enabled = true;
				if (presentFinishedDelegate != null)
				{
					presentFinishedDelegate();
				}
			};
			float num = 0.5f;
			float num2 = 0.4f;
			float num3 = 0.8f;
			// Free spin sets no collectChain, so CollectRewards starts nothing for this path until
			// the second spin replaces it.
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Parallel(component2.PositionAnimation(middleLeftPosition, 5f, 0.7f)).Delay(0.3f)
				.Add(component3.PositionAnimation(middleRightPosition, -5f, 0.7f))
				.Parallel(component2.StartFloatAnimation(left: true))
				.Parallel(component3.StartFloatAnimation(left: false))
				.Delay(2f)
				.Parallel(component3.StopFloatAnimation())
				.Add(component3.ShakeAnimation(0.6f))
				.Add(delegate
				{
					audioManager.PlaySfx("WOF booster smoke");
				})
				.Parallel(ViewUtil.FadeCoroutine(rightBox, 1f, 0f, num, easeInEaseOut))
				.Add(action)
				.Add(ViewUtil.FadeCoroutine(handSwipeParent, 0f, 1f, num, easeInEaseOut))
				.Parallel(ViewUtil.ScaleCoroutine(handSwipe, new Vector3(1f, 1f, 1f), num2, easeInEaseOut))
				.Parallel(ViewUtil.MoveCoroutine(handParentTransform, anchoredPosition, num2, easeInEaseOut))
				.Add(ViewUtil.MoveCoroutine(handTransform, new Vector2(370f, 50f), num2, easeInEaseOut))
				.Parallel(ViewUtil.MoveCoroutine(handTransform, new Vector2(450f, -300f), num3, easeInEaseOut))
				.Add(ViewUtil.FadeCoroutine(handSwipe, 1f, 0f, num3, easeInEaseOut))
				.Add(action2);
			coroutineChain.Start();
			// These are kept for the second spin. The chip box is not destroyed here; it is merged
			// or moved by the second-spin animation.
			firstSpinBox = gameObject;
			firstSpinChipReward = chipReward;
		}

		private void AnimateSecondSpinMultiplierReward(long earnedChips, long chipReward, string boosterReward)
		{
			WheelOfFortuneRewards component = base.gameObject.GetComponent<WheelOfFortuneRewards>();
			GameObject gameObject = GenerateBox(chipRewardInitialPosition);
			WheelOfFortuneRewardBox component2 = gameObject.GetComponent<WheelOfFortuneRewardBox>();
			component2.SetChipReward(isMultiplied: false, chipReward);
			component.SetChipReward(chipReward, component2.chipAmount, false);
			RectTransform component3 = gameObject.GetComponent<RectTransform>();
			GameObject gameObject2 = GenerateBox(boostRewardInitialPosition);
			WheelOfFortuneRewardBox component4 = gameObject2.GetComponent<WheelOfFortuneRewardBox>();
			component4.SetBoosterReward(isWinned: true);
			component.SetBoosterReward(boosterReward, component4.booster, false);
			gameObject2.GetComponent<RectTransform>().localScale = GinRummyConstants.VECTOR_ZERO;
			// This box starts hidden and is shown by the side merge, replacing the chip and
			// booster boxes at middleRightPosition.
			GameObject gameObject3 = GenerateBox(middleRightPosition);
			WheelOfFortuneRewardBox component5 = gameObject3.GetComponent<WheelOfFortuneRewardBox>();
			component5.SetChipReward(isMultiplied: true, earnedChips);
			component.SetChipReward(earnedChips, component5.chipAmount, false);
			gameObject3.SetActive(false);
			RectTransform component6 = gameObject3.GetComponent<RectTransform>();
			// Tilted -5 degrees to match the right-side boxes, which animate with a -5 rotation,
			// so the merge result appears in the same pose.
			component6.localRotation = Quaternion.Euler(0f, 0f, -5f);
			GameObject gameObject4 = GenerateBox(middleCollidePosition);
			WheelOfFortuneRewardBox component7 = gameObject4.GetComponent<WheelOfFortuneRewardBox>();
			// The total shown is this spin's earned chips plus the first spin's chip reward. For
			// example, 500 earned plus a 1000 first-spin reward shows 1500.
			long chipAmount = earnedChips + firstSpinChipReward;
			component7.SetChipReward(isMultiplied: true, chipAmount);
			component.SetChipReward(chipAmount, component7.chipAmount, false);
			gameObject4.SetActive(false);
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Add(component2.PositionAnimation(middleRightPosition, -5f, 0.7f, false)).Delay(0.1f)
				.Parallel(ViewUtil.MoveCoroutine(component3, bottomRightPosition, 0.4f, easeInEaseOut))
				.Add(component4.PositionAnimation(topRightPosition, -5f, 0.7f, false))
				.Delay(0.5f);
			CoroutineChain coroutineChain2 = GetSideMergeChain(gameObject, gameObject2, gameObject3, middleRightPosition, left: false);
			coroutineChain.Link(coroutineChain2);
			coroutineChain.Start();
			// At collect time, the first-spin box and the merged right box combine into the hidden
			// total box at the center.
			collectChain = GetMergeChain(firstSpinBox, gameObject3, gameObject4);
		}

		private void AnimateSecondSpinNonMultiplierReward(long chipReward, string boosterReward)
		{
			WheelOfFortuneRewards component = base.gameObject.GetComponent<WheelOfFortuneRewards>();
			GameObject gameObject = GenerateBox(chipRewardInitialPosition);
			WheelOfFortuneRewardBox component2 = gameObject.GetComponent<WheelOfFortuneRewardBox>();
			component2.SetChipReward(isMultiplied: false, chipReward);
			component.SetChipReward(chipReward, component2.chipAmount, false);
			RectTransform component3 = gameObject.GetComponent<RectTransform>();
			component3.localScale = GinRummyConstants.VECTOR_ZERO;
			GameObject gameObject2 = GenerateBox(boostRewardInitialPosition);
			WheelOfFortuneRewardBox component4 = gameObject2.GetComponent<WheelOfFortuneRewardBox>();
			component4.SetBoosterReward(isWinned: true);
			component.SetBoosterReward(boosterReward, component4.booster, false);
			RectTransform component5 = gameObject2.GetComponent<RectTransform>();
			component5.localScale = GinRummyConstants.VECTOR_ZERO;
			GameObject gameObject3 = GenerateBox(middleLeftPosition);
			WheelOfFortuneRewardBox component6 = gameObject3.GetComponent<WheelOfFortuneRewardBox>();
			// Without a multiplier, the second-spin chips are added straight to the first-spin
			// chips.
			long chipAmount = chipReward + firstSpinChipReward;
			component6.SetChipReward(isMultiplied: true, chipAmount);
			component.SetChipReward(chipAmount, component6.chipAmount, false);
			gameObject3.SetActive(false);
			RectTransform component7 = gameObject3.GetComponent<RectTransform>();
			// Tilted +5 degrees to match the left-side boxes it replaces.
			component7.localRotation = Quaternion.Euler(0f, 0f, 5f);
			RectTransform component8 = firstSpinBox.GetComponent<RectTransform>();
			WheelOfFortuneRewardBox component9 = firstSpinBox.GetComponent<WheelOfFortuneRewardBox>();
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Parallel(component4.PositionAnimation(middleRightPosition, -5f, 0.7f)).Delay(0.3f)
				.Parallel(component9.StopFloatAnimation())
				.Parallel(ViewUtil.MoveCoroutine(component8, bottomLeftPosition, 0.4f, easeInEaseOut))
				.Add(component2.PositionAnimation(topLeftPosition, 5f, 0.7f, false))
				.Delay(0.5f);
			// On this path the first-spin box itself merges with the new chip box on the left.
			CoroutineChain coroutineChain2 = GetSideMergeChain(firstSpinBox, gameObject, gameObject3, middleLeftPosition, left: true);
			coroutineChain.Link(coroutineChain2);
			coroutineChain.Start();
			// Private-table boosters use their own particle; every other booster uses the xp
			// particle.
			GameObject boosterParticle = (WheelOfFortuneRewards.IsBoosterPrivateTable(boosterReward) ? ptParticle : xpParticle);
			// component6 is the merged left total box. It collides with the booster box at collect
			// time.
			collectChain = GetCollideChain(component6, component4, boosterParticle);
		}

		private void AnimateMergingBoxes(long earnedChips, long chipReward, string boosterReward)
		{
			WheelOfFortuneRewards component = base.gameObject.GetComponent<WheelOfFortuneRewards>();
			GameObject gameObject = GenerateBox(chipRewardInitialPosition);
			WheelOfFortuneRewardBox component2 = gameObject.GetComponent<WheelOfFortuneRewardBox>();
			component2.SetChipReward(isMultiplied: false, chipReward);
			component.SetChipReward(chipReward, component2.chipAmount, false);
			GameObject gameObject2 = GenerateBox(boostRewardInitialPosition);
			WheelOfFortuneRewardBox component3 = gameObject2.GetComponent<WheelOfFortuneRewardBox>();
			component3.SetBoosterReward(isWinned: true);
			component.SetBoosterReward(boosterReward, component3.booster, false);
			gameObject2.GetComponent<RectTransform>().localScale = GinRummyConstants.VECTOR_ZERO;
			GameObject gameObject3 = GenerateBox(middleCollidePosition);
			WheelOfFortuneRewardBox component4 = gameObject3.GetComponent<WheelOfFortuneRewardBox>();
			component4.SetChipReward(isMultiplied: true, earnedChips);
			component.SetChipReward(earnedChips, component4.chipAmount, false);
			gameObject3.SetActive(false);
			Action temp = delegate
			{
				if (presentFinishedDelegate != null)
				{
					presentFinishedDelegate();
				}
			};
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Parallel(component2.PositionAnimation(middleLeftPosition, 5f, 0.7f)).Delay(0.3f)
				.Add(component3.PositionAnimation(middleRightPosition, -5f, 0.7f))
				.Add(temp);
			coroutineChain.Start();
			// The merge chain is built now but runs only when CollectRewards starts it.
			collectChain = GetMergeChain(gameObject, gameObject2, gameObject3);
		}

		private void AnimateNonMergingBoxes(long chipReward, string boosterReward, bool boosterEarned)
		{
			WheelOfFortuneRewards component = base.gameObject.GetComponent<WheelOfFortuneRewards>();
			GameObject gameObject = GenerateBox(chipRewardInitialPosition);
			WheelOfFortuneRewardBox component2 = gameObject.GetComponent<WheelOfFortuneRewardBox>();
			component2.SetChipReward(isMultiplied: false, chipReward);
			component.SetChipReward(chipReward, component2.chipAmount, false);
			GameObject gameObject2 = GenerateBox(boostRewardInitialPosition);
			WheelOfFortuneRewardBox rightBoxScript = gameObject2.GetComponent<WheelOfFortuneRewardBox>();
			rightBoxScript.SetBoosterReward(boosterEarned);
			// When no booster was earned, the booster is shown in its unearned state, and an info
			// bubble is animated after presenting.
			component.SetBoosterReward(boosterReward, rightBoxScript.booster, !boosterEarned);
			gameObject2.GetComponent<RectTransform>().localScale = GinRummyConstants.VECTOR_ZERO;
			Action action = delegate
			{
				if (presentFinishedDelegate != null)
				{
					presentFinishedDelegate();
				}
				if (!boosterEarned)
				{
					StartCoroutine(rightBoxScript.InfoBubbleAnimation());
				}
			};
			Action temp = delegate
			{
				rightBoxScript.infoBubble.SetActive(false);
			};
			// This chain first hides the info bubble, then continues into the collect animation
			// linked below. It becomes collectChain.
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine);
			coroutineChain.Add(temp);
			CoroutineChain coroutineChain2 = CoroutineChain.StartChain(StartCoroutine).Parallel(component2.PositionAnimation(middleLeftPosition, 5f, 0.7f)).Delay(0.3f)
				.Add(rightBoxScript.PositionAnimation(middleRightPosition, -5f, 0.7f))
				.Delay(0.25f)
				.Add(action);
			coroutineChain2.Start();
			if (boosterEarned)
			{
				GameObject boosterParticle = (WheelOfFortuneRewards.IsBoosterPrivateTable(boosterReward) ? ptParticle : xpParticle);
				CoroutineChain coroutineChain3 = GetCollideChain(component2, rightBoxScript, boosterParticle);
				coroutineChain.Link(coroutineChain3);
				collectChain = coroutineChain;
			}
			else
			{
				CoroutineChain coroutineChain4 = GetSingleRewardChain(component2, rightBoxScript);
				coroutineChain.Link(coroutineChain4);
				collectChain = coroutineChain;
			}
		}

		private CoroutineChain GetSideMergeChain(GameObject box1, GameObject box2, GameObject middleBox, Vector2 mergePosition, bool left)
		{
			Action temp = delegate
			{
				// DestroyImmediate removes the boxes at once, so any later use of these references
				// fails. The middle box takes their place in the same step.
				UnityEngine.Object.DestroyImmediate(box1);
				UnityEngine.Object.DestroyImmediate(box2);
				middleBox.SetActive(true);
			};
			// Presenting counts as finished after the merged box has scaled in, before it starts
			// floating.
			Action temp2 = delegate
			{
				if (presentFinishedDelegate != null)
				{
					presentFinishedDelegate();
				}
			};
			RectTransform rectTransform = box1.GetComponent<RectTransform>();
			RectTransform rectTransform2 = box2.GetComponent<RectTransform>();
			WheelOfFortuneRewardBox component = middleBox.GetComponent<WheelOfFortuneRewardBox>();
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Add(delegate
			{
				audioManager.PlaySfx("WOF reward merge");
			}).Parallel(ViewUtil.MoveCoroutine(rectTransform, mergePosition, 0.2f, easeInEaseOut))
				.Add(ViewUtil.MoveCoroutine(rectTransform2, mergePosition, 0.2f, easeInEaseOut))
				.Add(temp)
				.Add(component.ScaleAnimation(0.6f, true))
				.Add(temp2)
				.Add(component.StartFloatAnimation(left));
			return coroutineChain;
		}

		private CoroutineChain GetMergeChain(GameObject leftBox, GameObject rightBox, GameObject middleBox)
		{
			Action temp = delegate
			{
				UnityEngine.Object.DestroyImmediate(leftBox);
				UnityEngine.Object.DestroyImmediate(rightBox);
				middleBox.SetActive(true);
			};
			Action temp2 = delegate
			{
				UnityEngine.Object.DestroyImmediate(middleBox);
				if (collectFinishedDelegate != null)
				{
					collectFinishedDelegate();
				}
			};
			WheelOfFortuneRewardBox component = leftBox.GetComponent<WheelOfFortuneRewardBox>();
			WheelOfFortuneRewardBox component2 = rightBox.GetComponent<WheelOfFortuneRewardBox>();
			WheelOfFortuneRewardBox component3 = middleBox.GetComponent<WheelOfFortuneRewardBox>();
			RectTransform component4 = leftBox.GetComponent<RectTransform>();
			RectTransform component5 = rightBox.GetComponent<RectTransform>();
			// The left box moves in parallel with the step before it, while the right box starts
			// after. Both end at middleCollidePosition, where they are swapped for the middle box.
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Parallel(ViewUtil.MoveCoroutine(component4, middleCollidePosition, 0.2f, easeInEaseOut))
				.Add(ViewUtil.MoveCoroutine(component5, middleCollidePosition, 0.2f, easeInEaseOut))
				.Add(temp)
				.Parallel(FireworkAnimation())
				.Parallel(CoinAnimation(7f))
				.Add(component3.ScaleAnimation(0.4f, false))
				.Parallel(component3.CountdownAnimation(base.gameObject.GetComponent<WheelOfFortuneRewards>(), 4f))
				.Add(GlowAnimation(4f))
				.Add(WheelCloseSound)
				.Add(component3.CollectAnimation(finalPosition, false))
				.Add(temp2);
			CoroutineChain preMoveChain = GetPreMoveChain(component, component2);
			// The shake pre-move always runs before the merge.
			return preMoveChain.Link(coroutineChain);
		}

		private CoroutineChain GetCollideChain(WheelOfFortuneRewardBox leftBox, WheelOfFortuneRewardBox rightBox, GameObject boosterParticle)
		{
			Action temp = delegate
			{
				UnityEngine.Object.DestroyImmediate(leftBox.gameObject);
				UnityEngine.Object.DestroyImmediate(rightBox.gameObject);
				// Both boxes are destroyed before collect is reported as finished.
				if (collectFinishedDelegate != null)
				{
					collectFinishedDelegate();
				}
			};
			// Each box stops 45% of its width from the center, so two boxes overlap slightly. For
			// example, a 200-wide box stops at x = -90 and x = +90.
			float x = leftBox.gameObject.GetComponent<RectTransform>().sizeDelta.x;
			float num = x * 0.45f;
			Vector2 destination = new Vector2(middleCollidePosition.x - num, middleCollidePosition.y);
			Vector2 destination2 = new Vector2(middleCollidePosition.x + num, middleCollidePosition.y);
			float num2 = 0.4f;
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Parallel(leftBox.CollideAnimation(destination, 0.5f, left: true))
				.Parallel(rightBox.CollideAnimation(destination2, 0.5f, left: false))
				.Delay(0.5f - num2)
				.Parallel(FireworkAnimation())
				.Parallel(CoinAnimation(7f, boosterParticle))
				.Delay(num2)
				.Parallel(leftBox.MagnetAnimation())
				.Parallel(rightBox.MagnetAnimation(0.5f))
				.Parallel(leftBox.CountdownAnimation(base.gameObject.GetComponent<WheelOfFortuneRewards>()))
				.Add(GlowAnimation(4f))
				.Add(WheelCloseSound)
				.Parallel(leftBox.CollectAnimation(finalPosition, true))
				.Add(rightBox.CollectAnimation(finalPosition, true))
				.Add(temp);
			CoroutineChain preMoveChain = GetPreMoveChain(leftBox, rightBox);
			return preMoveChain.Link(coroutineChain);
		}

		private CoroutineChain GetSingleRewardChain(WheelOfFortuneRewardBox leftBox, WheelOfFortuneRewardBox rightBox)
		{
			Action temp = delegate
			{
				UnityEngine.Object.DestroyImmediate(leftBox.gameObject);
				if (collectFinishedDelegate != null)
				{
					collectFinishedDelegate();
				}
			};
			Action action = delegate
			{
				rightBox.StartSmokeAnimation();
				audioManager.PlaySfx("WOF booster smoke");
			};
			RectTransform component = leftBox.gameObject.GetComponent<RectTransform>();
			CoroutineChain coroutineChain = CoroutineChain.StartChain(StartCoroutine).Add(rightBox.StopFloatAnimation())
				.Add(delegate
				{
					audioManager.PlaySfx("WOF booster smoke");
				})
				.Add(action)
				.Delay(1.5f)
				.Add(delegate
				{
					audioManager.PlaySfx("WOF reward");
				})
				.Add(leftBox.StopFloatAnimation())
				.Add(leftBox.ShakeAnimation(0.8f))
				.Add(ViewUtil.MoveCoroutine(component, middleCollidePosition, 0.2f, easeInEaseOut))
				.Parallel(FireworkAnimation())
				.Parallel(CoinAnimation(7f))
				.Add(leftBox.ScaleAnimation(0.4f, false))
				.Parallel(leftBox.CountdownAnimation(base.gameObject.GetComponent<WheelOfFortuneRewards>()))
				.Add(GlowAnimation(4f))
				.Add(WheelCloseSound)
				.Add(leftBox.CollectAnimation(finalPosition, false))
				.Add(temp);
			return coroutineChain;
		}

		/// <summary>
		/// Plays the reward sound, stops both boxes floating, and shakes them. The chain waits for
		/// the right box's shake before continuing.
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

		private GameObject GenerateBox(Vector2 initialPosition)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(rewardBoxPrefab);
			RectTransform component = gameObject.GetComponent<RectTransform>();
			component.anchoredPosition = initialPosition;
			// With worldPositionStays false, the anchored position set above is kept relative to
			// frontCanvas.
			component.SetParent(frontCanvas, false);
			return gameObject;
		}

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
				// Offsets the coin emitter to make room for the extra booster particle.
				coinRect.anchoredPosition -= new Vector2(125f, 45f);
				extraParticle.SetActive(true);
			}
			// The coins stop emitting after half the given duration. For example, a duration of 7
			// stops them at 3.5 seconds; particles already emitted play out.
			yield return new WaitForSeconds(duration * 0.5f);
			coinParticleSystem.Stop();
			if (extraParticle != null)
			{
				extraParticle.GetComponent<ParticleSystem>().Stop();
			}
		}

		private IEnumerator GlowAnimation(float duration)
		{
			glow1.SetActive(true);
			glow2.SetActive(true);
			// The rotations loop for the given duration, after which both glows are hidden.
			StartCoroutine(ViewUtil.RotateCoroutine(glow1, new Vector3(0f, 0f, 90f), duration, loop: true));
			StartCoroutine(ViewUtil.RotateCoroutine(glow2, new Vector3(0f, 0f, -90f), duration, loop: true));
			yield return new WaitForSeconds(duration);
			glow1.SetActive(false);
			glow2.SetActive(false);
		}

		private IEnumerator FireworkAnimation()
		{
			int fireworkCount = fireworkParticles.Length;
			// Plays each firework once forward and then back without repeating the last one. With
			// 4 systems the loop runs 7 times and plays indices 0,1,2,3,2,1,0. With one system it
			// runs once, and with none it does not run.
			for (int i = 0; i < fireworkCount * 2 - 1; i++)
			{
				audioManager.PlaySfx("Firework");
				// For i >= fireworkCount, i % fireworkCount counts 0,1,2..., so the index walks
				// down from fireworkCount - 2 to 0.
				int index = ((i < fireworkCount) ? i : (fireworkCount - 2 - i % fireworkCount));
				fireworkParticles[index].Play();
				yield return new WaitForSeconds(0.2f);
				// The sizzle plays once, after the second firework's wait.
				if (i == 1)
				{
					audioManager.PlaySfx("Firework sizzle");
				}
			}
		}
	}
}
