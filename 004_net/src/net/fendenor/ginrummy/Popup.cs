/*
 * Base for pooled popups whose showing and hiding go through an IPopupManager. Present asks the
 * manager to show the popup, and waits for injection if popupManager is not set yet. Activate
 * turns the object on, enables its CanvasGroup, starts an optional countdown and runs the opening
 * animation and open sound. Deactivate stops the countdown and runs the closing animation. After
 * that the dismiss callback runs, the manager is told via PopupDismissed, and the CanvasGroup is
 * switched off. Objects faded by the animations are recorded so Restore can reset their alpha
 * before the popup goes back to the pool. Subclasses change behavior through the virtual
 * animation, sound, countdown and timeout hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.pooling;
using net.fendenor.ginrummy.extensions;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
        using gaminglib.util;

        public abstract class Popup : View, IPopup, IPoolable, IBackButtonHandler
        {
                protected float popupOpeningTime = 0.6f;
                protected float popupClosingTime = 0.4f;
                protected float componentOpeningTime = 0.2f;
                protected float componentClosingTime = 0.1f;
                protected float componentDelayTime = 0.45f;
                protected float currentDuration;
                protected float screenSizeScaleRatio = 1f;

                /// <summary>
                /// Every object that OpeningAnimation or ClosingAnimation has touched since the
                /// last Restore, kept so their faded alpha can be reset.
                /// </summary>
                private readonly List<GameObject> animatedObjects = new List<GameObject>();
                private CanvasGroup _canvasGroup;
                private bool isModal = true;
                private PopupPriorty priority;
                /// <summary>
                /// Set when Present runs before injection; PostConstruct then shows the popup once
                /// popupManager exists.
                /// </summary>
                private bool shouldDisplay = false;
                private bool shouldPauseCountdown = false;
                /// <summary>
                /// The running countdown, or null. StartTimeout checks it so only one countdown
                /// runs at a time.
                /// </summary>
                private IEnumerator timeoutCoroutine;
                /// <summary>
                /// Seconds before OnTimeOut fires. Zero or less means no timeout, and StopTimeout
                /// sets it back to 0.
                /// </summary>
                public float timeout;
                public Action dismissAction;

                [Inject]
                public IPopupManager popupManager { get; set; }

                [Inject]
                public IAudioManager audioManager { get; set; }

                [Inject]
                public IPeakLogger logger { get; set; }

                /// <summary>
                /// Creates the CanvasGroup on first use, then makes the popup visible and able to
                /// take input.
                /// </summary>
                private void EnableCanvas()
                {
                        if (!_canvasGroup)
                        {
                                _canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
                        }

                        _canvasGroup.alpha = 1;
                        _canvasGroup.blocksRaycasts = true;
                        _canvasGroup.interactable = true;
                }

                /// <summary>
                /// Hides the popup and stops it catching input while the GameObject stays active.
                /// </summary>
                private void DisableCanvas()
                {
                        if (!_canvasGroup)
                        {
                                _canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
                        }

                        _canvasGroup.alpha = 0;
                        _canvasGroup.blocksRaycasts = false;
                        _canvasGroup.interactable = false;
                }

                public PopupPriorty Priority
                {
                        get { return priority; }
                        set { priority = value; }
                }

                public bool IsModal
                {
                        get { return isModal; }
                        set { isModal = value; }
                }

                public string Name
                {
                        get { return name; }
                }

                public GameObject GameObject
                {
                        get { return gameObject; }
                }

                public Transform Transform
                {
                        get { return transform; }
                }

                /// <summary>
                /// Starting at zero scale keeps the popup invisible until OpeningAnimation scales
                /// it up.
                /// </summary>
                protected override void Awake()
                {
                        base.Awake();
                        gameObject.transform.localScale = Vector3.zero;
                        screenSizeScaleRatio = ViewUtil.CalculateScaleRatioAccordingToScreenSize(gameObject, 0);
                }

                /// <summary>
                /// Runs after injection, when popupManager is available, to honor a Present call
                /// made before that.
                /// </summary>
                [PostConstruct]
                public void PostConstruct()
                {
                        if (shouldDisplay)
                        {
                                popupManager.ShowPopup(this);
                        }
                }

                public void Present()
                {
                        if (popupManager == null)
                        {
                                shouldDisplay = true;
                                return;
                        }

                        popupManager.ShowPopup(this);
                }

                public void Dismiss()
                {
                        popupManager.DismissPopup(this);
                }

                /// <summary>
                /// The object is switched on first because StartTimeout only starts on an active
                /// object, and Unity cannot start coroutines on an inactive one.
                /// </summary>
                public void Activate()
                {
                        if (!gameObject.activeSelf)
                        {
                                gameObject.SetActive(true);
                        }

                        EnableCanvas();
                        currentDuration = 0;
                        StartTimeout();
                        StartCoroutine(ActivateAnimation());
                        OnActivate();
                }

                public void Deactivate()
                {
                        StopTimeout();
                        StartCoroutine(DeactivateAnimation());
                }

                /// <summary>
                /// Runs only with a positive timeout, no countdown already running and an active
                /// object. Popups with a progress bar get the per-frame countdown; others get the
                /// one-second one.
                /// </summary>
                protected virtual void StartTimeout()
                {
                        if ((timeout > 0) && (timeoutCoroutine == null) && gameObject.activeSelf)
                        {
                                if (HasProgressBar())
                                {
                                        timeoutCoroutine = TimeoutCoroutineForProgressBar();
                                }
                                else
                                {
                                        timeoutCoroutine = TimeoutCoroutine();
                                }

                                StartCoroutine(timeoutCoroutine);
                        }
                }

                protected void StopTimeout()
                {
                        if (timeoutCoroutine != null)
                        {
                                StopCoroutine(timeoutCoroutine);
                                timeoutCoroutine = null;
                        }

                        // Resetting timeout means a later Activate starts no countdown unless
                        // timeout is set again.
                        timeout = 0;
                }

                protected virtual IEnumerator ActivateAnimation()
                {
                        yield return StartCoroutine(OpeningAnimation(gameObject, popupOpeningTime, screenScaleRatio: screenSizeScaleRatio));
                }

                protected virtual IEnumerator DeactivateAnimation()
                {
                        string audioClipName = PopupCloseAudioClipName();
                        if (audioClipName != null)
                        {
                                audioManager.PlaySfx(audioClipName, true);
                        }

                        // The dismiss callback and manager notification wait until the closing
                        // animation has finished.
                        yield return StartCoroutine(ClosingAnimation(gameObject, popupClosingTime, screenScaleRatio: screenSizeScaleRatio));
                        OnDismiss();
                        popupManager.PopupDismissed(this);
                        DisableCanvas();
                }

                /// <summary>
                /// Open sound errors are logged as warnings and do not stop activation.
                /// </summary>
                protected virtual void OnActivate()
                {
                        string audioClipName = PopupOpenAudioClipName();
                        if (audioClipName != null)
                        {
                                try
                                {
                                        audioManager.PlaySfx(audioClipName, true);
                                }
                                catch (Exception e)
                                {
                                        logger.W("Exception on playing audio: " + e.Message);
                                }
                        }
                }

                protected virtual string PopupOpenAudioClipName()
                {
                        return "Popup open";
                }

                protected virtual string PopupCloseAudioClipName()
                {
                        return "Popup close";
                }

                /// <summary>
                /// Runs dismissAction at most once: it is cleared after running, so it does not run
                /// again on a later dismissal unless it is assigned again.
                /// </summary>
                protected virtual void OnDismiss()
                {
                        if (dismissAction != null)
                        {
                                dismissAction();
                        }

                        dismissAction = null;
                }

                protected virtual void OnTimeOut()
                {
                        Dismiss();
                }

                protected virtual void OnCountdown(float remainingTime)
                {
                }

                public virtual void HandleBackButton()
                {
                        Dismiss();
                }

                /// <summary>
                /// Counts in whole seconds. For a timeout of 3 it reports 3, 2, 1 and 0 with a
                /// one-second wait after each except the last, then calls OnTimeOut. While paused
                /// it waits a frame without advancing currentDuration.
                /// </summary>
                private IEnumerator TimeoutCoroutine()
                {
                        float interval = 1;

                        while (currentDuration <= timeout)
                        {
                                if (shouldPauseCountdown)
                                {
                                        yield return new WaitForEndOfFrame();
                                }
                                else
                                {
                                        OnCountdown(timeout - currentDuration);

                                        if (currentDuration != timeout)
                                        {
                                                yield return new WaitForSeconds(interval);
                                        }

                                        currentDuration += interval;
                                }
                        }

                        OnTimeOut();
                }

                /// <summary>
                /// Reports the remaining time every frame, measured from startTime. While paused,
                /// startTime moves forward by each frame's deltaTime, so paused time does not count
                /// toward the timeout.
                /// </summary>
                private IEnumerator TimeoutCoroutineForProgressBar()
                {
                        float startTime = Time.time;

                        while (currentDuration <= timeout)
                        {
                                if (shouldPauseCountdown)
                                {
                                        yield return new WaitForEndOfFrame();
                                        startTime += Time.deltaTime;
                                }
                                else
                                {
                                        OnCountdown(timeout - currentDuration);

                                        if (currentDuration != timeout)
                                        {
                                                yield return new WaitForEndOfFrame();
                                        }

                                        currentDuration = Time.time - startTime;
                                }
                        }

                        OnTimeOut();
                }

                /// <summary>
                /// Scales the object to its full size times screenScaleRatio with an OutBack
                /// overshoot of 1.5 and fades its CanvasGroup to 1, both after the delay. Completes
                /// after duration plus delay, when the tweens are expected to be done.
                /// </summary>
                public IEnumerator OpeningAnimation(GameObject animObject, float duration, float delay = 0, float screenScaleRatio = 1)
                {
                        if (!animatedObjects.Contains(animObject))
                        {
                                animatedObjects.Add(animObject);
                        }

                        animObject.transform.DOScale(GinRummyConstants.VECTOR_ONE * screenScaleRatio, duration).SetEase(Ease.OutBack).SetDelay(delay).easeOvershootOrAmplitude = 1.5f;
                        var cg = animObject.GetOrAddComponent<CanvasGroup>();
                        cg.DOFade(1, duration).SetDelay(delay);

                        yield return new WaitForSeconds(duration + delay);
                }

                /// <summary>
                /// Mirrors OpeningAnimation: shrinks the object to zero with InBack and fades its
                /// CanvasGroup to 0 over duration after delay.
                /// </summary>
                public IEnumerator ClosingAnimation(GameObject animObject, float duration, float delay = 0, float screenScaleRatio = 1)
                {
                        if (!animatedObjects.Contains(animObject))
                        {
                                animatedObjects.Add(animObject);
                        }

                        animObject.transform.DOScale(0, duration).SetEase(Ease.InBack).SetDelay(delay).easeOvershootOrAmplitude = 1.5f;
                        var cg = animObject.GetOrAddComponent<CanvasGroup>();
                        cg.DOFade(0, duration).SetDelay(delay);

                        yield return new WaitForSeconds(duration + delay);
                }

                /// <summary>
                /// Prepares the popup for reuse from the pool. Each recorded object got a
                /// CanvasGroup in the animations, so its alpha can be set back to 1. The object is
                /// then switched off.
                /// </summary>
                public virtual void Restore()
                {
                        foreach (var animatedObject in animatedObjects)
                        {
                                var cg = animatedObject.GetComponent<CanvasGroup>();
                                cg.alpha = 1;
                        }

                        animatedObjects.Clear();
                        gameObject.SetActive(false);
                }

                /// <summary>
                /// Subclasses return true to get the per-frame countdown, so OnCountdown can update
                /// a progress bar smoothly.
                /// </summary>
                public virtual bool HasProgressBar()
                {
                        return false;
                }

                /// <summary>
                /// Freezes either countdown until ResumeCountdown; the countdown keeps waiting
                /// frame by frame meanwhile.
                /// </summary>
                public void PauseCountdown()
                {
                        shouldPauseCountdown = true;
                }

                public void ResumeCountdown()
                {
                        shouldPauseCountdown = false;
                }
        }
}
