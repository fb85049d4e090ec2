/*
 * Order that FileUtil.SortFiles puts log files in: oldest created first.
 */
namespace net.fendenor.gaminglib.logger
{
    public enum SortType
    {
        CREATION_TIME_ASC
    }
}
