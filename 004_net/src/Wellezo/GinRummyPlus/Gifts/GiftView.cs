/*
 * Drives the gift picker panel and the gift icons beside the two players at a table. Opening goes
 * through Show, which may show a level notice or a remove-gift popup instead; otherwise it slides
 * the panel in, and GroupSelected fetches, filters and sorts gifts from GiftManager and reloads
 * the scroller, which then pulls rows through the delegate methods. SendGift sends a gift to the
 * player named by the giftTarget that Show stored, then hides the panel. Signal handlers and scene
 * callbacks keep the player and opponent gift slots in step with the user and game models, and
 * show short-lived ready messages on a shared canvas.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using MovementEffects;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.extensions;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.director;
using static net.fendenor.ginrummy.Notification;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftView : View, IEnhancedScrollerDelegate, ITopSlider, SceneListener, IBackButtonHandler
    {
        /// <summary>
        /// Slid on its anchored Y: 0 when open, 350 when hidden.
        /// </summary>
        [SerializeField] private RectTransform giftPanelContainer;
        /// <summary>
        /// Alpha is 1 while open and is set to 0 only after the hide slide finishes.
        /// </summary>
        [SerializeField] private CanvasGroup giftPanelCanvasGroup;
        [SerializeField] private GiftCell giftCellPrefab;
        [SerializeField] private EnhancedScroller giftScroller;
        [SerializeField] private BackButtonHandler backButtonHandler;

        [Header("Tabs")]
        [SerializeField] private Sprite activeTab;
        [SerializeField] private Sprite inactiveTab;
        /// <summary>
        /// Indexed by group id, so tab 0 is the unfiltered all-gifts tab.
        /// </summary>
        [SerializeField] private Image[] tabs;
        [SerializeField] private RectTransform frontTabContainer;
        [SerializeField] private RectTransform defaultTabContainer;
        [SerializeField] private GiftPlayer playerGift;
        [SerializeField] private GiftPlayer opponentGift;
        [SerializeField] private RectTransform tableGiftsContainer;
        [SerializeField] private SpriteDatabase giftDatabase;
        /// <summary>
        /// Indexed by group id minus one; group 0 has no badge.
        /// </summary>
        [SerializeField] private GameObject[] newGiftBadges;
        /// <summary>
        /// Prefabs indexed by the ready-message gift id minus one, clamped to the array range.
        /// </summary>
        [SerializeField] private GameObject[] readyMessages;
        /// <summary>
        /// Parent for ready messages; OnGiftReceived falls back to this view's own RectTransform
        /// when it is unassigned.
        /// </summary>
        [SerializeField] private RectTransform sharedCanvas;

        /// <summary>
        /// Duration in seconds of the open and close slide tweens.
        /// </summary>
        private const float ToggleAnimationSpeed = 0.33f;

        /// <summary>
        /// Rows the scroller shows, rebuilt by GroupSelected; stays null when GiftManager returns
        /// no gifts.
        /// </summary>
        private GiftModel[] gifts;
        /// <summary>
        /// Group id of the selected tab, which is also its index in tabs; starts at 0.
        /// </summary>
        private int currentTab;
        /// <summary>
        /// Who a chosen gift goes to; set by Show and cleared to None by Hide.
        /// </summary>
        private GiftTarget giftTarget;
        private GameObject activeReadyMessage;
        /// <summary>
        /// A default handle means no self-destruct coroutine is pending.
        /// </summary>
        private CoroutineHandle readyMessageDestroyHandle;
        private GiftRemovePopup removeGiftPopup;

        [Inject]
        public GiftManager GiftManager { get; set; }

        [Inject]
        public GiftGainedSignal GiftGainedSignal { get; set; }

        [Inject]
        public GiftReceivedSignal GiftReceivedSignal { get; set; }

        [Inject]
        public TopSliderOpeningSignal TopSliderOpeningSignal { get; set; }

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        [Inject]
        public UserModel UserModel { get; set; }

        [Inject]
        public GameModel GameModel { get; set; }

        [Inject]
        public JoinTableSignal JoinTableSignal { get; set; }

        [Inject]
        public UserLeftSignal UserLeftSignal { get; set; }

        [Inject]
        public UserJoinedSignal UserJoinedSignal { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public GiftRemoveRequestSignal GiftRemoveRequestSignal { get; set; }

        [Inject]
        public INotificationManager NotificationManager { get; set; }

        public enum GiftTarget
        {
            None,
            Self,
            Opponent
        }

        /// <summary>
        /// Guards Show against opening twice and answers isSliderOpen.
        /// </summary>
        public bool IsOpen { get; private set; }

        [PostConstruct]
        public void PostConstruct()
        {
            Subscribe();
        }

        /// <summary>
        /// Unsubscribe removes every listener and scene registration that Subscribe added in
        /// PostConstruct.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Unsubscribe();
        }

        private void Subscribe()
        {
            GiftReceivedSignal.AddListener(OnGiftReceived);
            GiftGainedSignal.AddListener(OnGiftGained);
            JoinTableSignal.AddListener(OnJoinTable);
            UserLeftSignal.AddListener(OnUserLeft);
            UserJoinedSignal.AddListener(OnUserJoined);

            // Registering for lobby, game and meld scenes lets SceneLoading hide the panel and
            // SceneLoaded refresh the table in each of them.
            PeakDirectorExtension.Register(this, SceneMeta.Type.LOBBY);
            PeakDirectorExtension.GameSceneRegister(this);
            PeakDirectorExtension.MeldSceneRegister(this);
        }

        private void OnGiftReceived(GiftReceivedResponse response)
        {
            if (sharedCanvas == null)
            {
                PeakLogger.E("SHARED CANVAS IS MISSING!");
                sharedCanvas = GetComponent<RectTransform>();
            }

            // A gift id of 0 marks a removal rather than a new gift.
            bool giftRemoved = response.giftId == 0;
            if (giftRemoved)
            {
                // Any uid that is not the local user is treated as the opponent, so only that slot
                // is cleared.
                if (UserModel.IsMe(response.targetUid))
                {
                    playerGift.Reset();
                }
                else
                {
                    opponentGift.Reset();
                }
            }
            else
            {
                if (response.isReadyMessage)
                {
                    ShowReadyMessage(response);
                }
                else
                {
                    AnimateGift(response);
                }
            }
        }

        private void ShowReadyMessage(GiftReceivedResponse response)
        {
            int readyMessageCount = readyMessages.Length;
            // Gift id 1 picks index 0; ids past the end clamp to the last prefab, so with 3
            // prefabs gift id 7 gives index 2, and id 0 or below gives index 0.
            int index = Mathf.Clamp(response.giftId - 1, 0, readyMessageCount - 1);
            
            // Only one ready message lives at a time; a new one replaces the old at once.
            if (activeReadyMessage != null)
            {
                DestroyReadyMessageImmediately();
            }

            activeReadyMessage = Instantiate(readyMessages[index], sharedCanvas);
            // Placed 100 units above the anchor on the shared canvas.
            activeReadyMessage.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 100f, 0);
            activeReadyMessage.SetActive(true);

            // The handle is kept so a newer message can cancel this timer.
            readyMessageDestroyHandle =
                Timing.RunCoroutine(ThisMessageWillSelfDestructInFourSeconds());
        }

        private void DestroyReadyMessageImmediately()
        {
            // The coroutine reads the activeReadyMessage field, so a leftover timer from the old
            // message would fade the new one early; killing it first prevents that.
            if (readyMessageDestroyHandle != new CoroutineHandle())
            {
                Timing.KillCoroutines(readyMessageDestroyHandle);
                readyMessageDestroyHandle = new CoroutineHandle();
            }
            
            Destroy(activeReadyMessage);
        }

        /// <summary>
        /// Waits four seconds, then fades the message out over 0.25 seconds and destroys it; ends
        /// quietly if the message was already destroyed.
        /// </summary>
        private IEnumerator<float> ThisMessageWillSelfDestructInFourSeconds()
        {
            yield return Timing.WaitForSeconds(4f);

            if (activeReadyMessage == null)
            {
                yield break;
            }

            CanvasGroup cg = activeReadyMessage.GetOrAddComponent<CanvasGroup>();
            // Disabling interaction and raycasts keeps the fading message from catching taps.
            cg.interactable = false;
            cg.blocksRaycasts = false;
            cg.DOFade(0f, 0.25f).OnComplete(() => { Destroy(activeReadyMessage); });
        }

        private void OnGiftGained(GiftGainedResponse response)
        {
            // Reloads the selected tab so the new quantities show.
            GroupSelected(currentTab);
        }

        private void Unsubscribe()
        {
            GiftGainedSignal.RemoveListener(OnGiftGained);
            GiftReceivedSignal.RemoveListener(OnGiftReceived);
            JoinTableSignal.RemoveListener(OnJoinTable);
            UserLeftSignal.RemoveListener(OnUserLeft);
            UserJoinedSignal.RemoveListener(OnUserJoined);

            PeakDirectorExtension.Unregister(this, SceneMeta.Type.LOBBY);
            PeakDirectorExtension.GameSceneUnregister(this);
            PeakDirectorExtension.MeldSceneUnregister(this);
        }

        private void OnUserJoined(UserJoinedResponse userJoinedResponse)
        {
            opponentGift.Show(userJoinedResponse.player.giftId);
        }

        private void OnUserLeft(UserLeftResponse userLeftResponse)
        {
            UpdateGiftsOnTable();
        }

        private void OnJoinTable()
        {
            UpdateGiftsOnTable();
        }

        private void AnimateGift(GiftReceivedResponse response)
        {
            // Direction comes from the sender and the slot from the target: the local user sending
            // to the opponent animates the opponent slot with Self.
            GiftTarget animationTarget = UserModel.IsMe(response.senderUid)
                ? GiftTarget.Self
                : GiftTarget.Opponent;

            if (UserModel.IsMe(response.targetUid))
            {
                playerGift.Animate(animationTarget);
                playerGift.Show(response.giftId);
            }
            else
            {
                opponentGift.Animate(animationTarget);
                opponentGift.Show(response.giftId);
            }
        }

        private void UpdateGiftsOnTable()
        {
            // A null opponent means an empty seat, so its slot is cleared.
            if (GameModel.Opponent != null)
            {
                opponentGift.Show(GameModel.Opponent.giftId);
            }
            else
            {
                opponentGift.Reset();
            }

            if (UserModel.user != null)
            {
                playerGift.Show(UserModel.user.giftId);
            }
            else
            {
                playerGift.Reset();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The scroller asks this view for row count, row height and cell views.
            giftScroller.Delegate = this;
        }

        public void Show(int target)
        {
            // Casts the int straight to GiftTarget: 0 is None, 1 is Self, 2 is Opponent.
            Show((GiftTarget)target);
        }

        private bool ShowLowLevelNotificationIfNecessary()
        {
            // With min_level_for_chest 5 and a level 3 user, the notice shows, true is returned
            // and Show stops; missing user or config lets Show go on.
            if (UserModel.user != null &&
                UserModel.config != null &&
                UserModel.user.level < UserModel.config.min_level_for_chest)
            {
                int requiredLevel = UserModel.config.min_level_for_chest;
                NotificationManager.ShowNotification(
                    string.Format("Keep playing to reach LEVEL {0} to unlock exciting features!", requiredLevel),
                    10, NotificationId.SamTip);
                return true;
            }
            return false;
        }

        private bool ShowRemovePopupIfNecessary()
        {
            // Only when the picker opens for the local user who already wears a gift (giftId above
            // 0); the popup replaces the panel.
            if (giftTarget == GiftTarget.Self && UserModel.user != null && UserModel.user.giftId > 0)
            {
                removeGiftPopup = PopupManager.GetGiftRemovePopup();
                removeGiftPopup.headerText.text = "DON'T YOU LIKE IT THAT MUCH?";
                removeGiftPopup.noButtonText.text = "NO";
                removeGiftPopup.yesButtonText.text = "YES";
                removeGiftPopup.noButtonAction = removeGiftPopup.Dismiss;
                removeGiftPopup.yesButtonAction = SendRemoveGiftRequest;
                removeGiftPopup.infoImage.sprite = giftDatabase.GetSprite(UserModel.user.giftId);
                GiftModel gift = this.GiftManager.GetGift(UserModel.user.giftId);

                // An invalid gift gets an empty description, so the expiry text shows no gift
                // name.
                if (!gift.IsValid())
                {
                    gift.description = string.Empty;
                }

                // The popup counts down from the user's remaining gift time.
                removeGiftPopup.remainingSeconds = UserModel.user.GetRemainingGiftTime();
                removeGiftPopup.infoText.text = string.Format("{0} will expire in\n\n\nWould you like to remove it now?",
                    gift.description.UppercaseFirstLetter());
                removeGiftPopup.StartCountdown();
                removeGiftPopup.Present();
                return true;
            }
            return false;
        }

        private void SendRemoveGiftRequest()
        {
            // Dispatches the removal and then closes the popup.
            GiftRemoveRequestSignal.Dispatch();
            removeGiftPopup.Dismiss();
        }

        private void Show(GiftTarget target)
        {
            // The level check runs before giftTarget is set, so a blocked open leaves the previous
            // target unchanged.
            if (ShowLowLevelNotificationIfNecessary())
            {
                return;
            }

            // Set before the popup check, which reads it, and even when already open, so opening
            // for the other player while open retargets the next SendGift.
            giftTarget = target;

            if (ShowRemovePopupIfNecessary())
            {
                return;
            }

            if (IsOpen)
            {
                return;
            }

            // Dispatched before IsOpen is set and the slide starts.
            TopSliderOpeningSignal.Dispatch(this);

            IsOpen = true;
            giftPanelCanvasGroup.alpha = 1f;
            // Killing the running tween keeps a pending hide from reaching its OnComplete and
            // zeroing the alpha just set.
            giftPanelContainer.DOKill();
            giftPanelContainer.DOAnchorPosY(0f, ToggleAnimationSpeed).SetEase(Ease.OutCubic);
            GroupSelected(currentTab);
            // Back-button handling is registered only while the panel is open; Hide unregisters
            // it.
            backButtonHandler.Register(this);
        }

        public void GroupSelected(int groupId)
        {
            // Order matters: the badge and tab change first, then the list is rebuilt, sorted and
            // shown.
            MarkGroupAsSeen(groupId);
            UpdateTabsVisually(groupId);
            FilterGiftsByGroup(groupId);
            SortGifts();
            ReloadScroller();
        }

        private void MarkGroupAsSeen(int groupId)
        {
            // Group 0 is the all-gifts tab and has no badge.
            if (groupId == 0)
            {
                return;
            }

            GiftManager.MarkGroupAsSeen(groupId);

            // convert group id to array index and remove the new badge
            newGiftBadges[groupId - 1].SetActive(false);
        }

        private void ShowNewGiftBadge(int groupId)
        {
            if (groupId == 0)
            {
                return;
            }

            // convert group id to array index and show the new badge
            newGiftBadges[groupId - 1].SetActive(true);
        }

        private void UpdateTabsVisually(int groupId)
        {
            // The previous tab must be lowered before currentTab is overwritten; reselecting the
            // same tab lowers then raises it, so it still ends active.
            tabs[currentTab].sprite = inactiveTab;
            tabs[currentTab].rectTransform.DOAnchorPosY(23, 0.15f);
            tabs[currentTab].rectTransform.SetParent(defaultTabContainer);

            currentTab = groupId;
            tabs[currentTab].sprite = activeTab;
            tabs[currentTab].rectTransform.DOAnchorPosY(27, 0.15f);
            // Moving it into the front container draws the active tab above the others.
            tabs[currentTab].rectTransform.SetParent(frontTabContainer);
        }

        private void FilterGiftsByGroup(int groupId)
        {
            // Fetched anew on each selection, so quantity changes since the last call appear.
            gifts = GiftManager.GetGifts();

            // With no gifts, gifts stays null and the scroller shows zero rows.
            if (gifts == null)
            {
                PeakLogger.I("FilterGiftsByGroup::No gifts found.");
                return;
            }

            // Group 0 keeps the full list.
            if (groupId != 0)
            {
                List<GiftModel> filteredList = new List<GiftModel>();
                for (int i = 0; i < gifts.Length; i++)
                {
                    if (gifts[i].group.Equals(groupId))
                    {
                        filteredList.Add(gifts[i]);
                    }
                }

                gifts = filteredList.ToArray();
            }
        }

        private void SortGifts()
        {
            if (gifts == null)
            {
                PeakLogger.I("SortGifts::No gifts found.");
                return;
            }

            // Sorts by quantity, highest first, then by id, lowest first: gifts (id 3, qty 2), (id
            // 1, qty 5), (id 2, qty 2) come out as id 1, id 2, id 3.
            System.Array.Sort(gifts, (GiftModel gift1, GiftModel gift2) =>
            {
                int compare = gift2.quantity.CompareTo(gift1.quantity);
                return compare == 0 ? gift1.id.CompareTo(gift2.id) : compare;
            });
        }

        private void ReloadScroller()
        {
            // A factor of 0 reloads with the list scrolled to its start.
            giftScroller.ReloadData(0f);
        }

        private void Hide()
        {
            backButtonHandler.Unregister(this);
            IsOpen = false;
            giftPanelContainer.DOKill();
            // The canvas goes transparent only once the panel has slid out of view.
            giftPanelContainer.DOAnchorPosY(350f, ToggleAnimationSpeed).OnComplete(() =>
            {
                giftPanelCanvasGroup.alpha = 0f;
            });
            // With the target back at None, a later SendGift logs an error and sends nothing.
            giftTarget = GiftTarget.None;
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // A null list gives zero rows.
            return gifts == null ? 0 : gifts.Length;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row has the same fixed height.
            return 143;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            GiftCell cellView = scroller.GetCellView(giftCellPrefab) as GiftCell;

            if (cellView == null)
            {
                return giftCellPrefab;
            }

            // Each row gets its gift and this view.
            cellView.SetData(gifts[dataIndex], this);

            return cellView;
        }

        public void SendGift(GiftModel giftModel)
        {
            // -1 marks that no target uid was found.
            long playerUid = -1;

            if (giftTarget == GiftTarget.Self)
            {
                if (UserModel.user != null)
                {
                    playerUid = UserModel.user.uid;
                }
            }
            else if (giftTarget == GiftTarget.Opponent)
            {
                if (GameModel.Opponent != null)
                {
                    playerUid = GameModel.Opponent.uid;
                }
            }

            if (playerUid == -1)
            {
                PeakLogger.E("Target player could not be found.");
                return;
            }

            GiftManager.SendGiftRequest(playerUid, giftModel);
            // The panel closes only after a request was sent.
            Hide();
        }

        public void Close()
        {
            Hide();
        }

        public bool isSliderOpen()
        {
            return IsOpen;
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
            // Only game scenes refresh the table gifts and the new-gift badges.
            if (PeakDirectorExtension.IsGame(type))
            {
                UpdateGiftsOnTable();
                CheckForGroupsWithNewGifts();
            }
        }

        private void CheckForGroupsWithNewGifts()
        {
            GiftGroupContainer groupContainer = GiftManager.GetGroupsWithNewGifts();

            // Each group reported as having new gifts gets its tab badge turned on.
            if (groupContainer.groups != null && groupContainer.groups.Count > 0)
            {
                foreach (int group in groupContainer.groups)
                {
                    ShowNewGiftBadge(group);
                }
            }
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

        public void SceneLoading(SceneMeta.Type type)
        {
            // The panel hides whenever any registered scene starts loading.
            Hide();
        }

        public void HandleBackButton()
        {
            Hide();
        }
    }
}
