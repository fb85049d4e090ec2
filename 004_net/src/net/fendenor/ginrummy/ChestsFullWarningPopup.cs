/*
 * Warning popup for full chests. ShouldShow gates it on a PlayerPrefs opt-out and a static
 * per-session flag, and closing with the checkbox ticked stores the opt-out. While active, it
 * closes itself when a scene starts loading or a ChestPopup is displayed. Dismissal removes those
 * scene registrations and the popup listener.
 */
using System;
using System.Collections;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
  public class ChestsFullWarningPopup : Popup, SceneListener
  {
    [SerializeField]
    private Toggle checkbox;

    private const string ChestsFullWarningPopupKey = "chestsfull";

    /// <summary>
    /// This class only reads the flag; it does not set it.
    /// </summary>
    public static bool didShowOnceBeforeOnThisLobbySession;

    [Inject]
    public PopupDisplayedSignal PopupDisplayedSignal { get; set; }

    protected override void Awake()
    {
      base.Awake();
      screenSizeScaleRatio = 1f;
      IsModal = false;
    }

    public void OnCloseButtonPressed()
    {
      if (checkbox.isOn)
      {
        PlayerPrefs.SetInt(ChestsFullWarningPopupKey, 1);
      }

      Dismiss();
    }

    public static bool ShouldShow()
    {
      // Shows only while the stored value is not 1 and the session flag is false; a missing key
      // counts as 0.
      return PlayerPrefs.GetInt(ChestsFullWarningPopupKey, 0) != 1 && !didShowOnceBeforeOnThisLobbySession;
    }

    protected override IEnumerator ActivateAnimation()
    {
      yield return StartCoroutine(base.ActivateAnimation());
    }

    protected override IEnumerator DeactivateAnimation()
    {
      yield return StartCoroutine(base.DeactivateAnimation());

      // Runs after the exit animation, so the scene and popup listeners stay registered until the
      // popup has animated out.
      OnDismiss();
    }

    protected override void OnActivate()
    {
      base.OnActivate();
      this.GameSceneRegister();
      this.Register(SceneMeta.Type.CHEST);
      this.Register(SceneMeta.Type.CHEST_INFO);
      PopupDisplayedSignal.AddListener(OnPopupDisplayed);
    }

    /// <summary>
    /// Opening a ChestPopup closes this warning the same way as the close button, including saving
    /// the opt-out if the box is ticked.
    /// </summary>
    private void OnPopupDisplayed(Type popupType)
    {
      if (popupType == typeof(ChestPopup))
      {
        OnCloseButtonPressed();
      }
    }

    protected override void OnDismiss()
    {
      logger.I("ChestsFullWarningPopup::OnDismiss::Checkbox: " + checkbox.isOn);
      base.OnDismiss();
      this.GameSceneUnregister();
      this.Unregister(SceneMeta.Type.CHEST);
      this.Unregister(SceneMeta.Type.CHEST_INFO);
      PopupDisplayedSignal.RemoveListener(OnPopupDisplayed);
    }

    /// <summary>
    /// Any scene starting to load closes the popup the same way the close button does.
    /// </summary>
    public void SceneLoading(SceneMeta.Type type)
    {
      OnCloseButtonPressed();
    }

    public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
    {
    }

    public void SceneShown(SceneMeta.Type type)
    {
    }

    public void SceneUnloading(SceneMeta.Type type)
    {
    }

    public void SceneUnloaded(SceneMeta.Type type)
    {
    }
  }
}
