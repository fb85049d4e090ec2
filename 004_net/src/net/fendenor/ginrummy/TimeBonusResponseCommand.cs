/*
 * Handles the server's reply to a time-bonus claim. A successful reply that added chips is
 * credited through the time-bonus manager, and the reply is passed on through the time-bonus
 * signal in every case.
 */
using net.fendenor.ginrummy.signals;

using strange.extensions.command.impl;

using System;

namespace net.fendenor.ginrummy
{
    public class TimeBonusResponseCommand : Command
    {
        #region Inject
        [Inject]
        public TimeBonusResponse timeBonusResponse { get; set; }

        [Inject]
        public TimeBonusSignal timeBonusSignal { get; set; }

        [Inject]
        public ITimeBonusManager timeBonusManager { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }
        #endregion

        #region implemented abstract members of Command

        public override void Execute()
        {
            if (timeBonusResponse.isSuccess() && timeBonusResponse.addedChips > 0)
            {
                timeBonusManager.ClaimBonus(timeBonusResponse.addedChips);
                // The next countdown is restarted from now only while a game is in progress;
                // otherwise it is not restarted here.
                if (gameModel.IsGameInProgress())
                {
                    timeBonusManager.StartCountdown(DateTime.Now);
                }
            }
            timeBonusSignal.Dispatch(timeBonusResponse);
        }
        #endregion
    }
}
