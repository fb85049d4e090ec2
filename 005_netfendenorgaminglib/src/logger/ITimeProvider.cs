/*
 * Supplies a DateTime through a single GetTime method, so the logger does not read the clock
 * itself.
 */
using System;

namespace net.fendenor.gaminglib.logger
{
    public interface ITimeProvider
    {
        DateTime GetTime();
    }
}
