/*
 * Applies a new quest event (lucky spin) response. It compares the response with the previously
 * stored one to raise completion notifications and analytics, then restarts the countdown
 * coroutines, stores the response in the game model and asks for quest info when needed. Execute
 * captures the old response before overwriting gameModel.questEventResponse, and the comparison
 * helpers depend on that order. The countdown coroutines are kept in GameModel so the next
 * response can stop them, and they share this command's expirationDate field. Near the end of the
 * event they dispatch a new quest event request if a free spin is earned but not yet used.
 */
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using net.fendenor.gaminglib.util;
using strange.extensions.command.impl;
using System.Collections;
using System;
using Wellezo.GinRummyPlus.Analytics;
using UnityEngine;

namespace net.fendenor.ginrummy.wheeloffortune
{
	public class QuestEventResponseCommand : Command
	{
        /// <summary>
        /// Previous response from the game model, captured at the start of Execute; null on the
        /// first response.
        /// </summary>
        QuestEventResponse oldResponse;

        /// <summary>
        /// Absolute local end time of the event, set in CheckEventCountdown and read by both
        /// countdown coroutines.
        /// </summary>
        DateTime expirationDate;
        
        [Inject]
        public QuestEventResponse newResponse { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public QuestEventCompleteSignal questEventCompleteSignal { get; set; }

        [Inject]
        public QuestEventSignal questEventSignal { get; set; }

        [Inject]
        public QuestEventHourlySignal questEventHourlySignal { get; set; }

        [Inject]
        public ShowQuestEventNotificationSignal showQuestEventNotificationSignal { get; set; }

        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public LobbyModel lobbyModel { get; set; }

        [Inject]
        public QuestEventRequestSignal questEventRequestSignal { get; set; }

        [Inject]
        public QuestInfoRequestSignal questInfoRequestSignal { get; set; }

	    [Inject]
	    public TournamentModel TournamentModel { get; set; }
	    
	    [Inject]
        public QuestEventAnalytics questEventAnalytics { get; set; }

        public override void Execute()
		{
		    // Has to be read before the assignment below replaces the stored response.
		    oldResponse = gameModel.questEventResponse;
		    PresentNotificationForCompletedNotifications();
		    
		    CheckEventCountdown();

		    lobbyModel.didReceiveQuestEventResponse = true;
		    
			gameModel.questEventResponse = newResponse;
		    // An active, unexpired event deletes the stored per-user expire display key.
		    if (newResponse.WOFEvent != null && !newResponse.IsExpired)
		    {
                PlayerPrefs.DeleteKey(GinRummyConstants.GetWheelOfFortuneExpireDisplayKey(userModel.UserId));
            }
		    // Dispatched only after the model holds the new response.
		    questEventSignal.Dispatch();
		    CheckEventIsSeenForFirstTime();
		    
		    GetQuestInfo();
		    
		    questEventAnalytics.SendQuestEvents();
		    CheckCompletedQuests();
		}

	    void CheckCompletedQuests()
	    {
	        // Needs two successful responses, so the first response after launch sends no
	        // completion events.
	        if (oldResponse == null || !oldResponse.isSuccess() || !newResponse.isSuccess())
	        {
	            return;
	        }

	        int currentQuestCount = newResponse.WOFEvent.quests.Length;
	        int oldQuestCount = oldResponse.WOFEvent.quests.Length;

	        // Quests are matched by index up to the shorter list. For example, 5 old and 6 new
	        // quests compare indices 0 to 4 only, so the sixth quest is not reported even if it
	        // arrives completed.
	        for (int i = 0; i < currentQuestCount && i < oldQuestCount; i++)
	        {
	            var newQuest = newResponse.WOFEvent.quests[i];
	            var oldQuest = oldResponse.WOFEvent.quests[i];
	            
                if (!oldQuest.isCompleted && newQuest.isCompleted)
                {
                    questEventAnalytics.SendQuestCompleteEvent(newQuest);
                }
	        }
	    }

	    void PresentNotificationForCompletedNotifications()
	    {
            if (oldResponse == null || !oldResponse.isSuccess() || !newResponse.isSuccess())
            {
                return;
            }

            int oldCompleteQuestCount = oldResponse.CompleteQuestCount;
            int newCompleteQuestCount = newResponse.CompleteQuestCount;
 
            // A rise in the completed quest count fires the completion signal: 2 to 3 does, 3 to 3
            // does not.
            bool isQuestCompleteSignalDispatched = newCompleteQuestCount > oldCompleteQuestCount;
            if (isQuestCompleteSignalDispatched)
            {
                questEventCompleteSignal.Dispatch();
            }

            string message = null;

            // Only one message is shown, chosen in this priority: whole event completed, free spin
            // earned, booster wheel earned, then a single challenge completed.
            if (!oldResponse.WOFEvent.isCompleted && newResponse.WOFEvent.isCompleted)
            {
                message = "Such a remarkable Skill!\nYou have completed all challenges in Lucky Spin Event.\n" +
                          "Your reward wheel is ready at the lobby, when you feel lucky.";
            }
            else if (!oldResponse.FreeSpinEarned && newResponse.FreeSpinEarned)
            {
                message = string.Format("Congratulation!\nYou have completed all challenges for {0}\n" +
                                        "Keep playing to complete others & get amazing rewards!", "Free Spin");
            }
            else if (!oldResponse.BoostSpinEarned && newResponse.BoostSpinEarned)
            {
                message = string.Format("Congratulation!\nYou have completed all challenges for {0}\n" +
                                        "Keep playing to complete others & get amazing rewards!", "Booster Wheel");
            }
            else if (isQuestCompleteSignalDispatched)
            {
                message = "Congratulation! You have completed a challenge.\n" + 
                          "Keep playing to complete others & get amazing rewards!";
            }

            if (message != null)
            {
                showQuestEventNotificationSignal.Dispatch(message);
            }

            // Part completion analytics are sent independently of the message choice, so both the
            // free spin and the boost event can go out for one response.
            if (!oldResponse.FreeSpinEarned && newResponse.FreeSpinEarned) 
            {
                questEventAnalytics.SendPartCompleteEvent(false);    
            }

            if(!oldResponse.BoostSpinEarned && newResponse.BoostSpinEarned)
            {
                questEventAnalytics.SendPartCompleteEvent(true);
            }
	    }

        void CheckEventCountdown()
        {
            if (!newResponse.isSuccess())
            {
                return;
            }

            // Countdowns from an earlier response are stopped even when the new event has expired,
            // so no earlier timer keeps running.
            if (gameModel.questEventCountdown != null)
            {
                coroutineRunner.stopCoroutine(gameModel.questEventCountdown);
            }
            if (gameModel.questEventLastHourCountdown != null)
            {
                coroutineRunner.stopCoroutine(gameModel.questEventLastHourCountdown);
            }

            if (newResponse.IsExpired)
            {
                return;
            }
            
            // Remaining time is counted from when the response was received. For example, received
            // at 12:00:00 with 5400 seconds left gives an end of 13:30:00.
            expirationDate = newResponse.receiveTime.AddSeconds((double) newResponse.WOFEvent.remainingTime);
            
            gameModel.questEventCountdown = QuestEventCountdown();
            coroutineRunner.startCoroutine(gameModel.questEventCountdown);

            // The last-hour coroutine starts only when more than an hour remains; with less, the
            // one-hour mark has already passed.
            if (newResponse.WOFEvent.remainingTime > 3600)
            {
                gameModel.questEventLastHourCountdown = QuestEventLastHourCountdown();
                coroutineRunner.startCoroutine(gameModel.questEventLastHourCountdown);
            }
        }

        IEnumerator QuestEventCountdown()
        {
            WaitForSeconds oneSecWait = new WaitForSeconds(1);

            double remainingSeconds = (expirationDate - DateTime.Now).TotalSeconds;

            while (remainingSeconds > 0)
            {
                yield return oneSecWait;
                
                remainingSeconds = (expirationDate - DateTime.Now).TotalSeconds;
                // Between one hour and one day left, this fires within a second after each whole
                // hour mark. For example, 7200.4 % 3600 = 0.4 dispatches the signal, but 7201.2
                // gives 1.2 and does not.
                if (remainingSeconds <= 86401 && remainingSeconds >= 3599 && Math.Abs(remainingSeconds % 3600) < 1)
                {
                    questEventHourlySignal.Dispatch();
                }

                // About 30 seconds before the end, asks again for the event if a free spin is
                // still unused.
                if (remainingSeconds >= 30 && remainingSeconds < 31)
                {
                    GetRealRewards();
                }
            }

            // The finished notification is skipped when the end was noticed more than 10 seconds
            // late.
            if (remainingSeconds > -10)
            {
                notificationManager.ShowNotification("There's nothing more thrilling than complete all Lucky Spin Event Challenges & Spinning it for amazing rewards.\n" +
                                                     "The Event is now finished, and Big wins await you!", 10, Notification.NotificationId.QuestEventFinished);
            }

            // Cleared before the final reward check, so the model no longer holds a finished
            // coroutine.
            gameModel.questEventCountdown = null;
            GetRealRewards();
        }
        
        IEnumerator QuestEventLastHourCountdown()
        {
            WaitForSeconds oneSecWait = new WaitForSeconds(1);

            double remainingSeconds = (expirationDate - DateTime.Now).TotalSeconds;

            while (remainingSeconds > 3600)
            {
                yield return oneSecWait;
                
                remainingSeconds = (expirationDate - DateTime.Now).TotalSeconds;
            }

            // Notifies only when the loop exits within 10 seconds after the one-hour mark: 3599 s
            // notifies, 3500 s does not.
            if (remainingSeconds > 3590)
            {
                notificationManager.ShowNotification("There's nothing more advantageous than completing all event challenges! Hurry Up...Last 60 minutes for a Spin to be a millionaire!", Notification.defaultTimeout,
                    Notification.NotificationId.QuestEventFinished);
            }

            gameModel.questEventLastHourCountdown = null;
        }
        
        void CheckEventIsSeenForFirstTime()
        {
            if (!newResponse.isSuccess())
            {
                return;
            }
            
            // Stores the event id whenever it differs from the saved one; 0 is returned when
            // nothing is saved yet.
            int eventId = PlayerPrefs.GetInt("WheelOfFortuneEventIdKey", 0);

            if (eventId != newResponse.WOFEvent.eventId)
            {
                PlayerPrefs.SetInt("WheelOfFortuneEventIdKey", newResponse.WOFEvent.eventId);
            }
        }

        void GetRealRewards()
        {
            // Reads the model rather than newResponse, so the check uses whichever response is
            // stored when the coroutine reaches this point.
            QuestEventResponse questEventResponse = gameModel.questEventResponse;
            if (questEventResponse == null)
            {
                return;
            }

            // Requests only for a successful response with a free spin earned, the event not
            // completed and no spin made yet.
            if (!questEventResponse.isSuccess() || questEventResponse.WOFEvent.isCompleted || 
                questEventResponse.WOFEvent.isSpinMade || !questEventResponse.FreeSpinEarned)
            {
                return;
            }

            questEventRequestSignal.Dispatch();
        }

	    void GetQuestInfo()
	    {
            // Quest info is requested only while none is stored, and only for an event that has
            // quests.
            if (gameModel.questInfoResponse != null || newResponse.WOFEvent == null || newResponse.WOFEvent.quests == null)
            {
                return;
            }
            
            questInfoRequestSignal.Dispatch();
	    }
	}
}
