/*
 * Declares CreateTableUICanceled, a parameterless void delegate with no return value.
 */
namespace net.fendenor.ginrummy
{
    public delegate void CreateTableUICanceled();
}
