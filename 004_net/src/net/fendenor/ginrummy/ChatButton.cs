/*
 * Drives the in-game chat button: a first-use indicator with a looping shine, a countdown for
 * time-limited chat access, and what a press opens. A press runs a chain of checks. Tournament
 * tables get a notification. Private tables, active chat features or an earlier opponent message
 * open ChatView, and ChatUnlockView opens only when locked chat data exists. As a scene listener
 * it refreshes after a scene loads and when a game scene is shown after a chest scene, and it
 * closes both views when a game scene unloads. The chat-unlock and opponent-chat signals are
 * subscribed in Start and removed in OnDestroy.
 */
using System;
using System.Collections;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class ChatButton : View, SceneListener
    {
        /// <summary>
        /// RefreshView only checks that this PlayerPrefs key exists; its value is never read.
        /// </summary>
        private const string chatButtonPressedKey = "ChatButtonPressedKey";

        [SerializeField]
        private ChatView chatView;

        [SerializeField]
        private ChatUnlockView chatUnlockView;

        [SerializeField]
        private GameObject indicator;

        [SerializeField]
        private GameObject shineMask;

        [SerializeField] 
        private GameObject timerBackground;

        [SerializeField]
        private TextMeshProUGUI timerText;
        
        [SerializeField]
        private RectTransform shine;
        
        [SerializeField]
        private RectTransform bubbles;

        /// <summary>
        /// Holds the running shine enumerator so it can be stopped; null means no shine is running.
        /// </summary>
        private IEnumerator shineCoroutine;

        private Countdown countdown;

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public ChatUnlockedSignal chatUnlockedSignal { get; set; }
        
        [Inject]
        public OpponentChatSignal opponentChatSignal { get; set; }

        protected override void Awake()
        {
            base.Awake();
            // SetRemainingTime drives this Countdown for the last day of time-limited chat.
            this.countdown = this.timerText.gameObject.GetComponent<Countdown>();
        }
        
        protected override void Start()
        {
            base.Start();
            chatUnlockedSignal.AddListener(OnChatUnlock);
            opponentChatSignal.AddListener(OnOpponentChat);
            this.GameSceneRegister();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            chatUnlockedSignal.RemoveListener(OnChatUnlock);
            opponentChatSignal.RemoveListener(OnOpponentChat);
            this.GameSceneUnregister();
        }

        public void ChatButtonPressed()
        {
            // The key is written only while the shine is running, which RefreshView starts only
            // when the key is absent; a press after that changes nothing in PlayerPrefs.
            if (this.shineCoroutine != null)
            {
                PlayerPrefs.SetInt(chatButtonPressedKey, 1);
                StopCoroutine(this.shineCoroutine);
                this.shineCoroutine = null;
            }
            indicator.SetActive(false);
            shineMask.SetActive(false);
            // Tournament is checked first, so even private tables or unlocked chat get the
            // notification there.
            if (gameModel.IsTournamentTable)
            {
                ShowNotAvailableInTournament();
            }
            else if (this.gameModel.TableInfo != null && this.gameModel.TableInfo.isPrivate)
            {
                chatView.Toggle();
            }
            else if (this.userModel.features != null && this.userModel.features.chat != null && this.userModel.features.chat.ActiveNow)
            {
                chatView.Toggle();
            }
            else if (this.gameModel.chatMessageReceived)
            {
                chatView.Toggle();
            }
            else if (this.userModel == null || this.userModel.lockedFeatures == null ||
                     this.userModel.lockedFeatures.data == null ||
                     this.userModel.lockedFeatures.data.chat == null ||
                     this.userModel.lockedFeatures.data.chat.Length == 0)
            {
                return;
            }
            else
            {
                chatUnlockView.Toggle();
            }
        }
        
        private void OnChatUnlock()
        {
            // An unlock arriving while the button is hidden in the hierarchy is ignored, so
            // neither the timer nor the view is updated.
            if (!this.gameObject.activeInHierarchy)
            {
                return;
            }

            SetRemainingTime();
            ChatButtonPressed();
        }

        private void SetRemainingTime()
        {
            // The timer shows only for active, non-lifetime chat at non-private tables. With it,
            // the bubbles icon sits at y 59 with size 86×75; without it, at y 50 with size 98×83.
            bool isChatUnlocked = this.userModel != null && this.userModel.features != null && this.userModel.features.chat != null && this.userModel.features.chat.ActiveNow && !this.userModel.features.chat.IsLifetime;
            bool isPrivateTable = this.gameModel != null && gameModel.TableInfo != null && gameModel.TableInfo.isPrivate;

            if (isChatUnlocked && !isPrivateTable)
            {
                this.timerBackground.SetActive(true);
                this.timerText.gameObject.SetActive(true);
                this.bubbles.anchoredPosition = new Vector2(this.bubbles.anchoredPosition.x, 59f);
                this.bubbles.sizeDelta = new Vector2(86f, 75f);
            }
            else
            {
                this.timerBackground.SetActive(false);
                this.timerText.gameObject.SetActive(false);
                this.bubbles.anchoredPosition = new Vector2(this.bubbles.anchoredPosition.x, 50f);
                this.bubbles.sizeDelta = new Vector2(98f, 83f);
                return;
            }

            var remainingTime = this.userModel.features.chat.RemainingTimeSpan;
            // Days round up: 1.2 days gives 2 and shows "Ends in 2 Days", while 0.8 or exactly 1.0
            // gives 1 and switches to the hh:mm:ss countdown.
            var daysLeft = Math.Ceiling(remainingTime.TotalDays);
            if (daysLeft > 1)
            {
                this.timerText.text = String.Format("Ends in {0} Days", daysLeft);
            }
            else
            {
                // When the countdown ends, this restores the no-timer layout. The null and
                // activeSelf checks skip it if the object is gone or the timer is already hidden.
                Action onCountdownEndAction = () =>
                {
                    if (this.timerBackground != null && this.timerBackground.activeSelf)
                    {
                        this.timerBackground.SetActive(false);
                        this.timerText.gameObject.SetActive(false);
                        this.bubbles.anchoredPosition = new Vector2(this.bubbles.anchoredPosition.x, 50f);
                        this.bubbles.sizeDelta = new Vector2(98f, 83f);
                    }
                };

                this.countdown.SetRemainingTime(remainingTime);
                this.countdown.StartCountdown(onCountdownEndAction, "Ends in {0:00}:{1:00}:{2:00}", null);
            }
        }

        private void ShowNotAvailableInTournament()
        {
            Notification notification = new Notification()
            {
                id = Notification.NotificationId.NoChatOnTournament,
                message = "Speech to text (CHAT) feature is not available in tournament matches.",
                timeout = 10
            };
            notificationManager.ShowNotification(notification);
        }

        private void OnOpponentChat(string message)
        {
            // Only the first opponent message auto-opens chat, and only for players with no other
            // chat access: a private table or an active chat feature already lets them chat.
            if (this.gameModel.chatMessageReceived || (gameModel.TableInfo != null && gameModel.TableInfo.isPrivate) || (this.userModel.features != null && this.userModel.features.chat != null && this.userModel.features.chat.ActiveNow))
            {
                return;
            }

            StartCoroutine(DelayedChatViewToggle(2.0f));
            
            // The flag is set before the 2 s delay runs, so more messages in that window start no
            // second coroutine. It also makes later presses open ChatView.
            this.gameModel.chatMessageReceived = true;
        }
        
        private IEnumerator DelayedChatViewToggle(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Falls back to the word "Opponent" when there is no game model or opponent.
            string opponentName = gameModel == null || gameModel.Opponent == null ? "Opponent" : gameModel.Opponent.name;
            string placeholder = string.Format("{0} started chatting with you. If you like, you can reply {0} anytime...", opponentName);
            this.chatView.SetPlaceholder(placeholder);
            chatView.Toggle();
        }
        
        private IEnumerator ShineCoroutine()
        {
            // Sweeps the shine from just past the left edge to just past the right edge in 1 s,
            // then waits 5 s, and repeats until stopped. For example, a width of 100 and a shine
            // of 20 move it from -60 to 60.
            float width = this.gameObject.GetComponent<RectTransform>().sizeDelta.x;
            WaitForSeconds waitSeconds = new WaitForSeconds(5f);
            float duration = 1.0f;
            float initialPos = -width/2 - shine.sizeDelta.x/2;
            float targetPos = width/2 + shine.sizeDelta.x/2;
            while (true)
            {
                float currentDuration = 0.0f;
                shine.anchoredPosition = new Vector2(initialPos, 0);
                while (currentDuration <= duration)
                {
                    currentDuration += Time.deltaTime;
                    float ratio = currentDuration / duration;
                    shine.anchoredPosition = new Vector2(initialPos + (targetPos - initialPos) * ratio, 0);
                    yield return null;
                }
                // The last frame's ratio can exceed 1, so the position is set exactly to the
                // target before the pause.
                shine.anchoredPosition = new Vector2(targetPos, 0);
                yield return waitSeconds;
            }
            
        }

        public void SceneLoading(SceneMeta.Type type)
        {
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
            RefreshView();
        }

        public void SceneShown(SceneMeta.Type type)
        {
            if (type.IsGame() && GinCamera.GetPreviousScene().IsChest())
            {
                RefreshView();
            }
        }

        private void RefreshView()
        {
            // The old shine is stopped first so repeated refreshes never run two sweeps at once.
            if (this.shineCoroutine != null)
            {
                StopCoroutine(this.shineCoroutine);
                this.shineCoroutine = null;
            }

            // && binds tighter than ||, so the private check needs TableInfo but the key and
            // tournament checks stand alone.
            if (PlayerPrefs.HasKey(chatButtonPressedKey) || this.gameModel.IsTournamentTable || this.gameModel.TableInfo != null && this.gameModel.TableInfo.isPrivate)
            {
                this.indicator.SetActive(false);
                this.shineMask.SetActive(false);
            }
            else
            {
                indicator.SetActive(true);
                shineMask.SetActive(true);
                this.shineCoroutine = ShineCoroutine();
                StartCoroutine(this.shineCoroutine);
            }
            
            // The timer layout is recomputed on every refresh, whether or not the indicator shows.
            this.SetRemainingTime();
        }

        public void SceneUnloading(SceneMeta.Type type)
        {
            if (type.IsGame())
            {
                // Both views are closed with 0f when a game scene unloads, so neither carries over
                // into the next scene.
                this.chatUnlockView.Close(0f);
                chatView.Close(0f);
            }
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
        }
    }
}
