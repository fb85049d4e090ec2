/*
 * Shows a sliding panel that lists tournament friends in an EnhancedScroller and refills it
 * whenever TournamentFriendSignal fires. Show can dispatch a friend request. OnFriendsReceived
 * then copies TournamentModel.Friends into the shared friends array, which the scroller delegate
 * methods index when building cells. After a session with 0 to 11 wins, only friends with at least
 * as many wins are listed, with the player appended last. The list then jumps toward its end and
 * tweens back to the start behind a mask. Each cell's profile image is renamed to the uid it shows
 * so the same picture is not loaded twice.
 */
using System;
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using strange.extensions.mediation.impl;
using net.fendenor.ginrummy.tournament;
using net.fendenor.ginrummy.util;
using UnityEngine.UI;
using System.Linq;
using net.fendenor.ginrummy.signals;
using TMPro;
using net.fendenor.gaminglib.logger;
using Fabric.Crashlytics;
using DG.Tweening;

namespace net.fendenor.ginrummy {
    /// <summary>
    /// Acts as its own scroller delegate, so friends must be assigned before any ReloadData call;
    /// GetNumberOfCells and GetCellView read it directly.
    /// </summary>
    public class TournamentFriendScroller : View, IEnhancedScrollerDelegate {
        [SerializeField] private EnhancedScroller friendScroller;
        [SerializeField] private TournamentFriendCell friendCellPrefab;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private RectTransform selfTransform;
        [SerializeField] private TextMeshProUGUI noFriendsText;

        [Inject] public PictureUtil PictureUtil { get; set; }
        [Inject] public TournamentModel TournamentModel { get; set; }
        [Inject] public TournamentFriendRequestSignal TournamentFriendRequestSignal { get; set; }
        [Inject] public TournamentFriendSignal TournamentFriendSignal { get; set; }
        [Inject] public IPeakLogger PeakLogger { get; set; }
        [Inject] public UserModel UserModel { get; set; }
        [Inject] public TournamentShowMask TournamentShowMask { get; set; }
        [Inject] public TournamentHideMask TournamentHideMask { get; set; }

        
        /// <summary>
        /// Duration in seconds of both the slide-in and slide-out tweens.
        /// </summary>
        private const float ToggleAnimationSpeed = 0.4f;
        public bool IsOpen { get; private set; }

        /// <summary>
        /// Holds either TournamentModel.Friends or, after a loss, the filtered friends plus the
        /// player; it stays null until the first response, and GetNumberOfCells reports zero cells
        /// while it is null.
        /// </summary>
        private TournamentFriend[] friends;

        /// <summary>
        /// Profile images first fade to black at 0.4 alpha while the picture is swapped, then back
        /// to white at full alpha, which leaves the sprite untinted.
        /// </summary>
        private readonly Color profileFadeOut = new Color(0, 0, 0, 0.4f);
        private readonly Color profileFadeIn = new Color(1, 1, 1, 1);

        public void Toggle() {
            if (IsOpen) {
                Hide();
            }
            else {
                Show();
            }
        }

        /// <summary>
        /// Subscribing after injection guarantees TournamentFriendSignal is set; Unsubscribe checks
        /// for null because OnDestroy can run on a view that was never injected.
        /// </summary>
        [PostConstruct]
        public void PostConstruct() {
            Subscribe();
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            Unsubscribe();
        }

        private void Subscribe() {
            TournamentFriendSignal.AddListener(OnFriendsReceived);
        }

        private void Unsubscribe() {
            if (TournamentFriendSignal != null)
                TournamentFriendSignal.RemoveListener(OnFriendsReceived);
        }

