/*
 * Shows a head-to-head challenge between the inviting user on the left and the local player on the
 * right, along with the table's mode, score, bet and jackpot, and runs one of two callbacks.
 * SetData has to run first: it fills the labels and stores the picture helper that OnDismiss later
 * uses to clear both avatars. Activation dismisses at once unless the lobby is the top scene.
 * Otherwise Reset puts every element in its hidden start state and Animate tweens them in, with a
 * lightning coroutine on top. The popup closes on a button press, on a join-table signal, or when
 * a game scene starts loading.
 */
using System;
using System.Collections.Generic;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MovementEffects;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.extensions;

/// <summary>
/// Registers for scene events in OnActivate and unregisters in OnDismiss, so SceneLoading only
/// reacts while the popup is in use.
/// </summary>
public class PrivateTableChallengePopup : Popup, SceneListener {
    /// <summary>
    /// Subscribed in PostConstructTwo and unsubscribed in OnDestroy, so any table join closes an
    /// open challenge.
    /// </summary>
    [Inject]
    public JoinTableSignal JoinTableSignal { get; set; }

    [Header ("Common")]
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private AnimationCurve profileMoveCurve;
    [SerializeField]
    private GameObject lightning;
    [SerializeField]
    private Image lightning1;
    [SerializeField]
    private Image lightning2;

    [Header ("Center Elements")]
    [SerializeField]
    private RectTransform center;
    [SerializeField]
    private CanvasGroup [] rowCanvasGroups;
    [SerializeField]
    private TextMeshProUGUI gameType;
    [SerializeField]
    private TextMeshProUGUI gameScore;
    [SerializeField]
    private TextMeshProUGUI gameBet;
    [SerializeField]
    private TextMeshProUGUI gameJackpot;
    [SerializeField]
    private Image gameTypeImage;
    [SerializeField]
    private Sprite ginOnlySprite;
    [SerializeField]
    private Sprite ginAndKnockSprite;

    [Header ("Left Elements")]
    [SerializeField]
    private RectTransform leftTransform;
    [SerializeField]
    private CanvasGroup leftInfoBox;
    [SerializeField]
    private RawImage leftAvatar;
    [SerializeField]
    private TextMeshProUGUI leftName;
    [SerializeField]
    private TextMeshProUGUI leftCoin;
    [SerializeField]
    private TextMeshProUGUI leftLevel;
    [SerializeField]
    private Flag leftFlag;
    [SerializeField]
    private Crown leftCrown;

    [Header ("Right Elements")]
    [SerializeField]
    private RectTransform rightTransform;
    [SerializeField]
    private CanvasGroup rightInfoBox;
    [SerializeField]
    private RawImage rightAvatar;
    [SerializeField]
    private TextMeshProUGUI rightName;
    [SerializeField]
    private TextMeshProUGUI rightCoin;
    [SerializeField]
    private TextMeshProUGUI rightLevel;
    [SerializeField]
    private Flag rightFlag;
    [SerializeField]
    private Crown rightCrown;

    [Header ("Bottom Elements")]
    [SerializeField]
    private RectTransform leaveButtonTransform;
    [SerializeField]
    private RectTransform acceptButtonTransform;
    [SerializeField]
    private TextMeshProUGUI acceptButtonText;

    /// <summary>
    /// Holds the entrance tween, which Reset completes so that a second showing starts from known
    /// positions rather than mid-animation.
    /// </summary>
    private Sequence showSequence;
    /// <summary>
    /// Both callbacks are cleared after their first call, so a repeated button press cannot run one
    /// twice.
    /// </summary>
    private Action onAccept;
    private Action onLeave;
    /// <summary>
    /// Assigned in SetData and used in OnDismiss to reset both avatars.
    /// </summary>
    private PictureUtil pictureUtil;
    /// <summary>
    /// Ensures lightning2 gets its own copy of lightning1's material only once, so the two bolts
    /// can carry different shader values.
    /// </summary>
    private bool didCreateMaterial;

