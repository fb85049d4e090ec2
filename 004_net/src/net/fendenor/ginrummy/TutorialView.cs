/*
 * Passes game and scene events to the tutorial mediator while a tutorial runs. Init stores the
 * mediator, and StartTutorial then builds the notification panel under the TopCanvas object and
 * hands control to the mediator. Each gameplay callback returns at once unless
 * gameModel.isTutorialActive is set, so outside a tutorial they do nothing; the leave button is
 * forwarded in every case. As a scene listener, it links the meld screen to the tutorial when that
 * scene is shown and asks the mediator to reset components when it unloads.
 */
using System;
using DG.Tweening;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.game;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class TutorialView : View, SceneListener
    {
        [Inject] public GameModel gameModel { get; set; }

        public GameScreenView gameScreenView;
        public GameObject tutorialComponents;
        public GameObject deadwoodBubble;
        public GameObject leaveButtonParent;
        public Button leaveButton;
        public Sprite opponentImage;
        public HowToPlayManager HowToPlayManager;
        
        /// <summary>
        /// Assigned at runtime by StartTutorial, so it is kept out of serialization.
        /// </summary>
        [NonSerialized] public TutorialNotificationView tutorialNotificationView;

        private TutorialMediator mediator;
        [HideInInspector] public MeldScreenView meldScreenView;
        
        public void Init(TutorialMediator mediator)
        {
            this.mediator = mediator;
        }

        public void StartTutorial()
        {
            GameObject topCanvas = GameObject.FindWithTag("TopCanvas");
            GameObject tutorialNotification = Instantiate(Resources.Load("TutorialNotificationView")) as GameObject;
            // Passing false keeps the prefab's local layout rather than its world position when it
            // is parented to the canvas.
            tutorialNotification.transform.SetParent(topCanvas.transform,false);
            tutorialNotificationView = tutorialNotification.GetComponent<TutorialNotificationView>();
            // The panel exists before the mediator starts, so the mediator can use
            // tutorialNotificationView from its first step.
            mediator.StartTutorial();
        }
        
        public void CardDealFinished()
        {
            if (!gameModel.isTutorialActive)
            {
                return;
            }
            mediator.CardDealFinished();
        }

        public void PassButtonPressed()
        {
            if (!gameModel.isTutorialActive)
            {
                return;
            }
            mediator.PassButtonPressed();
        }

        public void PickCard(Card card)    // we need an information about which card is picked
        {
            if (!gameModel.isTutorialActive)
            {
                return;
            }
            // Stored before mediator.PickCard is called, so the mediator reads the picked card
            // from the model.
            mediator.gameModel.unthrowable = card;
            mediator.PickCard();
        }

        public void ThrowCard()
        {
            if (!gameModel.isTutorialActive)
            {
                return;
            }
            mediator.ThrowCard();
        }

        public void GroupButtonPressed()
        {
            if (!gameModel.isTutorialActive)
            {
                return;
            }
            mediator.GroupButtonPressed();
        }

        public void RunButtonPressed()
        {
            if (!gameModel.isTutorialActive)
            {
                return;
            }
            mediator.RunButtonPressed();
        }

        public void OpponentPlayFinished()
        {
            if (!gameModel.isTutorialActive)
            {
                return;
            }
            mediator.OpponentPlayFinished();
        }

        public void GinButtonPressed()
        {
            if (!gameModel.isTutorialActive)
            {
                return;
            }
            mediator.GinButtonPressed();
        }

        public void CardLayoffFinished()
        {
            if (!gameModel.isTutorialActive)
            {
                return;
            }
            mediator.CardLayoffFinished();
        }

        public void LeaveButtonPressed()
        {
            // Unlike the other forwarders, this one has no tutorial check.
            mediator.LeaveButtonPressed();
        }

        public void SceneLoading(SceneMeta.Type type)
        {
            
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
            
        }

        public void SceneShown(SceneMeta.Type type)
        {
            if (type.IsMeld() && gameModel.isTutorialActive)
            {
                // Links the meld screen back to this view, then gives it the opponent avatar
                // texture and the user's own profile picture.
                meldScreenView = FindObjectOfType<MeldScreenView>();
                meldScreenView.tutorialView = this;
                meldScreenView.rightPanel.opponentImage.texture = opponentImage.texture;
                mediator.pictureUtil.RequestUserIdProfilePicture(mediator.userModel.user.uid,meldScreenView.rightPanel.playerImage);
            }
        }

        public void SceneUnloading(SceneMeta.Type type)
        {
            if (type.IsMeld() && gameModel.isTutorialActive)
            {
                mediator.ResetComponents();
            }
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
            
        }
        
        public bool HandleBackButton()
        {
            // Returns true only when the tutorial handles the back press; otherwise the caller
            // handles it.
            if (gameModel.isTutorialActive)
            {
                mediator.LeaveButtonPressed();
                return true;
            }
            return false;
        }
        
    }
}
