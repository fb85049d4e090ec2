/*
 * Six waypoint kinds: Default, Gift, CoinPack, and three chest tiers.
 */
namespace net.fendenor.ginrummy.tournament
{
    public enum WaypointType
    {
        Default,
        Gift,
        CoinPack,
        BronzeChest,
        SilverChest,
        GoldenChest
    }
}