    /// <summary>
    /// The inviting user taken from the response fills the left side and the local player fills the
    /// right side; the jackpot's safeChips is cast to long before formatting.
    /// </summary>
    public void SetData (User player, InviteUserResponse response, PictureUtil picUtil, Action onAcceptAction, Action onLeaveAction) {
        User invitingUser = response.GetInvitingUser ();

        pictureUtil = picUtil;
        onAccept = onAcceptAction;
        onLeave = onLeaveAction;
        pictureUtil.RequestUserProfilePicture (invitingUser, leftAvatar);
        leftCoin.text = invitingUser.chips.ToChipFormat (",", false, true, true);
        leftLevel.text = "" + invitingUser.level;
        leftName.text = invitingUser.GetShortName ();
        leftCrown.Show (invitingUser, CrownSize.Default);
        leftFlag.Show (invitingUser);
        pictureUtil.RequestUserProfilePicture (player, rightAvatar);
        rightCoin.text = player.chips.ToChipFormat (",", false, true, true);
        rightLevel.text = "" + player.level;
        rightName.text = player.GetShortName ();
        rightCrown.Show (player, CrownSize.Default);
        rightFlag.Show (player);
        gameBet.text = response.table.bet.ToChipFormat (",", false, true, true);
        gameScore.text = response.table.GetGameScore ();
        gameJackpot.text = TextUtil.GetFormattedChipString ((long) response.table.safeChips, ",", false, true, true);
        // The inherited timeout receives the table's start time; OnCountdown then shows the
        // remaining time on the accept button.
        timeout = response.table.gameStartTime;
        // Kills any font pulse from an earlier straight-gin table and restores the 32 pt base
        // before choosing the mode.
        gameType.DOKill ();
        gameType.fontSize = 32.0f;
        if (response.table.isOnlyGin)
        {
            // Pulses the label from 32 to 40 pt and back every 0.5 s; -1 loops it until the next
            // DOKill.
            gameType.DOFontSize (40.0f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            gameType.text = "STRAIGHT GIN";
            gameTypeImage.sprite = ginOnlySprite;
        }else{
            gameType.text = "KNOCK & GIN";
            gameTypeImage.sprite = ginAndKnockSprite;
        }
    }

    /// <summary>
    /// The profiles slide from ±1000 to ±400 over 0.7 s while the center grows from 0.45 s to 0.85
    /// s. Append starts the buttons once that group ends, at 0.85 s, and accept lags a further 0.1
    /// s.
    /// </summary>
    private void Animate () {
        Reset ();
        showSequence = DOTween.Sequence ()
            .Join (leftTransform.DOLocalMoveX (-400.0f, 0.7f).SetEase (profileMoveCurve))
            .Join (rightTransform.DOLocalMoveX (400.0f, 0.7f).SetEase (profileMoveCurve))
            .Join (center.DOScale (GinRummyConstants.VECTOR_ONE, 0.4f).SetDelay (0.45f).SetEase (Ease.OutBack))
            .Append (leaveButtonTransform.DOScale (GinRummyConstants.VECTOR_ONE, 0.5f).SetEase (Ease.OutBack))
            .Join (acceptButtonTransform.DOScale (GinRummyConstants.VECTOR_ONE, 0.5f).SetEase (Ease.OutBack).SetDelay (0.1f));
        // Rows fade outside the sequence: row i starts at 0.7 + 0.1·i s (the third row at 0.9 s),
        // and each start plays a blip.
        for (int i = 0; i < rowCanvasGroups.Length; i++) {
            rowCanvasGroups [i].DOFade (1.0f, 0.6f).SetDelay (0.7f + (i * 0.1f)).OnStart (() => {
                audioManager.PlaySfx ("WOF sidebar blip", true);
            });
        }
        leftInfoBox.DOFade (1.0f, 0.6f).SetDelay (0.85f);
        rightInfoBox.DOFade (1.0f, 0.6f).SetDelay (0.85f);
        Timing.RunCoroutine (ShowLightnings ());
    }

    public override void Restore () {
        gameObject.SetActive (false);
    }
    
    public void OnLeaveButtonPressed () {
        if (onLeave != null) {
            onLeave ();
            onLeave = null;
        }
        Dismiss ();
    }

    /// <summary>
    /// Outside the lobby the accept callback is skipped and the popup just closes.
    /// </summary>
    public void OnAcceptButtonPressed () {
        if (GinCamera.GetTopScene() != SceneMeta.Type.LOBBY) {
            Dismiss ();
            return;
        }
        
        if (onAccept != null) {
            onAccept ();
            onAccept = null;
        }
        Dismiss ();
    }

    /// <summary>
    /// Releases both avatar pictures and stops listening for scene events.
    /// </summary>
    protected override void OnDismiss () {
        base.OnDismiss();
        pictureUtil.ResetProfilePicture (leftAvatar);
        pictureUtil.ResetProfilePicture (rightAvatar);
        this.GameSceneUnregister();
    }

    protected override System.Collections.IEnumerator ActivateAnimation () {
        if (GinCamera.GetTopScene () != SceneMeta.Type.LOBBY) {
            Dismiss ();
            yield break;
        }
        transform.localScale = GinRummyConstants.VECTOR_ONE;
        Animate ();
    }

    /// <summary>
    /// The 0.2 s fade is not awaited; cleanup and the manager notification run immediately.
    /// </summary>
    protected override System.Collections.IEnumerator DeactivateAnimation () {
        canvasGroup.DOFade (0.0f, 0.2f);
        OnDismiss();
        popupManager.PopupDismissed (this);
        yield break;
    }

    /// <summary>
    /// Both bolts start fully visible with a random _Value1 between 15 and 49 (the integer Range
    /// excludes its maximum). After 0.5 s the lightning object is enabled and both materials go
    /// transparent.
    /// </summary>
    private IEnumerator<float> ShowLightnings () {
        Material light1Mat = lightning1.material;
        if (!didCreateMaterial) {
            lightning2.material = new UnityEngine.Material (lightning1.material); 
            didCreateMaterial = true;
        }
        Material light2Mat = lightning2.material;
        light1Mat.SetFloat ("_Alpha", 1.0f);
        light2Mat.SetFloat ("_Alpha", 1.0f);
        light1Mat.SetFloat ("_Value1", (float) UnityEngine.Random.Range (15, 50));
        light2Mat.SetFloat ("_Value1", (float) UnityEngine.Random.Range (15, 50));
        yield return Timing.WaitForSeconds (0.5f);
        if (lightning != null) {
            lightning.SetActive (true);
            light1Mat.SetFloat ("_Alpha", 0.0f);
            light2Mat.SetFloat ("_Alpha", 0.0f);
        }
    }

    /// <summary>
    /// DOComplete finishes any pending fades first, so their end values cannot overwrite the alphas
    /// set right after; the positions and scales here are the start points of Animate's tweens.
    /// </summary>
    private void Reset () {
        canvasGroup.DOComplete ();
        canvasGroup.alpha = 1.0f;
        showSequence.Complete ();
        center.localScale = GinRummyConstants.VECTOR_ZERO;
        for (int i = 0; i < rowCanvasGroups.Length; i++) {
            rowCanvasGroups [i].alpha = 0.0f;
        }
        leftInfoBox.DOComplete ();
        leftInfoBox.alpha = 0.0f;
        rightInfoBox.DOComplete ();
        rightInfoBox.alpha = 0.0f;
        leftTransform.localPosition = new Vector3 (-1000.0f, 0.0f, 0.0f);
        rightTransform.localPosition = new Vector3 (1000.0f, 0.0f, 0.0f);
        leaveButtonTransform.localScale = GinRummyConstants.VECTOR_ZERO;
        acceptButtonTransform.localScale = GinRummyConstants.VECTOR_ZERO;
        lightning.SetActive (false);
    }

    /// <summary>
    /// Subscribes once injection has supplied the signal.
    /// </summary>
    [PostConstruct(2)]
    public void PostConstructTwo () {
        JoinTableSignal.AddListener (OnJoinTable);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        JoinTableSignal.RemoveListener (OnJoinTable);
    }

    private void OnJoinTable () {
        // Only an active popup is dismissed, so a join while hidden does nothing.
        if (gameObject.activeSelf) {
            Dismiss ();
        }
    }

    protected override void OnActivate() {
        this.GameSceneRegister();
    }

    /// <summary>
    /// Any game scene beginning to load closes the challenge.
    /// </summary>
    public void SceneLoading (SceneMeta.Type type) {
        if (type.IsGame()) {
            Dismiss ();
        }
    }

    /// <summary>
    /// A remaining time of 5 shows "5 ACCEPT"; the float is written as it converts to text.
    /// </summary>
    protected override void OnCountdown (float remainingTime) {
        acceptButtonText.text = remainingTime + " ACCEPT";
    }

    /// <summary>
    /// The other scene callbacks have no effect here.
    /// </summary>
    public void SceneLoaded (SceneMeta.Type type, float sceneLoadDuration) {
    }

    public void SceneShown (SceneMeta.Type type) {
    }

    public void SceneUnloading (SceneMeta.Type type) {
    }

    public void SceneUnloaded (SceneMeta.Type type) {
    }
}
