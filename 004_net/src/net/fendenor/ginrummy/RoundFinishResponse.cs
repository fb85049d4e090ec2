/*
 * Round-end response that classifies the round by comparing the score type string with three
 * constants, and prepares each hand's data through ProcessRoundFinishResponse.
 */
using System;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class RoundFinishResponse : GinRummyResponse
    {
        /// <summary>
        /// NORMAL is the server's name for a knock, as IsRoundResultTypeKnock shows.
        /// </summary>
        const string roundResultNormal = "NORMAL";
        const string roundResultGin = "GIN";
        const string roundResultUndercut = "UNDERCUT";
        public RoundResult roundResult;
        public int nextRound;

        public bool IsRoundResultTypeGin
        {
            get { return roundResult.scores.scoreType.Equals(roundResultGin); }
        }

        public bool IsRoundResultTypeUndercut
        {
            get { return roundResult.scores.scoreType.Equals(roundResultUndercut); }
        }

        public bool IsRoundResultTypeKnock
        {
            get { return roundResult.scores.scoreType.Equals(roundResultNormal); }
        }

        /// <summary>
        /// Calls ProcessUserHandData on each hand, in array order.
        /// </summary>
        public void ProcessRoundFinishResponse()
        {
            foreach (var hand in roundResult.hands)
            {
                hand.ProcessUserHandData();
            }
        }
    }
}
