/*
 * Tracks a staged time bonus of seven stages, each pairing a required play time in seconds with a
 * chip value. Played time builds up in playedSeconds across countdown intervals opened and closed
 * by StartCountdown and StopCountdown, and RemainingSeconds compares it with the current stage's
 * time. ClaimBonus and SetCurrentTime reset the played time and move the stage index, which ends
 * one past the last stage once everything is claimed.
 */
using net.fendenor.gaminglib.util;
using UnityEngine;
using System;

namespace net.fendenor.ginrummy
{
	public class TimeBonusManager : ITimeBonusManager
	{
		public double playedSeconds = 0;
		private int currentBonusIndex = 0;
		private readonly uint[] bonusTimes = {300, 600, 1200, 2700, 5400, 7200, 10800};
		private readonly uint[] bonusValues = {100, 250, 500, 1000, 2500, 5000, 10000};
		
		/// <summary>
		/// DateTime.MinValue means no countdown is running.
		/// </summary>
		public DateTime countdownStartTime = DateTime.MinValue;
		
		[Inject] 
		public ICoroutineRunner coroutineRunner{ set; get; }
		
		public float RemainingSeconds(DateTime now)
		{
			var consumedTime = playedSeconds;
			// Counts the running interval too; 480 banked seconds plus 30 running seconds at the
			// 600-second stage leave 90, and the result never drops below 0.
			if (IsStarted && now > countdownStartTime) {
				consumedTime += (now - countdownStartTime).TotalSeconds;
			}
			double remaining = CurrentBonusTime - consumedTime; 
			if (remaining < 0)
			{
				remaining = 0;
			}
			return (float)remaining;
		}
		
		public int CurrentBonusIndex
		{
			get
			{
				return currentBonusIndex;
			}
		}


		public bool CanClaimBonus
		{
			get { return RemainingSeconds(DateTime.Now) == 0; }
		}
		
		public uint CurrentBonusTime
		{
			get {
				return BonusTimeForIndex(currentBonusIndex);
			}
		}
		
		public uint CurrentBonusValue
		{
			get {
				return BonusValueForIndex(currentBonusIndex);
			}
		}

		private bool IsStarted { get { return countdownStartTime > DateTime.MinValue; } }

		public void StartCountdown(DateTime now)
		{
			// Banks any interval already running so a restart does not lose time.
			StopCountdown (now);
			countdownStartTime = now;
		}
		
		public void StopCountdown(DateTime stopTime)
		{
			if (IsStarted) {
				playedSeconds += (stopTime - countdownStartTime).TotalSeconds;
			}
			countdownStartTime = DateTime.MinValue;
		}

		private void ResetCountdown()
		{
			playedSeconds = 0;
			countdownStartTime = DateTime.MinValue;
		}

		/// <summary>
		/// Advances to the stage after the claimed value; claiming the last stage moves one past
		/// it, which marks all claimed. An unknown value advances from the current stage.
		/// </summary>
		public void ClaimBonus(uint addedChips)
		{
			ResetCountdown();
			SetCurrentIndexWithValue(addedChips);
			currentBonusIndex = Mathf.Clamp(currentBonusIndex + 1, 0, bonusValues.Length);  
		}

		public bool AllBonusClaimed()
		{
			return currentBonusIndex == bonusValues.Length;
		}
		
		public void SetCurrentIndexWithValue(uint bonusValue)
		{
			int index = System.Array.IndexOf(bonusValues, bonusValue);
			if (index >= 0 && index < bonusValues.Length) {
				currentBonusIndex = index;
			}
		}

		public void SetCurrentTime(uint timeStage, uint remainingTime = uint.MaxValue)
		{
			ResetCountdown();
			// Both arguments are in milliseconds; timeStage 600000 selects stage 1, and
			// remainingTime 120000 then sets playedSeconds to 600 - 120 = 480. A time matching no
			// stage leaves the index unchanged, apart from the special value below, which selects
			// the last stage.
			uint timeStageSeconds = timeStage / 1000;
			int index = System.Array.IndexOf(bonusTimes, timeStageSeconds);
			if (timeStage == 36000000)
			{
				index = bonusTimes.Length - 1;
			}
			if (index >= 0 && index < bonusTimes.Length) {
				currentBonusIndex = index;
			}
			if (remainingTime != uint.MaxValue)
			{
				uint remainingSeconds = remainingTime / 1000;
				playedSeconds = (double)CurrentBonusTime - remainingSeconds;
			}
		}

		public uint BonusValueForIndex(int index)
		{
			// Clamping lets index equal bonusValues.Length after the final claim and still return
			// the last stage's value.
			int safeIndex = Mathf.Clamp(index, 0, bonusValues.Length - 1);
			return bonusValues [safeIndex];
		}
		
		public uint BonusTimeForIndex(int index)
		{
			int safeIndex = Mathf.Clamp(index, 0, bonusTimes.Length - 1);
			return bonusTimes[safeIndex];
		}
	}
}
