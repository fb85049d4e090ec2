/*
 * Keeps the discard pile as a linked list, with the bottom card first and the top card last, and
 * animates cards onto it and off it. AddCard caps the stack, then throws or bounces the new card
 * into place with a randomized slide and turn. OpponentPick flies the top card to the opponent and
 * recycles it. BeginDrag gives the top card to the Hand during the pick turn. A looping wiggle can
 * run on the top card until it is stopped.
 */
using System.Collections;
using System.Collections.Generic;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.util.statemachine;
using UnityEngine;
using UnityEngine.EventSystems;

namespace net.fendenor.ginrummy.game
{
public class Pile : strange.extensions.mediation.impl.View, ICardListener, IPointerDownHandler
{
	[System.Serializable]
	public struct WiggleAnimation
	{
		public int count;

		public float duration;

		public float wait;

		public int angle;

		public IEnumerator WiggleCard(Card card)
		{
			// A lambda inside a struct cannot capture this, so the settings are copied into a
			// local first.
			WiggleAnimation settings = this;
			while (true)
			{
				PeakCoroutine wobble = new PeakCoroutine(delegate(float t)
				{
					Vector3 angles = card.transform.localEulerAngles;
					// Over t from 0 to 1, phase sweeps count full turns: with count 2 at t 0.125
					// it is 90°, so z tilts by the full angle. Each wobble is followed by wait
					// seconds, and the loop runs until StopCoroutine.
					float phase = settings.count * 360f * t % 360f;
					angles.z = Mathf.Sin(phase * Mathf.Deg2Rad) * settings.angle;
					card.transform.localEulerAngles = angles;
				});
				yield return ViewUtil.BaseCoroutine(wobble, duration);
				yield return new WaitForSeconds(wait);
			}
		}
	}

	public LinkedList<Card> pile = new LinkedList<Card>();

	public Deck deck;

	public Hand hand;

	[SerializeField]
	[Range(0f, 1f)]
	private float maxPositionDeviation;

	[SerializeField]
	[Range(0f, 180f)]
	private int maxAngleDeviation;

	private IEnumerator wiggle;

	private IEnumerator opponentPick;

	[SerializeField]
	public WiggleAnimation wiggleAnimation;

	public const float CARD_FLY_DURATION = 0.25f;

	public const float CARD_THROW_DURATION = 1f;

	public const int PILE_MAX_COUNT = 5;

	public ParticleSystem sparkParticle;

	public ParticleSystem dustParticle;

	private readonly Vector3 SHADOW_PILE_OFFSET = new Vector3(0f, -0.05f, 0f);

	[Inject]
	public net.fendenor.gaminglib.logger.IPeakLogger logger { get; set; }

	[Inject]
	public GameModel gameModel { get; set; }

	[Inject]
	public net.fendenor.gaminglib.audio.IAudioManager audioManager { get; set; }

	[Inject]
	public INotificationManager notificationManager { get; set; }

	public bool isWiggling => wiggle != null;

	/// <summary>
	/// This is where the next card will sit, one thickness beyond the current top, since each
	/// stacked card sits further along negative z.
	/// </summary>
	public Vector3 TopCardPosition => base.transform.TransformPoint(new Vector3(0f, 0f, -(pile.Count + 1) * Card.THICKNESS));

	public bool IsEmpty()
	{
		return pile.Count == 0;
	}

	/// <summary>
	/// The check is inverted: the pile counts as enabled while its BoxCollider is off. Enable turns
	/// the collider off and Disable turns it on.
	/// </summary>
	public bool isEnabled => !base.GetComponent<BoxCollider>().enabled;