        void OnFriendsReceived() {
            friends = TournamentModel.Friends;

            // A null model value is logged and reported, but nothing is reloaded, so the scroller
            // keeps showing its previous cells until the next reload.
            if (friends == null) {
                PeakLogger.E("Received friends data is null. Should never happen.");
                Crashlytics.RecordCustomException("FriendScroller Exception", "Failed to receive friends from server.",
                    StackTraceUtility.ExtractStackTrace());
                return;
            }

            // A count of -1 means there is no previous session to react to, and
            // ShowHigherWinFriends writes -1 back once handled; a count of 5 takes the loss path,
            // while -1 or 12 take the normal path.
            bool didPlayerLost = TournamentModel.PreviousSessionWinCount > -1 &&
                                 TournamentModel.PreviousSessionWinCount < 12;
            if (didPlayerLost) {
                ShowHigherWinFriends();
            }
            else {
                // Normal path: shows the empty-list text for zero friends, otherwise hides it and
                // reloads every friend.
                if (friends.Length == 0) {
                    noFriendsText.gameObject.SetActive(true);
                    PeakLogger.I("User has no friends.");
                }
                else {
                    noFriendsText.gameObject.SetActive(false);
                    ReloadData();
                }
            }
        }

        public void RequestFriends() {
            TournamentFriendRequestSignal.Dispatch();
        }

        private void ShowHigherWinFriends() {
            TournamentFriend[] higherWinFriends = GetHigherWinFriends();

            // While the player's tournament is active nothing is shown or reloaded, and
            // PreviousSessionWinCount keeps its value.
            if (TournamentModel.IsPlayerTournamentActive) {
                return;
            }
            
            if (higherWinFriends != null && higherWinFriends.Length > 0) {
                TournamentShowMask.Dispatch();
                // Makes one slot more than the filtered friends so the player can be placed last,
                // below everyone with an equal or higher count; for example, 3 matches give an
                // array of 4.
                TournamentFriend[] tmpFriends = new TournamentFriend[higherWinFriends.Length + 1];
                try {
                    Array.Copy(higherWinFriends, tmpFriends, higherWinFriends.Length);
                }
                catch (Exception e) {
                    TournamentHideMask.Dispatch();
                    PeakLogger.E("Failed to copy friends data to auto show friends after loss.");
                    Crashlytics.RecordCustomException("FriendScroller Exception", "Failed to copy friends data to auto show friends after loss.", e.StackTrace);
                    return;
                }
                tmpFriends[higherWinFriends.Length] = TournamentFriend.GetPlayerAsTournamentFriend(UserModel.user, TournamentModel.PreviousSessionWinCount);
                friends = tmpFriends;
                // Opens the panel without dispatching another friend request, then reloads and
                // jumps to data index 0.
                Show(false);
                ReloadData(0);

                ScrollRect scrollRect = friendScroller.GetComponent<ScrollRect>();
                if (scrollRect == null) return;

                RectTransform scrollRectContent = scrollRect.content;
                if (scrollRectContent == null) return;

                // Unrestricted movement lets the content sit outside its bounds during the tween
                // without elastic pull-back; the OnComplete callback restores Elastic.
                scrollRect.movementType = ScrollRect.MovementType.Unrestricted;

                // Offsets the content by the scroll position of index tmpFriends.Length, one past
                // the last entry, so the view starts at the end of the list where the player sits.
                scrollRectContent.anchoredPosition = new Vector3(scrollRectContent.anchoredPosition.x
                                                                 - friendScroller.GetScrollPositionForDataIndex(tmpFriends.Length, EnhancedScroller.CellViewPositionEnum.Before)
                                                                 + 110,
                                                             scrollRectContent.anchoredPosition.y);
                
                // Waits 2 seconds, then moves the content back to zero over 2 seconds with an
                // InBack ease, and removes the mask only when that move finishes.
                DOTween.To(() => scrollRectContent.anchoredPosition, x => scrollRectContent.anchoredPosition = x, Vector2.zero, 2f)
                       .SetDelay(2f)
                       .SetEase(Ease.InBack)
                       .OnComplete(() => {
                           scrollRect.movementType = ScrollRect.MovementType.Elastic;
                           TournamentHideMask.Dispatch();
                       });
            }
            else {
                noFriendsText.gameObject.SetActive(friends.Length == 0);
                ReloadData();
            }
            
            // Resetting to -1 makes later friend responses take the normal path in
            // OnFriendsReceived.
            TournamentModel.PreviousSessionWinCount = -1;
        }

