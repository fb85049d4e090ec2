/*
 * Drives the player's avatar on the tournament map. It loads the user's picture into a sprite,
 * places or drops the avatar onto the waypoint for the current step, moves it to the next waypoint
 * and keeps it floating. Remaining lives are shown as beating red hearts. Positions come from
 * TournamentModel.Waypoints indexed by CurrentStep and clamped to the last waypoint, while the
 * hearts follow RemainingLives and LostCount. Show chooses between a drop and instant placement,
 * and between animated and plain heart setup, clearing the one-shot animated-heart flag after use.
 */
using System.Collections;
using DG.Tweening;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.tournament
{
	public class TournamentProfile : View, IPointerClickHandler
	{
		/// <summary>
		/// Written into a heart's cached position after each reset, so later resets place that
		/// heart at this y.
		/// </summary>
		private const float HeartInitialY = 0.59f;

		[Inject]
		public TournamentModel TournamentModel { get; set; }

		[Inject]
		public PictureUtil PictureUtil { get; set; }

		[Inject]
		public UserModel UserModel { get; set; }

		[Inject]
		public TournamentProfilePressedSignal TournamentProfilePressedSignal { get; set; }

		[SerializeField]
		private Transform selfTransform;

        [SerializeField]
        private SpriteRenderer picture;

        [SerializeField]
        private SpriteRenderer[] heartImagesBlack;

        [SerializeField]
        private SpriteRenderer[] heartImagesRed;

        [SerializeField]
        private ParticleSystem[] heartImagesRedParticleSystem;

        [SerializeField]
        private RawImage dummyRaw;

        [SerializeField]
        private TournamentWaypointGlow buttonGlow;

        [SerializeField]
        private GameObject heartLoseAnim;

        [SerializeField]
        private TournamentBuyHeartAnimations tournamentBuyHeartAnimations;

        [SerializeField]
        private Sprite bigHeartSprite;

        [SerializeField]
        private Sprite smallHeartSprite;

        [SerializeField]
        private ParticleSystem dustParticle;

        [SerializeField]
        private AnimationCurve profileDropCurve;

        [SerializeField]
        private float profileDropDuration;

        [SerializeField]
        private float profileMoveDuration;

        [Header("Profile Floating Properties")]
        [SerializeField]
        private Vector3 profileFloatY;

        [SerializeField]
        private float profileFloatDuration;

        [Header("Heartbeat Properties")]
        [SerializeField]
        private Vector3 heartbeatTargetScale;

        [SerializeField]
        private float heartbeatDuration;

		[SerializeField]
        private float heartbeatDelayBetween;
		
		/// <summary>
		/// Subtracting this from a waypoint position puts the avatar 10 units above the waypoint,
		/// where a drop starts.
		/// </summary>
		private readonly Vector3 profileDropInitialOffset = new Vector3(0.0f, -10.0f, 0.0f);
		
		/// <summary>
		/// The avatar rests 1 unit above its waypoint; DropProfileAnimation lands at the same
		/// height through its y + 1 target.
		/// </summary>
		private readonly Vector3 profileOffset = new Vector3(0.0f, 1.0f, 0.0f);

		/// <summary>
		/// The size the picture texture is scaled to, so a 276-pixel-wide texture gets an x scale
		/// of 0.5.
		/// </summary>
		private float profileSpriteWidth = 138.0f;

		private float profileSpriteHeight = 138.0f;
		
		private Vector3[] heartPositions;

		/// <summary>
		/// Built lazily on first read from the red hearts' local positions, which captures the
		/// scene layout. Later reads return the same array, including any y values that ResetHeart
		/// has changed.
		/// </summary>
		public Vector3[] HeartPositions
		{
			get
			{
				if (heartPositions == null)
				{
					var heartCount = heartImagesRed.Length;
					
					heartPositions = new Vector3[heartCount];

					for (var i = 0; i < heartCount; i++)
					{
						heartPositions[i] = heartImagesRed[i].transform.localPosition;
					}
				}

				return heartPositions;
			}
			set { heartPositions = value; }
		}

		public SpriteRenderer[] HeartImagesBlack
		{
			get { return heartImagesBlack; }
			set { heartImagesBlack = value; }
		}

		private Tween profileFloatTween;

        public bool isClickable;

        public bool shouldSetupHeartsWithAnimation;

		protected override void Start()
		{
			base.Start();

			StartCoroutine(ConvertToSprite());

			PictureUtil.RequestUserProfilePicture(UserModel.user, dummyRaw);

			ProfileFloatingAnimation();
		}

		/// <summary>
		/// Polls once per frame until the picture request started in Start assigns a texture to the
		/// hidden RawImage, then wraps that texture in a centred sprite.
		/// </summary>
		private IEnumerator ConvertToSprite()
		{
			while (dummyRaw.texture == null)
			{
				yield return null;
			}

			var sprite = Sprite.Create(dummyRaw.texture as Texture2D,
				new Rect(0f, 0f, dummyRaw.texture.width, dummyRaw.texture.height),
				new Vector2(0.5f, 0.5f));

			picture.sprite = sprite;

			var scaleX = profileSpriteWidth / dummyRaw.texture.width;
			var scaleY = profileSpriteHeight / dummyRaw.texture.height;

			// Guest pictures get a fixed 1.15 scale. Other pictures are scaled per axis to 138, so
			// a 69 by 69 texture gets a scale of 2 on both axes.
			picture.transform.localScale = UserModel.user.IsGuest
				? new Vector3(1.15f, 1.15f, 1f)
				: new Vector3(scaleX, scaleY, 1f);
		}

		public void Show(bool withDropAnimation)
		{
			gameObject.SetActive(true);

			if (withDropAnimation)
			{
				StartCoroutine(DropProfileAnimation());
			}
			else
			{
				ShowProfile();
			}

			if (shouldSetupHeartsWithAnimation)
			{
				SetupHeartsWithAnimation();
				shouldSetupHeartsWithAnimation = false;	
			}
			else
			{
				SetupHearts();
			}
		}

		private void ShowProfile()
		{
			// Clamping keeps a step past the end on the final waypoint; for example, step 7 with 5
			// waypoints uses index 4.
			var index = Mathf.Min(TournamentModel.CurrentStep, TournamentModel.Waypoints.Length - 1);
			var waypoint = TournamentModel.Waypoints[index];

			selfTransform.localScale = new Vector3(1f, 1f, 1f);
			selfTransform.position = waypoint.transform.position - profileDropInitialOffset;

			// Finishes tweens running on the transform, such as an unfinished drop, before the
			// rest position is written, so the written position is the one that stays.
			selfTransform.DOComplete();
			selfTransform.position = waypoint.transform.position + profileOffset;
			buttonGlow.Show();
			buttonGlow.transform.position = waypoint.transform.position;
		}

		/// <summary>
		/// Expects CurrentStep to be already advanced. The avatar is placed at the previous step's
		/// waypoint and shrunk to zero. After the delay, it grows back over 0.5 s and glides to the
		/// current waypoint, where the glow is then moved.
		/// </summary>
		public void MoveNext(float delay)
		{
			// The avatar stays hidden until the sequence starts after the delay, which reactivates
			// it and resumes floating.
			gameObject.SetActive(false);

			SetupHearts();

			// First hide in current position.
			var currentStep = Mathf.Clamp(TournamentModel.CurrentStep - 1, 0, TournamentModel.Waypoints.Length - 1);
			var currentTargetPoint = TournamentModel.Waypoints[currentStep];

			selfTransform.position = currentTargetPoint.transform.position + profileOffset;

			// Calculate new target point.
			var targetStep = Mathf.Clamp(TournamentModel.CurrentStep, 0, TournamentModel.Waypoints.Length - 1);
			var targetPoint = TournamentModel.Waypoints[targetStep];

			var moveToPosition = targetPoint.transform.position + profileOffset;
			// The gift changes the move only when its step equals the clamped target step. In that
			// case the avatar stops 0.35 units higher, then sinks into the waypoint while scaling
			// to zero.
			var claimedGift = TournamentModel.ClaimedGift != null && TournamentModel.ClaimedGift.step == targetStep;
			if (claimedGift)
			{
				moveToPosition += new Vector3(0f, 0.35f, 0f);
			}

			// Do hide animation. 
			selfTransform.localScale = new Vector3(0f, 0f, 0f);

			// Show and move animation.
			var moveAnimation = DOTween.Sequence();
			moveAnimation.SetDelay(delay)
				.OnStart(() =>
				{
					gameObject.SetActive(true);
					ProfileFloatingAnimation();
				})
				.Append(selfTransform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).OnStart(() => { gameObject.SetActive(true); }))
				.Append(selfTransform.DOMove(moveToPosition, profileMoveDuration).SetDelay(0.5f).SetEase(Ease.InOutCubic).OnComplete(() =>
				{
					buttonGlow.transform.position = targetPoint.transform.position;
					buttonGlow.Show();
				}));

			if (claimedGift)
			{
				moveAnimation.Append(selfTransform.DOMove(targetPoint.transform.position, 0.5f).SetEase(Ease.InBack));
				moveAnimation.Join(selfTransform.DOScale(new Vector3(0f, 0f, 1f), 0.5f).SetEase(Ease.InBack));
			}
		}

		/// <summary>
		/// Creates one endless yoyo tween that moves the transform by profileFloatY and back. Later
		/// calls only resume that tween when it is not playing, so repeated calls never stack extra
		/// floats.
		/// </summary>
		private void ProfileFloatingAnimation()
		{
			if (profileFloatTween == null)
			{
				// First floating animation. 
				profileFloatTween = selfTransform
					.DOBlendableLocalMoveBy(profileFloatY, profileFloatDuration)
					.SetLoops(-1, LoopType.Yoyo)
					.SetEase(Ease.InOutCubic);
			}
			else
			{
				// If floating animation has been done before, play the existing. 
				if (profileFloatTween.IsPlaying()) return;
				profileFloatTween.Play();
			}
		}

		/// <summary>
		/// Hearts at index RemainingLives and above are hidden, and the rest are reset and beat in
		/// a loop, each starting heartbeatDelayBetween after the previous one. With 2 lives, hearts
		/// 0 and 1 beat and heart 2 is hidden.
		/// </summary>
		private void SetupHearts()
		{
			for (var i = 0; i < heartImagesRed.Length; i++)
			{
				// Hide extra {3 - remainingLives} red heart color
				if (i >= TournamentModel.RemainingLives)
				{
					heartImagesRed[i].enabled = false;
				}
				// If remainingLives is 1, beat first red heart only.
				else
				{
					ResetHeart(i);

					heartImagesRed[i].transform.DOScale(heartbeatTargetScale, heartbeatDuration)
						.SetLoops(-1, LoopType.Yoyo)
						.SetEase(Ease.OutElastic)
						.SetDelay(i * heartbeatDelayBetween);
				}
			}
		}

		private void SetupHeartsWithAnimation()
		{
			// With LostCount 0 this equals HeartSize, and all black hearts animate in; with any
			// other count, only the first black heart animates. All red hearts are hidden first,
			// so only those handed back through the callback reappear.
			var brokenHeartCount = TournamentConstants.HeartSize - TournamentModel.LostCount;

			// Hide all hearts first.
			for (var i = 0; i < heartImagesRed.Length; i++)
			{
				heartImagesRed[i].enabled = false;
			}
			if (brokenHeartCount == TournamentConstants.HeartSize)
			{
				tournamentBuyHeartAnimations.AnimateTripleHearts(
					HeartImagesBlack,
					SetupHeartAnimationCompleted);
			}
			else
			{
				tournamentBuyHeartAnimations.AnimateSingleHeart(HeartImagesBlack[0], SetupHeartAnimationCompleted);
			}
		}

		/// <summary>
		/// Called by the buy-heart animations with a heart index. It resets that red heart,
		/// restarts its beat with the same per-index delay as SetupHearts, and plays its particle
		/// effect.
		/// </summary>
		private void SetupHeartAnimationCompleted(int index)
		{
			ResetHeart(index);

			heartImagesRed[index].transform.DOScale(heartbeatTargetScale, heartbeatDuration)
				.SetLoops(-1, LoopType.Yoyo)
				.SetEase(Ease.OutElastic)
				.SetDelay(index * heartbeatDelayBetween);
			
			heartImagesRedParticleSystem[index].Play();
		}

		/// <summary>
		/// Kills and completes tweens on the heart and its renderer, then restores the small
		/// sprite, the foreground layer, full opacity, unit scale and the cached position. Hearts
		/// left mid-beat or by a lose animation thus return to the same state, and the shared lose
		/// effect is hidden.
		/// </summary>
		private void ResetHeart(int index)
		{
			var heartImage = heartImagesRed[index];
			var heartTransform = heartImage.transform;

			heartImage.DOComplete();
			heartTransform.DOKill();
			heartTransform.DOComplete();

			heartTransform.localScale = GinRummyConstants.VECTOR_ONE;
			heartTransform.localPosition = HeartPositions[index];

			heartImage.sprite = smallHeartSprite;
			heartImage.sortingLayerID = TournamentSceneView.foregroundLayerId;
			heartImage.sortingOrder = 12;

			heartImage.color = new Color(1f, 1f, 1f, 1f);
			heartImage.enabled = true;

			// Vector3 is a struct stored in the array, so this changes the cached element itself;
			// from the next reset on, this heart sits at y 0.59.
			HeartPositions[index].y = HeartInitialY;

			heartLoseAnim.gameObject.SetActive(false);
		}

		/// <summary>
		/// Starts the avatar 10 units above the waypoint and eases it down to 1 unit above over
		/// profileDropDuration. The dust plays 0.7 s before the drop ends, and the glow appears
		/// after the dust's duration plus 0.3 s.
		/// </summary>
		private IEnumerator DropProfileAnimation()
		{
			var currentStep = Mathf.Min(TournamentModel.CurrentStep, TournamentModel.Waypoints.Length - 1);

			var point = TournamentModel.Waypoints[currentStep];

			selfTransform.localScale = new Vector3(1f, 1f, 1f);
			selfTransform.position = point.transform.position - profileDropInitialOffset;
			selfTransform.DOComplete();

			selfTransform.DOMoveY(point.transform.position.y + 1, profileDropDuration).SetEase(profileDropCurve);
			buttonGlow.transform.position = point.transform.position;

			yield return new WaitForSeconds(profileDropDuration - 0.7f);

			dustParticle.Play();

			yield return new WaitForSeconds(dustParticle.duration + 0.3f);

			buttonGlow.Show();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			buttonGlow.Hide();
		}

		public void PlayHeartLoseAnimation(float delay)
		{
			// With one loss this selects heart 2. An index outside the red heart array, such as
			// LostCount 0 with three hearts, returns without animating.
			var index = 3 - TournamentModel.LostCount;
			if (index < 0 || index > heartImagesRed.Length - 1)
			{
				return;
			}

			ResetHeart(index);

			var heart = heartImagesRed[index];
			var heartTransform = heart.transform;

			// The heart is enlarged on the overlay layer and moved toward world point (100, 100)
			// while growing from 0.15 to full scale. On completion it is hidden and the lose
			// effect is shown.
			heart.sprite = bigHeartSprite;
			heart.sortingLayerID = TournamentSceneView.overlayLayerId;
			heart.sortingOrder = 10;

			heartTransform.localScale = new Vector3(0.15f, 0.15f, 1f);
			heartTransform.DOScale(GinRummyConstants.VECTOR_ONE, 0.7f).SetDelay(delay);

			heartTransform.DOMove(new Vector3(100f, 100f, 0f), 0.7f)
				.SetEase(Ease.OutQuad)
				.SetDelay(delay)
				.OnComplete(() =>
				{
					heart.enabled = false;

					heartLoseAnim.gameObject.SetActive(true);
				});
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// Clicks are ignored unless the public isClickable field has been set.
			if (isClickable)
			{
				TournamentProfilePressedSignal.Dispatch();
			}
		}
	}
}
