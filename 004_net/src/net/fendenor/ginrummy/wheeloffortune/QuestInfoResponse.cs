/*
 * Mission description texts from the server, looked up by mission id.
 */
using System;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy.wheeloffortune
{
    [Serializable]
    public class QuestInfoResponse : GinRummyResponse
    {
        public QuestInfo[] missionDetails;

        /// <summary>
        /// Linear search that returns the text of the first non-null entry with a matching id, or
        /// null when the array is missing or nothing matches.
        /// </summary>
        public string GetQuestInfoWithId(int missionId)
        {
            if (missionDetails == null)
            {
                return null;
            }

            var length = missionDetails.Length;
            for (var i = 0; i < length; i++)
            {
                var questInfo = missionDetails[i];
                if (questInfo != null && questInfo.missionId == missionId)
                {
                    return questInfo.text;
                }
            }

            return null;
        }
    }

    [Serializable]
    public class QuestInfo
    {
        public int missionId;
        public string text;
    }
}
