/*
 * Turn-change payload with turn info and deck, with helpers that test the turn id.
 */
using System;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class TurnChangeResponse : GinRummyResponse
    {
        public TurnInfo turnInfo;
        public DeckModel desktop;

        public bool isFirstTurn()
        {
            return isTurnIdEqualTo(1);
        }

        public bool isSecondTurn()
        {
            return isTurnIdEqualTo(2);
        }

        /// <summary>
        /// Returns false when turnInfo is missing, so neither helper reports true without turn
        /// data.
        /// </summary>
        private bool isTurnIdEqualTo(int turnId)
        {
            if (turnInfo != null)
            {
                return turnInfo.turnId == turnId;
            }

            return false;
        }
    }
}
