/*
 * Declares a void delegate that takes a deadwood value as an int.
 */
namespace net.fendenor.ginrummy
{
    public delegate void OnDeadwoodValueChange(int deadwoodValue);
}
