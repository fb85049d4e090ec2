/*
 * Two crown sizes; Default is 0 and so is the field default.
 */
namespace net.fendenor.ginrummy
{
    public enum CrownSize
    {
        Default,
        Small
    }
}
