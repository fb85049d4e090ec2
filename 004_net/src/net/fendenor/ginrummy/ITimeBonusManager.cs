/*
 * Declares a staged time bonus. The countdown starts and stops at DateTimes the caller passes in,
 * and remaining seconds are computed from a supplied now. Each stage index has its own bonus value
 * and wait time.
 */
using System;

namespace net.fendenor.ginrummy
{
    public interface ITimeBonusManager
    {
        void StartCountdown(DateTime now);
        void StopCountdown(DateTime stopTime);
        void ClaimBonus(uint addedChips);
        /// <summary>
        /// remainingTime defaults to uint.MaxValue when omitted.
        /// </summary>
        void SetCurrentTime(uint timeStage, uint remainingTime = uint.MaxValue);
        uint BonusValueForIndex(int index);
        uint BonusTimeForIndex(int index);
        float RemainingSeconds(DateTime now);
        bool AllBonusClaimed();

        int CurrentBonusIndex { get; }
        uint CurrentBonusTime { get; }
        uint CurrentBonusValue { get; }
        bool CanClaimBonus { get; }
    }
}
