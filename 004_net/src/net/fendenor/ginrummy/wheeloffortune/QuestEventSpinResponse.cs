/*
 * Result of a wheel spin: booster outcome, chip result, chips and experience earned, and whether a
 * booster is active.
 */
using System;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy.wheeloffortune
{
    [Serializable]
    public class QuestEventSpinResponse : GinRummyResponse
    {
        public string boosterResult;
        public long chipResult;
        public long earnedChips;
        public long earnedExperience;
        public bool isBoosterActive;
    }
}
