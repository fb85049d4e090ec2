/*
 * Holds a claimed tournament gift together with the durations and delays for animating its counter
 * and profile amounts. Every value is fixed at construction and read through getters. HasChips
 * reads Gift.chips, so it needs a non-null gift.
 */
namespace net.fendenor.ginrummy.tournament
{
    public class TournamentRewardModel
    {
		public TournamentClaimedGift Gift { get; private set; }
		public float CounterAmountChangeDuration { get; private set; }
        public float ProfileAmountChangeDuration { get; private set; }
        public float DelayAfterCounterAmountChange { get; private set; }
        public float DelayAfterProfileAmountChange { get; private set; }
        /// <summary>
        /// True only for a positive chip count; a count of zero or below gives false.
        /// </summary>
        public bool HasChips { get { return Gift.chips > 0; } }

        public TournamentRewardModel(TournamentClaimedGift gift,
                                     float counterAmountChangeDuration,
                                     float profileAmountChangeDuration,
                                     float delayAfterCounterAmountChange,
                                     float delayAfterProfileAmountChange)
		{
			Gift = gift;
            CounterAmountChangeDuration = counterAmountChangeDuration;
            ProfileAmountChangeDuration = profileAmountChangeDuration;
            DelayAfterCounterAmountChange = delayAfterCounterAmountChange;
            DelayAfterProfileAmountChange = delayAfterProfileAmountChange;
		}
	}
}