	public void AddCard(Card card, bool knock = false, float proximity = 0f, bool animate = true)
	{
		// More than 5 cards means 6, so the oldest card is recycled and the rest are re-stacked at
		// z = -1, -2, … thicknesses. After the add, the pile holds at most 6 cards.
		if (pile.Count > PILE_MAX_COUNT)
		{
			Card oldestCard = pile.First.Value;
			pile.RemoveFirst();
			deck.Recycle(oldestCard);
			IEnumerator<Card> enumerator = pile.GetEnumerator();
			int index = 1;
			while (enumerator.MoveNext())
			{
				Vector3 localPosition = enumerator.Current.transform.localPosition;
				enumerator.Current.transform.localPosition = new Vector3(localPosition.x, localPosition.y, (float)(-index) * Card.THICKNESS);
				index++;
			}
		}
		pile.AddLast(card);
		card.gameObject.SetActive(value: true);
		card.transform.parent = base.transform;
		card.Highlight = CardModel.HighlightType.NORMAL;
		card.Scale(Card.DEFAULT_SCALE, 0.25f);
		if (knock)
		{
			StartCoroutine(card.BounceCoroutine());
		}
		else
		{
			proximity = Mathf.Min(1f, proximity);
			// Throw and turn run in parallel, each lasting proximity seconds when animated and
			// zero otherwise.
			StartCoroutine(ThrowCard(card, proximity, animate ? (1f * proximity) : 0f));
			StartCoroutine(RotateCard(card, proximity, animate ? (1f * proximity) : 0f));
		}
		StartCoroutine(ViewUtil.ScaleCoroutine(card.shadowGameObject, new Vector3(110f, 100f, 100f), 0.1f));
	}

	public void StartWiggling()
	{
		if (wiggle != null)
		{
			StopCoroutine(wiggle);
		}
		if (pile.Count > 0)
		{
			wiggle = wiggleAnimation.WiggleCard(pile.Last.Value);
			StartCoroutine(wiggle);
		}
	}

	public void StopWiggling()
	{
		if (wiggle != null)
		{
			StopCoroutine(wiggle);
			wiggle = null;
		}
	}

	private IEnumerator RotateCard(Card card, float proximity, float duration)
	{
		float zRotation = card.transform.localEulerAngles.z;
		zRotation += proximity * (float)Random.Range(-maxAngleDeviation, maxAngleDeviation);
		float distanceToZero = Mathf.Abs(Mathf.DeltaAngle(zRotation, 0f));
		float distanceToHalfTurn = Mathf.Abs(Mathf.DeltaAngle(zRotation, 180f));
		// An angle closer to 180 than to 0 drops by 180, so 170 becomes -10.
		zRotation = ((!(distanceToZero > distanceToHalfTurn)) ? zRotation : (zRotation - 180f));
		Quaternion iRotation = card.transform.localRotation;
		Quaternion fRotation = Quaternion.Euler(0f, 0f, zRotation);
		PeakCoroutine rotate = new PeakCoroutine(delegate(float t)
		{
			// t^0.2 puts most of the turn early: at t 0.1 the blend is already about 0.63.
			card.transform.localRotation = Quaternion.Lerp(iRotation, fRotation, Mathf.Pow(t, 0.2f));
		});
		yield return ViewUtil.BaseCoroutine(rotate, duration, card.motionInterpolation);
	}

	private IEnumerator ThrowCard(Card card, float proximity, float duration)
	{
		Vector3 initialPosition = card.transform.localPosition;
		// StartCoroutine runs this before the first yield, after AddLast, so the card lands at
		// -Count thicknesses, matching the re-stacked cards.
		Vector3 finalPosition = new Vector3(0f, 0f, (float)(-pile.Count) * Card.THICKNESS);
		float slideC = Random.Range(0f - maxPositionDeviation, maxPositionDeviation);
		// slideT is 0.9 at proximity 1 and 1 at proximity 0. z lands at that fraction of t
		// (Mathf.Lerp clamps), while x and y keep sliding.
		float slideT = Mathf.Lerp(0.9f, 1f, 1f - proximity);
		Vector3 slideDirection = Vector3.Normalize(finalPosition - initialPosition) * slideC * proximity;
		finalPosition += new Vector3(slideDirection.x * 2f, slideDirection.y, 0f);
		PeakCoroutine tCard = new PeakCoroutine(delegate(float t)
		{
			float x = Mathf.Lerp(initialPosition.x, finalPosition.x, t);
			float y = Mathf.Lerp(initialPosition.y, finalPosition.y, t);
			float z = Mathf.Lerp(initialPosition.z, finalPosition.z, Mathf.Pow(t / slideT, 1.5f));
			card.transform.localPosition = new Vector3(x, y, z);
			if (t > slideT)
			{
				card.shadowGameObject.transform.localPosition = SHADOW_PILE_OFFSET;
			}
			else
			{
				// Until the card lands, its shadow follows it, projected at world y 5.3.
				card.shadowGameObject.transform.position = new Vector3(card.transform.position.x, 5.3f, card.transform.position.z);
			}
		});
		// The throw lasts at least 0.5 s: proximity 0.8 gives 0.8 × 0.8 = 0.64 s, and an
		// unanimated throw still takes 0.5 s.
		yield return ViewUtil.BaseCoroutine(tCard, Mathf.Max(duration * proximity, 0.5f), card.motionInterpolation, delegate
		{
			card.shadowGameObject.transform.localPosition = SHADOW_PILE_OFFSET;
		});
	}

