/*
 * Declares one method that returns the current DateTime.
 */
using System;

namespace net.fendenor.ginrummy
{
    public interface IUnityDateTime
    {
        DateTime GetDateTimeNow();
    }
}
