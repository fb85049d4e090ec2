/*
 * Draws a turn countdown meter. Turn resets the meter, rotates the circle toward the current side
 * and starts a coroutine that fills the cutoff from 0 to 1 while tinting along a gradient. On the
 * local turn, a last-seconds sound plays once near the end. EndCountdown runs on disable and
 * before each new turn, and stops that sound and the coroutine.
 */
using System.Collections;
using DG.Tweening;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.game
{
public class TurnTimerScript : View
{
	[SerializeField]
	private Image timerImage;

	[SerializeField]
	private RectTransform circle;

	[SerializeField]
	private CanvasGroup canvasGroup;

	[SerializeField]
	private Gradient timerGradient;

	[SerializeField]
	private Material timerMaterial;

	private int materialCutoff;

	private int materialColor;

	private bool myTurn;

	private bool didPlayLastSecondsSound;

	private IEnumerator countdownRoutine;

	private Material material;

	private const float rotationDuration = 0.65f;

	[Inject]
	public IAudioManager audioManager { get; set; }

	protected override void Awake()
	{
		base.Awake();
		// Each instance gets its own material copy, so changing cutoff and tint leaves the shared
		// asset as it is; the property IDs are cached once.
		timerImage.material = new Material(timerMaterial);
		material = timerImage.material;
		materialCutoff = Shader.PropertyToID("_Cutoff");
		materialColor = Shader.PropertyToID("_Tint");
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		EndCountdown();
	}

	public void Turn(bool turn, int duration, bool animate = true)
	{
		if (!(timerImage == null))
		{
			EndCountdown();
			myTurn = turn;
			didPlayLastSecondsSound = false;
			SetTimeMeterMaterial(0f, Color.green);
			timerImage.transform.localEulerAngles = new Vector3(0f, 0f, myTurn ? 135 : 45);
			// The countdown runs 1.5 s shorter than the given duration.
			StartCountdown((float)duration - 1.5f);
			AnimatePointer(animate);
		}
	}

	public void SetVisibility(bool visibility)
	{
		canvasGroup.alpha = (visibility ? 1f : 0f);
	}

	public void EndCountdown()
	{
		audioManager.StopSfx("Last seconds");
		if (base.gameObject.activeInHierarchy && countdownRoutine != null)
		{
			StopCoroutine(countdownRoutine);
			countdownRoutine = null;
		}
	}

	private void StartCountdown(float turnDuration)
	{
		// Coroutines cannot start on an inactive object, so it is switched on first. If a parent
		// is inactive, no countdown starts.
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(value: true);
		}
		if (base.gameObject.activeInHierarchy)
		{
			countdownRoutine = Countdown(turnDuration);
			StartCoroutine(countdownRoutine);
		}
	}

	private IEnumerator Countdown(float turnDuration)
	{
		// The countdown first waits out the 0.65 s circle rotation: a duration of 20 leaves 18.5
		// s, then 17.85 s of fill.
		yield return new WaitForSeconds(0.65f);
		turnDuration -= 0.65f;
		float currentDuration = 0f;
		while (currentDuration <= turnDuration)
		{
			currentDuration += Time.deltaTime;
			// The sound fires once, when under 4 s remain, and only on the local player's turn.
			if (turnDuration - currentDuration < 4f && myTurn && !didPlayLastSecondsSound)
			{
				didPlayLastSecondsSound = true;
				audioManager.PlaySfx("Last seconds", loop: false);
			}
			float ratio = currentDuration / turnDuration;
			Color lerpedColor = timerGradient.Evaluate(ratio);
			SetTimeMeterMaterial(ratio, lerpedColor);
			yield return null;
		}
	}

	private void AnimatePointer(bool animate = true)
	{
		float z = (myTurn ? 45 : 315);
		if (animate)
		{
			// InOutBack with overshoot 1.6 swings the circle past its target before it settles.
			circle.transform.DOLocalRotate(new Vector3(0f, 0f, z), 0.65f).SetEase(Ease.InOutBack).easeOvershootOrAmplitude =
				1.6f;
		}
		else
		{
			circle.transform.localEulerAngles = new Vector3(0f, 0f, z);
		}
	}

	private void SetTimeMeterMaterial(float ratio, Color color)
	{
		material.SetFloat(materialCutoff, ratio);
		material.SetColor(materialColor, color);
	}
}
}
