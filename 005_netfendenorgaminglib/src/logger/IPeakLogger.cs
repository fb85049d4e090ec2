/*
 * Logging contract with one method per level: D, I, W and E. All but D accept an optional
 * exception, and subscribers can listen through LogListener.
 */
using System;

namespace net.fendenor.gaminglib.logger
{
    public interface IPeakLogger 
    {
        event LogListener LogListener;
        void Initialize(LoggerConfig config);

        void D (string log);
        void I (string log, Exception e = null);
        void W(string log, Exception e = null);
        void E (string log, Exception e = null);

        void EnableConsoleLogs();
        void EnableNativeLogs();
        string ReadLogs();
    }
}
