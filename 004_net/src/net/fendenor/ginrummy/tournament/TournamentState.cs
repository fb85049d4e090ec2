/*
 * Tournament states with explicit codes from IsNotStarted 0 to LowLevel 5.
 */
namespace net.fendenor.ginrummy.tournament
{
    public enum TournamentState
    {
        IsNotStarted = 0,
        Active = 1,
        Won = 2,
        Lost = 3,
        Canceled = 4,
        LowLevel = 5
    }
}
