/*
 * Two integer win-count thresholds kept as constants, one for fire and one for streak.
 */
namespace Wellezo.GinRummyPlus
{
    public class WinStreakModel
    {
        public const int WinCountForFire = 3;
        public const int WinCountForStreak = 2;
    }
}
