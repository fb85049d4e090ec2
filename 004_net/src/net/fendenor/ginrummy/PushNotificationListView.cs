/*
 * Drives the push-notification list panel. Show hides the lobby canvas, fades the panel in and
 * asks the mediator for the list. The reply arrives in OnListReceived, which waits for any
 * scale-in tween before filling the scroller. OnCreatePressed collects the selected ids, closes
 * the panel and saves through the mediator, after the scale-out tween when opened from the lobby.
 * Close restores the lobby, clears the scroller and, for lobby use, scales down before fading out.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.extensions;
using Wellezo.GinRummyPlus.Analytics;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class PushNotificationListView : View, IBackButtonHandler
    {
        [SerializeField] private PushNotificationListScroller scroller;
        [SerializeField] private InputField                   searchField;
        [SerializeField] private Toggle                       selectAllToggle;
        [SerializeField] private TextMeshProUGUI              greenButtonText;
        [SerializeField] private Transform                    container;
        [SerializeField] private CanvasGroup                  canvasGroup;
        [SerializeField] private BackButtonHandler            backButtonHandler;
        /// <summary>
        /// Duration of the scale tweens; the coroutines also wait this long when the container is
        /// still tweening.
        /// </summary>
        [SerializeField] private float                        scaleDuration = 1f;
        
        /// <summary>
        /// Set once the panel has been shown from the lobby; later lobby calls to Show return
        /// without showing it.
        /// </summary>
        public const             string                       PNLShownAutomaticallyKey   = "pushNotificationListShown";
        /// <summary>
        /// Same key the mediator's SaveList sets to 1.
        /// </summary>
        public const             string                       PNLCreatedOnceKey          = "pushNotificationListCreated";
        
        [Inject] public ICoroutineRunner                      CoroutineRunner              { get; set; }
        [Inject] public IPeakLogger                           PeakLogger                   { get; set; }
        [Inject] public UserModel                             UserModel                    { get; set; }
        [Inject] public LobbyModel                            LobbyModel                   { get; set; }
        [Inject] public SettingsAnalytics                     SettingsAnalytics            { get; set; }
        
        private CanvasGroup                                   lobbyCanvasGroup;
        private PushNotificationListMediator                  mediator;
        /// <summary>
        /// Selects the scale animation and the deferred save, and gates the once-only automatic
        /// showing.
        /// </summary>
        private bool                                          isCalledFromLobby;
        /// <summary>
        /// True when the received list's first user is already selected; picks the button label and
        /// the analytics flag.
        /// </summary>
        private bool                                          isCreated;
 
        public void Init(PushNotificationListMediator pushNotificationListMediator)
        {
            mediator = pushNotificationListMediator;
        }
        
        public void OnListReceived(List<PushNotificationListUser> users)
        {
            // If this view is destroyed while waiting for the response.
            if (gameObject == null || !gameObject.activeInHierarchy || CoroutineRunner == null)
            {
                // The panel is only faded out here; the lobby canvas and the model flag are left
                // as they are.
                FadeOut();
                return;
            }
            
            CoroutineRunner.startCoroutine(ShowScroller(users));
            // Only the first user is checked: a list whose first user is unselected shows "CREATE"
            // even if others are selected.
            isCreated = users != null && users.Count > 0 && users[0].selected;
            SetGreenButtonText();
        }
        
        public void OnSearchTextEntered(string value)
        {
            scroller.Filter(value);
        }
          
        public void OnSelectAllPressed(bool selected)
        {
            scroller.SetAllUserSelected(selected);
        }

        public void OnCancelPressed()
        {
            Close();
        }

        public void OnCreatePressed()
        {
            // Ids are read before Close, because Close clears the scroller's lists through
            // ResetView.
            var userIDs = scroller.GetSelectedUserIDs(out var selectedCount);

            Close();

            if (isCalledFromLobby)
            {
                // From the lobby, the save waits for the scale-out tween started by Close.
                CoroutineRunner.startCoroutine(SaveAfterPanelClosed(userIDs));
            }
            else
            {
                mediator.SaveList(userIDs);
            }

            // Reports a new list when the received list was not marked created, along with the
            // number of users chosen.
            SettingsAnalytics.SendSettingsNotificationListEvent(!isCreated, selectedCount);
        }
        
        public void Show(bool fromLobby, CanvasGroup lobbyCanvasGroup)
        {
            this.lobbyCanvasGroup = lobbyCanvasGroup;
            // Must be set before CheckIfAutomaticallyShownBefore, which reads it.
            isCalledFromLobby = fromLobby;
            
            // A lobby call after the first lobby showing does nothing, not even hiding the lobby;
            // calls from elsewhere always show the panel.
            if (CheckIfAutomaticallyShownBefore())
            {
                return;
            }

            if (lobbyCanvasGroup != null)
            {
                lobbyCanvasGroup.interactable = false;
                lobbyCanvasGroup.alpha        = 0f;
            }

            FadeIn();
            LobbyModel.IsPushNotificationListActive = true;
            
            
            if (isCalledFromLobby)
            {
                // Starts from zero scale and overshoots into full size; the key is stored so the
                // lobby shows the panel only once.
                container.localScale = GinRummyConstants.VECTOR_ZERO;
                container.DOScale(GinRummyConstants.VECTOR_ONE, scaleDuration).SetEase(Ease.OutBack);
                PlayerPrefs.SetInt(PNLShownAutomaticallyKey, 1);
            }
            else
            {
                container.localScale = GinRummyConstants.VECTOR_ONE;
            }
        }

        public void Close()
        {
            ResetView();
            LobbyModel.IsPushNotificationListActive = false;
            
            if (isCalledFromLobby)
            {
                // FadeOut runs only after the scale-down finishes.
                container.DOScale(GinRummyConstants.VECTOR_ZERO, scaleDuration).OnComplete(FadeOut).SetEase(Ease.InBack);
            }
            else
            {
                FadeOut();
            }
        }

        public void HandleBackButton()
        {
            Close();
        }
        
        private void FadeIn()
        {
            if (canvasGroup == null)
            {
                return;
            }
           
            PeakLogger?.I("Showing PNL.");
            canvasGroup.alpha          = 1f;
            canvasGroup.interactable   = true;
            canvasGroup.blocksRaycasts = true;
            // Each showing requests a fresh list through the mediator.
            mediator.RequestList();
            // Paired with Unregister in FadeOut, so the back button closes the panel only while it
            // is shown.
            backButtonHandler.Register(this);
        }

        private void FadeOut()
        {
            if (canvasGroup == null)
            {
                return;
            }
            
            PeakLogger?.I("Hiding PNL.");
            canvasGroup.alpha          = 0f;
            canvasGroup.interactable   = false;
            canvasGroup.blocksRaycasts = false;
            backButtonHandler.Unregister(this);
        }
        
        private void ResetView()
        {
            if (lobbyCanvasGroup != null) 
            {
                lobbyCanvasGroup.interactable = true;
                lobbyCanvasGroup.alpha        = 1f;
            }
            
            scroller.ResetDataAndView();
            selectAllToggle.isOn = false;
            searchField.text     = string.Empty;
        }
        
        private void SetGreenButtonText()
        {
            greenButtonText.text = isCreated ? "SAVE" : "CREATE";
        }

        private bool CheckIfAutomaticallyShownBefore()
        {
            return isCalledFromLobby && PlayerPrefs.GetInt(PNLShownAutomaticallyKey, 0) == 1;
        }
        
        private IEnumerator ShowScroller(List<PushNotificationListUser> users)
        {
            // Waits a full scaleDuration, not the tween's remaining time, so the list appears
            // after the scale-in.
            if (container.IsTweening())
            {
                yield return new WaitForSeconds(scaleDuration);
            }

            if (scroller != null)
            {
                scroller.SetScrollerData(users);
            }
        }
        
        private IEnumerator SaveAfterPanelClosed(string userIDs)
        {
            if (container.IsTweening())
            {
                yield return new WaitForSeconds(scaleDuration);
            }
            
            mediator.SaveList(userIDs);
        }
    }
}
