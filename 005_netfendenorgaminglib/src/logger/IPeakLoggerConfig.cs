/*
 * Enumerations for log file kinds and for severity levels, ordered from Debug at 0 upward.
 */
namespace net.fendenor.gaminglib.logger
{
    public enum LogFileType{
        Iap = 0,
    }

    public enum LogType
    {
        Debug = 0,
        Info,
        Warning,
        Error
    }
}