        private TournamentFriend[] GetHigherWinFriends() {
            int myWinCount = TournamentModel.PreviousSessionWinCount;
            
            // Uses >= so friends tied with the player's count are kept.
            return friends == null
                       ? null
                       : friends.Where(t => t.currentWinsCount >= myWinCount).ToArray();
        }

        /// <summary>
        /// Reloads with scroll position factor 0; a jumpTo of -1 (the default) skips the jump, and
        /// any index of 0 or more jumps there instantly.
        /// </summary>
        private void ReloadData(int jumpTo = -1) {
            if (friendScroller.Delegate == null) {
                friendScroller.Delegate = this;
            }

            friendScroller.ReloadData(0f);

            if (jumpTo > -1) {
                friendScroller.JumpToDataIndex(jumpTo, tweenTime:0f);
            }
        }

        public void Show(bool requestFriends = true) {
            if (requestFriends) {
                RequestFriends();
            }

            IsOpen = true;
            canvasGroup.alpha = 1f;
            // Killing the running slide lets Show and Hide interrupt each other without two tweens
            // competing for the same position.
            selfTransform.DOKill();
            selfTransform.DOAnchorPosY(0, ToggleAnimationSpeed).SetEase(Ease.OutCubic);
        }

        /// <summary>
        /// Slides up to y 350 and hides the panel through alpha only after the slide ends, whereas
        /// Show makes it visible at once.
        /// </summary>
        public void Hide() {
            IsOpen = false;
            selfTransform.DOKill();
            selfTransform.DOAnchorPosY(350, ToggleAnimationSpeed)
                         .OnComplete(() => { canvasGroup.alpha = 0f; });
        }

        public int GetNumberOfCells(EnhancedScroller scroller) {
            return friends == null ? 0 : friends.Length;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
            // Every row uses the same fixed size of 170.
            return 170;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            // The cell is taken from the scroller's recycle pool; the row whose uid matches the
            // logged-in user is drawn with SetAsPlayer, and every other row gets its data index.
            TournamentFriendCell cell = scroller.GetCellView(friendCellPrefab) as TournamentFriendCell;

            if(UserModel.user.uid.Equals(friends[dataIndex].info.uid)) {
                cell.SetAsPlayer(friends[dataIndex]);
            } else {
                cell.SetData(friends[dataIndex], dataIndex);
            }

            RequestProfilePicture(friends[dataIndex], cell);

            return cell;
        }

        public void RequestProfilePicture(TournamentFriend model, TournamentFriendCell view) {
            // Completing any running fade first also runs its OnComplete, so the object name is
            // already set to the previous uid before the comparison below.
            view.cellProfileImage.DOComplete();
            // A recycled cell that already shows this uid keeps its picture and skips the fade.
            if (view.cellProfileImage.gameObject.name == model.info.uid.ToString()) {
                return;
            }

            view.cellProfileImage.DOColor(profileFadeOut, 0.15f).OnComplete(() => {
                PictureUtil.ResetProfilePicture(view.cellProfileImage);
                PictureUtil.RequestUserIdProfilePicture(model.info.uid, view.cellProfileImage, false);
                view.cellProfileImage.gameObject.name = model.info.uid.ToString();
                view.cellProfileImage.DOColor(profileFadeIn, 0.45f);
            });
        }
        
        /// <summary>
        /// Hides the panel at once, with alpha 0 and a zero-length move to y 350, so it starts
        /// closed until Show is called.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            canvasGroup.alpha = 0;
            selfTransform.DOAnchorPosY(350, 0f);
            friendScroller.Delegate = this;
        }
    }
}
