/*
 * Quest event response for the wheel of fortune, where quest position matters: the first three are
 * free-spin quests and the rest are boost-spin quests. The derived properties count completed
 * quests per group, decide whether a spin is allowed from completion or expiry, and measure expiry
 * from the inherited receiveTime plus remainingTime. The properties read WOFEvent without a null
 * check, so they need a parsed event; the helper methods check for null first.
 * GetNotificationQuest filters the quests for one opponent and table and picks one at random.
 */
using System;
using System.Linq;
using net.fendenor.gaminglib.network;
using UnityEngine;

namespace net.fendenor.ginrummy.wheeloffortune
{
    [Serializable]
    public class QuestEventResponse : GinRummyResponse
    {
        /// <summary>
        /// Mission ids whose missionData is parsed as RoomMissionData to read a roomId.
        /// </summary>
        private readonly int[] roomQuests = {203, 303, 503};
        /// <summary>
        /// Mission ids that GetNotificationQuest never offers.
        /// </summary>
        private readonly int[] notShownQuests = {201, 203, 301, 303, 407, 503, 603};
        public QuestEvent WOFEvent;

        public bool ShouldShowWheel
        {
            // Also true for error code 2, not only on success.
            get { return isSuccess() || error_code == 2; }
        }

        public bool IsExpired
        {
            // The event expires remainingTime seconds after receiveTime, measured by the local
            // clock. Example: an event received at t with remainingTime 90 is expired from t plus
            // 90 seconds.
            get { return receiveTime.AddSeconds(WOFEvent.remainingTime) <= DateTime.Now; }
        }

        /// <summary>
        /// A completed event can be spun at once; otherwise a spin needs both expiry and all three
        /// free-spin quests done.
        /// </summary>
        public bool CanSpin
        {
            get
            {
                if (WOFEvent.isCompleted)
                {
                    return true;
                }

                if (IsExpired && FreeSpinEarned)
                {
                    return true;
                }

                return false;
            }
        }

