/*
 * Shows a popup for the player's win streak: it grows in, animates winLoseCount and, when that
 * count is 3 or more, starts a flame animation, then shrinks and flies onto a profile view when
 * closed. Initialize must supply that profile view first, because both the activate and the
 * deactivate animations use it. A separate timed coroutine plays the flame sounds alongside the
 * visual sequence and is killed when the popup closes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class WinStreakPopup : Popup
{
    [Inject]
    public PictureUtil PictureUtil { get; set; }

    [Inject]
    public UserModel UserModel { get; set; }
    
    /// <summary>
    /// Hashing the parameter name once lets SetInteger skip a string lookup on each call; the popup
    /// sets this state to 1 to start the flame.
    /// </summary>
    private static readonly int winStreakAnimatorStateHash = Animator.StringToHash("state");

    [SerializeField]
    private RawImage profilePicture;

    [SerializeField]
    private Animator winStreakAnimator;

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Image lights;

    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private WinStreakText winStreakText;

    [SerializeField]
    private RectTransform selfTransform;

    [SerializeField]
    private TextMeshProUGUI buttonText;

    /// <summary>
    /// Set by Initialize from the profile view; DeactivateAnimation moves the popup toward its
    /// position.
    /// </summary>
    private RectTransform targetTransformOnDeactivate;
    private ProfileView profileView;

    /// <summary>
    /// One entry is picked at random for the close button each time the popup opens.
    /// </summary>
    private static readonly string[] ButtonTexts =
    {
        "AWESOME",
        "GREAT",
        "PERFECT",
        "IMPRESSIVE",
        "REMARKABLE",
        "SPECTACULAR"
    };


    
    /// <summary>
    /// Stays default until PlayFlameSound runs, and StopFlameSound uses that to tell whether there
    /// is anything to stop.
    /// </summary>
    private CoroutineHandle flameLoop;

    public void Initialize(ProfileView providedProfileView)
    {
        profileView = providedProfileView;
        targetTransformOnDeactivate = profileView.GetComponent<RectTransform>();
    }


    protected override IEnumerator ActivateAnimation()
    {
        // Outside the lobby scene, or with no loaded user, the popup dismisses itself at once and
        // none of the sounds or tweens below start.
        if (GinCamera.GetTopScene() != SceneMeta.Type.LOBBY || UserModel.user == null)
        {
            //safe condition for potential issues
            Dismiss();
            yield break;
        }
        
        PlayFlameSound();
        SetRandomButtonText();

        PictureUtil.RequestUserProfilePicture(UserModel.user, profilePicture);
        // The streak on the profile view stays hidden while the popup shows it, and
        // DeactivateAnimation shows it again at the end.
        profileView.HideWinStreak();
        
        RectTransform buttonRect = closeButton.GetComponent<RectTransform>();
        // Button and popup start at zero scale. The popup grows to full size over 0.75 s with an
        // overshooting OutBack ease, and the 1 s wait lets that finish before the button appears.
        buttonRect.transform.localScale = GinRummyConstants.VECTOR_ZERO;
        selfTransform.transform.localScale = GinRummyConstants.VECTOR_ZERO;

        selfTransform.DOScale(1f, 0.75f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(1f);

        // The close button is scaled up only inside this check, so without a winStreakText it
        // stays at scale zero.
        if (winStreakText != null)
        {
            buttonRect.DOScale(1f, 0.3f);
            winStreakText.Animate(UserModel.user.winLoseCount);
        }

        yield return new WaitForSeconds(0.5f);

        // The flame animator is switched on only for a count of 3 or more; a count of 2, for
        // example, deactivates it.
        if (UserModel.user.winLoseCount >= 3)
        {
            winStreakAnimator.gameObject.SetActive(true);
            winStreakAnimator.SetInteger(winStreakAnimatorStateHash, 1);
            
            
        }
        else
        {
            winStreakAnimator.gameObject.SetActive(false);
        }
    }

    private void SetRandomButtonText()
    {
        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
        // Length minus 1.
        string text = ButtonTexts[Random.Range(0, ButtonTexts.Length)];
        buttonText.text = text;
    }


    protected override IEnumerator DeactivateAnimation()
    {
        // Sound stops first. The lights fade and the button shrinks together over 0.3 s, and the
        // wait holds back the popup's own shrink until both finish.
        StopFlameSound();
        winStreakText.gameObject.SetActive(false);
        lights.DOFade(0f, 0.3f);

        closeButton.GetComponent<RectTransform>().DOScale(0f, 0.3f);

        yield return new WaitForSeconds(0.3f);

        selfTransform.DOScale(0.35f, 0.4f).SetEase(Ease.InBack);

        // The profile view's world position becomes a screen point. The popup moves there while
        // shrinking to 0.35, so it looks as if it lands on the profile. The shrink takes 0.4 s and
        // the move 0.45 s, which matches the wait after them.
        Vector2 targetScreenPos =
            RectTransformUtility.WorldToScreenPoint(GinCamera.MainCamera, targetTransformOnDeactivate.position);
        selfTransform.transform.DOMove(targetScreenPos, 0.45f).SetEase(Ease.InBack);

        yield return new WaitForSeconds(0.45f);

        // Only after the move ends is the streak restored on the profile view and the popup
        // reported dismissed to the popup manager.
        profileView.ShowWinStreak(UserModel.user);

        OnDismiss();
        popupManager.PopupDismissed(this);
    }

    public void OnCloseButtonPressed()
    {
        Dismiss();
    }
    
    private void PlayFlameSound()
    {
        flameLoop = Timing.RunCoroutine(FlameSound());
    }
    
    /// <summary>
    /// Timing from PlayFlameSound: the start clip begins at 1.5 s with looping on, and the loop
    /// clip plays at 2.5 s and then every 2.3 s (4.8 s, 7.1 s, …) until StopFlameSound kills the
    /// coroutine.
    /// </summary>
    private IEnumerator<float> FlameSound()
    {
        yield return Timing.WaitForSeconds(1.5f);
        audioManager.PlaySfx("WinStreak Flame Start", loop: true);
        yield return Timing.WaitForSeconds(1f);
        while (true)
        {
            audioManager.PlaySfx("WinStreak Flame Loop");
            yield return Timing.WaitForSeconds(2.3f);
        }
    }
    
    private void StopFlameSound()
    {
        // A default handle means PlayFlameSound never ran, for example when ActivateAnimation
        // returned early.
        if (flameLoop == default(CoroutineHandle))
        {
            return;
        }

        // Killing the coroutine stops new loop clips, but clips already playing, including the
        // looping start clip, need their own StopSfx calls.
        Timing.KillCoroutines(flameLoop);
        audioManager.StopSfx("WinStreak Flame Start");
        audioManager.StopSfx("WinStreak Flame Loop");
    }
}