	public void RemoveTopCard()
	{
		// LinkedList.RemoveLast throws on an empty list.
		pile.RemoveLast();
	}

	public int GetTopCardRawIndex()
	{
		if (pile == null || pile.Count == 0)
		{
			return -1;
		}
		return pile.Last.Value.RawIndex;
	}

	public void OpponentPick(float duration = 1f, System.Action callback = null, bool animate = true)
	{
		opponentPick = PileToOpponentCoroutine(duration, callback, animate);
		StartCoroutine(opponentPick);
	}

	public void Enable(int topCard)
	{
		Enable();
		foreach (Card item in pile)
		{
			item.Touchable = item.RawIndex == topCard;
		}
	}

	public void Enable()
	{
		SetBoxColliderEnabled(val: false);
	}

	public void Disable()
	{
		SetBoxColliderEnabled(val: true);
	}

	public void DisableAndDarkenTopCard()
	{
		Disable();
		if (pile != null && pile.Count > 0)
		{
			pile.Last.Value.Darken();
		}
	}

	public void SetBoxColliderEnabled(bool val)
	{
		base.GetComponent<BoxCollider>().enabled = val;
	}

	private IEnumerator PileToOpponentCoroutine(float duration, System.Action callback, bool animate = true)
	{
		// The card stays in the list during the flight. It is removed and recycled only
		// afterwards, then the callback runs; with animate false this all happens at once.
		Card card = pile.Last.Value;
		Vector3 target = base.transform.parent.GetComponent<GameScreenView>().OpponentPosition;
		if (animate)
		{
			// The flight starts from the pile's own position and rotation, not the card's, and
			// spins the card 180° on z.
			Vector3 initialPosition = base.transform.position;
			Vector3 initialRotation = base.transform.eulerAngles;
			PeakCoroutine deal = new PeakCoroutine(delegate(float t)
			{
				card.transform.position = Vector3.Lerp(initialPosition, target, t);
				card.transform.eulerAngles = new Vector3(initialRotation.x, initialRotation.y, initialRotation.z + Mathf.Lerp(0f, 180f, t));
			});
			yield return ViewUtil.BaseCoroutine(deal, duration);
		}
		pile.RemoveLast();
		deck.Recycle(card);
		callback?.Invoke();
	}

	public void Burst()
	{
		sparkParticle.Play();
		dustParticle.Play();
	}

	public void Reset()
	{
		pile.Clear();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		FsmState gameState = gameModel.GameState;
		// A press only produces notices: one after picking, and another while a game runs outside
		// the pick or pass state.
		if (gameState == FsmState.MY_TURN_THROW)
		{
			notificationManager.ShowNotification("You already picked a card.", Notification.defaultTimeout, Notification.NotificationId.AlreadyPicked);
		}
		else if (gameModel.IsGameInProgress() && gameState != FsmState.MY_TURN_PICK && gameState != FsmState.MY_TURN_PASS)
		{
			notificationManager.ShowNotification("It is not your turn.", Notification.defaultTimeout, Notification.NotificationId.NotYourTurn);
		}
	}

	public void BeginDrag(Card card)
	{
		audioManager.PlaySfx("Pick from pile", true);
		FsmState gameState = gameModel.GameState;
		if (gameState != FsmState.MY_TURN_PICK && gameState != FsmState.MY_TURN_PASS)
		{
			logger.I("(Pile) Already picked a card.");
			return;
		}
		// Stopping this pile's coroutines halts a wiggle or a throw still moving the top card
		// before it goes to the hand.
		StopAllCoroutines();
		logger.I("Pick from pile.");
		audioManager.StopSfx("Last seconds");
		Card topCard = pile.Last.Value;
		pile.RemoveLast();
		hand.PickCard(topCard);
	}

	public void Drag(Card card)
	{
	}

	public void EndDrag(Card card)
	{
	}
}
}