        public int CompleteQuestCount
        {
            get
            {
                if (WOFEvent.quests == null)
                {
                    return 0;
                }

                var length = WOFEvent.quests.Length;
                var count = 0;
                for (var i = 0; i < length; i++)
                {
                    if (WOFEvent.quests[i].isCompleted)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Counts only indices 0 to 2. Example: five quests with 0, 2 and 4 complete give 2 here
        /// and 1 in CompleteBoostSpinQuestCount.
        /// </summary>
        public int CompleteFreeSpinQuestCount
        {
            get
            {
                if (WOFEvent.quests == null)
                {
                    return 0;
                }

                var freeSpinCount = 3;
                var length = WOFEvent.quests.Length;
                var count = 0;
                for (var i = 0; i < freeSpinCount && i < length; i++)
                {
                    if (WOFEvent.quests[i].isCompleted)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Starts at index 3, so it is 0 when there are three or fewer quests.
        /// </summary>
        public int CompleteBoostSpinQuestCount
        {
            get
            {
                if (WOFEvent.quests == null)
                {
                    return 0;
                }

                var freeSpinCount = 3;
                var length = WOFEvent.quests.Length;
                var count = 0;
                for (var i = freeSpinCount; i < length; i++)
                {
                    if (WOFEvent.quests[i].isCompleted)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Needs at least three quests, with each of the first three complete.
        /// </summary>
        public bool FreeSpinEarned
        {
            get
            {
                if (WOFEvent.quests == null)
                {
                    return false;
                }

                var freeSpinCount = 3;
                if (WOFEvent.quests.Length < freeSpinCount)
                {
                    return false;
                }

                var isTrue = true;
                var length = WOFEvent.quests.Length;
                for (var i = 0; i < freeSpinCount && i < length; i++)
                {
                    if (!WOFEvent.quests[i].isCompleted)
                    {
                        isTrue = false;
                    }
                }

                return isTrue;
            }
        }

        /// <summary>
        /// Needs at least six quests, with every quest from index 3 to the end complete.
        /// </summary>
        public bool BoostSpinEarned
        {
            get
            {
                if (WOFEvent.quests == null)
                {
                    return false;
                }

                var freeSpinCount = 3;
                if (WOFEvent.quests.Length < 6)
                {
                    return false;
                }

                var isTrue = true;
                var length = WOFEvent.quests.Length;
                for (var i = freeSpinCount; i < length; i++)
                {
                    if (!WOFEvent.quests[i].isCompleted)
                    {
                        isTrue = false;
                    }
                }

                return isTrue;
            }
        }

        /// <summary>
        /// Parses missionData with Unity's JsonUtility only for room mission ids, and returns at
        /// the first match on roomId.
        /// </summary>
        public bool ContainsQuestWithRoomId(int roomId)
        {
            if (WOFEvent == null || WOFEvent.quests == null || WOFEvent.quests.Length == 0)
            {
                return false;
            }

            var length = WOFEvent.quests.Length;
            for (var i = 0; i < length; i++)
            {
                var quest = WOFEvent.quests[i];
                if (roomQuests.Contains(quest.missionId))
                {
                    var roomMissionData = JsonUtility.FromJson<RoomMissionData>(quest.missionData);
                    if (roomMissionData.roomId == roomId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True as soon as any quest lists the user among its rivals.
        /// </summary>
        public bool DidProgressAgainstUser(long userId)
        {
            if (WOFEvent == null || WOFEvent.quests == null || WOFEvent.quests.Length == 0)
            {
                return false;
            }

            var length = WOFEvent.quests.Length;
            for (var i = 0; i < length; i++)
            {
                var quest = WOFEvent.quests[i];
                if (quest.rivals != null && quest.rivals.Contains(userId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The loop stops at the first quest that does not list the user, which gives true; only
        /// when every quest lists the user is the result false. Example: with three quests and the
        /// user listed in the first two only, the result is true.
        /// </summary>
        public bool CanProgressAgainstUser(long userId)
        {
            if (WOFEvent == null || WOFEvent.quests == null || WOFEvent.quests.Length == 0)
            {
                return false;
            }

            var isTrue = true;
            var length = WOFEvent.quests.Length;
            for (var i = 0; i < length; i++)
            {
                var quest = WOFEvent.quests[i];
                if (quest.rivals == null || !quest.rivals.Contains(userId))
                {
                    isTrue = false;
                    break;
                }
            }

            return !isTrue;
        }

        /// <summary>
        /// Needs a successful response, a live event with no spin made and not yet expired, and the
        /// stored table tutorial key.
        /// </summary>
        public bool ShouldShowWheelPanelButton()
        {
            var result = isSuccess() &&
                   WOFEvent != null && !WOFEvent.isSpinMade && !IsExpired &&
                   PlayerPrefs.HasKey("WheelOfFortuneTableTutorialKey");
            return result;
        }

        /// <summary>
        /// Skips quests that are complete, that already count this opponent as a rival or that have
        /// a hidden id. It also skips 406 unless gameType is 0, 604 when the bet is below
        /// valueToReach, and 605 when the jackpot is below it. Picks one of the rest at random, or
        /// returns null when none remain.
        /// </summary>
        public Quest GetNotificationQuest(long opponentId, int gameType, long gameBet, long jackpot)
        {
            if (WOFEvent == null || WOFEvent.isCompleted || WOFEvent.quests == null)
            {
                // event is not running or completed event
                return null;
            }

            var joinableQuests = new System.Collections.Generic.List<Quest>();

            var length = WOFEvent.quests.Length;
            for (var i = 0; i < length; i++)
            {
                // As a result, quests from index 3 onward are considered only when none of the
                // first three qualified.
                if (i == 3 && joinableQuests.Count > 0)
                {
                    // first three quests are free spin quests, they are joined first when possible
                    break;
                }

                var quest = WOFEvent.quests[i];
                if (quest.isCompleted)
                {
                    continue;
                }

                if (quest.rivals != null && quest.rivals.Contains(opponentId))
                {
                    continue;
                }

                if (notShownQuests.Contains(quest.missionId))
                {
                    continue;
                }

                if (quest.missionId == 406 && gameType != 0)
                {
                    continue;
                }

                if (quest.missionId == 604 && gameBet < quest.valueToReach)
                {
                    continue;
                }

                if (quest.missionId == 605 && jackpot < quest.valueToReach)
                {
                    continue;
                }

                joinableQuests.Add(quest);
            }

            var count = joinableQuests.Count;
            if (count > 0)
            {
                // The int overload excludes its upper bound, so the index stays within 0 to count
                // minus 1.
                var randIndex = UnityEngine.Random.Range(0, count);
                return joinableQuests[randIndex];
            }

            return null;
        }
    }
}
