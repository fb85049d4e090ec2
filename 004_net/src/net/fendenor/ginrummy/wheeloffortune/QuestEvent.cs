/*
 * Defines serializable data classes for a quest event, shaped for Unity's JsonUtility, which maps
 * public fields by name. A QuestEvent holds an array of Quest entries, and each Quest turns its
 * raw mission text into display text, parsing its missionData string as JSON into CardMissionData
 * for one mission id.
 */
using System;
using UnityEngine;
using net.fendenor.ginrummy.util;
using Random = UnityEngine.Random;

namespace net.fendenor.ginrummy.wheeloffortune
{
    [Serializable]
    public class Quest
    {
        private const string boosterKey = "BOOSTER";

        public string bonusType;

        public int id;

        public bool isCompleted;

        public string missionData;

        public int missionId;

        public string missionText;

        public int questOrder;

        public long[] rivals;

        public long value;

        public long valueToReach;

        /// <summary>
        /// This is a case-sensitive exact match against "BOOSTER", and a null or empty bonusType
        /// returns false without calling Equals.
        /// </summary>
        public bool IsBooster
        {
            get
            {
                return !string.IsNullOrEmpty(bonusType) && bonusType.Equals(boosterKey);
            }
        }

        public string GetFormattedMissionText()
        {
            if (missionId == 402 || missionId == 403 || missionId == 405 || missionId == 406 || missionId == 502 ||
                missionId == 604 || missionId == 605) return missionText;

            // For these ids the number found in the text is replaced by the amount still needed:
            // valueToReach 5000 and value 1200 put the chip-formatted 3800, with a comma
            // separator, in its place.
            if (missionId == 101 || missionId == 103
                                 || missionId == 202
                                 || missionId == 302
                                 || missionId == 401
                                 || missionId == 501
                                 || missionId == 601
                                 || missionId == 602)
            {
                var numberInString = NumberUtil.ExtractNumber(missionText);

                // String.Replace swaps every occurrence of the extracted number, not only the
                // first.
                return missionText.Replace(numberInString,
                    gaminglib.util.TextUtil.GetFormattedChipString(
                        valueToReach - value, ",", false, true, true, false));
            }

            if (missionId == 102)
            {
                var cardMissionData = JsonUtility.FromJson<CardMissionData>(missionData);

                var cardsToKnock = new System.Collections.Generic.List<string>();

                // Each suit whose flag is false adds its sprite tag, so spades and clubs false
                // gives <sprite=1>, <sprite=2>, and all four true leaves the list empty and
                // returns the raw text.
                if (!cardMissionData.spades)
                    cardsToKnock.Add("<sprite=1>");

                if (!cardMissionData.hearts)
                    cardsToKnock.Add("<sprite=0>");

                if (!cardMissionData.clubs)
                    cardsToKnock.Add("<sprite=2>");

                if (!cardMissionData.diamonds)
                    cardsToKnock.Add("<sprite=3>");

                if (cardsToKnock.Count == 0) return missionText;

                // Unity's integer Random.Range excludes its max, so this gives 0 to Count-1, and
                // repeated calls may show different suits.
                int randVal = Random.Range(0, cardsToKnock.Count);

                var cardToKnock = cardsToKnock[randVal];

                return $"{"Knock with"} {cardToKnock}";
            }

            return missionText;
        }
    }

    [Serializable]
    public class RoomMissionData
    {
        public int roomId;
    }

    [Serializable]
    public class CardMissionData
    {
        public bool spades;
        public bool hearts;
        public bool clubs;
        public bool diamonds;
    }

    [Serializable]
    public class LeaderboardMissionData
    {
        public long currentRank;

        public long timeLeftSeconds;

        public bool in1000;

        public bool in500;

        public bool in100;

        public bool in50;

        public bool achievementCount;
    }

    [Serializable]
    public class QuestEvent
    {
        public int eventId;

        public string[] boosterValues;

        public long remainingTime;

        public bool isCompleted;

        public bool isSpinMade;

        public bool fk;

        public Quest[] quests;

        public long[] spinnerValues;
    }
}
