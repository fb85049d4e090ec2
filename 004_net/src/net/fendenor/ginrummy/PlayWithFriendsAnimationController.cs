/*
 * Plays a lobby walkthrough for the play-with-friends carousel item. It dims the screen and lays a
 * bottom text, the carousel item and a notification prefab chosen by type over a separate canvas.
 * It then scrolls the carousel to that item and runs a timed chain of steps. The first run clears
 * a PlayerPrefs flag that AnimationNeverPlayed reads back. Reset undoes these changes and destroys
 * the created objects. Initialize must run first, since both PlayAnimation and Reset go through
 * the lobby view it stores.
 */
using UnityEngine;
using System;
using System.Collections;
using strange.extensions.mediation.impl;
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy
{
    public class PlayWithFriendsAnimationController : View
    {
        public const string PLAY_WITH_FRIENDS_ANIMATION_KEY = "PWFNNEverPlayed";

        [Inject]
        public IAudioManager audioManager { get; set; }

		[Inject]
		public LobbyModel lobbyModel { get; set; }

        [SerializeField]
        private GameObject background;

        [SerializeField]
        private Canvas canvas;

        private GameObject notification;
        private GameObject bottomText;
        private LobbyScreenView lobbyScreenView;
        private bool animationNeverPlayed;

        public bool AnimationNeverPlayed
        {
            get
            {
                return animationNeverPlayed;
            }
        }

        public void Initialize(LobbyScreenView view)
        {
            lobbyScreenView = view;
            // A missing key counts as never played, so a fresh install reports true.
            animationNeverPlayed = PlayerPrefsUtil.GetBool(PLAY_WITH_FRIENDS_ANIMATION_KEY, true);
        }

        public void PlayWithFriendsAnimation()
        {
            PlayAnimation(PlayWithFriendsNotificationView.Type.Default);
        }

        public void PlayKnockAnimation()
        {
            PlayAnimation(PlayWithFriendsNotificationView.Type.Knock);
        }

        public void PlayChestRewardAnimation()
        {
            PlayAnimation(PlayWithFriendsNotificationView.Type.ChestReward);
        }

        public void PlayQuestEventRewardAnimation()
        {
            PlayAnimation(PlayWithFriendsNotificationView.Type.QuestEventReward);
        }

        private void PlayAnimation(PlayWithFriendsNotificationView.Type viewType)
        {
            string viewName;
            switch (viewType)
            {
                case PlayWithFriendsNotificationView.Type.Default: viewName = "PlayWithFriendsNotificationView"; break;
                case PlayWithFriendsNotificationView.Type.Knock: viewName = "PlayWithFriendsKnockNotificationView"; break;
                case PlayWithFriendsNotificationView.Type.QuestEventReward: viewName = "PlayWithFriendsQuestEventRewardNotificationView"; break;
                // Chest rewards reuse the quest event reward prefab.
                case PlayWithFriendsNotificationView.Type.ChestReward: viewName = "PlayWithFriendsQuestEventRewardNotificationView"; break;
                default: viewName = "PlayWithFriendsNotificationView"; break;
            }

            // Half-black and a raycast target, the background blocks clicks on the lobby beneath
            // while the walkthrough runs.
            background.GetComponent<UnityEngine.UI.Image>().color = new Color(0f, 0f, 0f, 0.5f);
            background.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
            background.SetActive(true);

            // The flag is saved when the walkthrough starts, so an interrupted run still counts as
            // played.
            animationNeverPlayed = false;
            PlayerPrefsUtil.SetBool(PLAY_WITH_FRIENDS_ANIMATION_KEY, animationNeverPlayed);
			lobbyModel.IsPrivateTableAnimationActive = true;

            // Each SetParent below appends as the last sibling, so the notification draws over the
            // carousel item, which draws over the bottom text.
            bottomText = (GameObject)Instantiate(Resources.Load("PlayWithFriendsBottomText"));
            bottomText.transform.SetParent(canvas.transform, false);

            SetPlayWithFriendsParent(canvas.gameObject);

            notification = (GameObject)Instantiate(Resources.Load(viewName));
            PlayWithFriendsNotificationView playWithFriendsView = notification.GetComponent<PlayWithFriendsNotificationView>();
            notification.transform.SetParent(canvas.transform, false);
			lobbyScreenView.GetChestView ().Disable ();

            var carousel = lobbyScreenView.carousel;
            carousel.playWithFriends.SuppressButtonPop();
            carousel.controller.GoTo("PlayWithFriends", true);

            // The steps are listed in order: a one-second wait, the title slide, and the
            // notification's own present chain. Then come a sound, the bottom text rising 150
            // units over half a second with ease in-out, and a pulsing button.
            CoroutineChain chain = CoroutineChain.StartChain(StartCoroutine) + 1.0f
                + (() => carousel.playWithFriends.SlideTitle())
                + playWithFriendsView.Present()
                + PlayBottomTextAppearSound()
                + ViewUtil.MoveCoroutine(bottomText.gameObject, new Vector3(0f, 150f, 0f), 0.5f, false, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f))
                + carousel.playWithFriends.PulsateButton();
            chain.Start();
        }

        /// <summary>
        /// A single-frame coroutine lets the sound sit as a step in the chain.
        /// </summary>
        private IEnumerator PlayBottomTextAppearSound()
        {
            audioManager.PlaySfx("PWF buttom text appear", true);
            yield return null;
        }

        public void Reset()
        {
            lobbyModel.IsPrivateTableAnimationActive = false;
			lobbyScreenView.GetChestView ().Enable ();
            background.SetActive(false);
            // Puts the carousel item back under the carousel controller it was moved away from.
            SetPlayWithFriendsParent(lobbyScreenView.carousel.controller.gameObject);
            lobbyScreenView.carousel.playWithFriends.Reset();
            // The chain was started through this behaviour's StartCoroutine, so this stops any
            // walkthrough still running.
            StopAllCoroutines();

            // These checks cover a Reset called before any walkthrough has created these objects.
            if (notification != null)
            {
                Destroy(notification);
            }

            if (bottomText != null)
            {
                Destroy(bottomText);
            }

        }

        private void SetPlayWithFriendsParent(GameObject go)
        {
            lobbyScreenView.carousel.playWithFriends.transform.SetParent(go.transform, false);
        }
    }
}
