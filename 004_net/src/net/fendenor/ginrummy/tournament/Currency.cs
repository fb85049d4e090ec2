/*
 * Two currencies; Chip is 0 and therefore the default.
 */
namespace net.fendenor.ginrummy.tournament
{
    public enum Currency
    {
        Chip,
        Gem
    }
}
